/*
 * Stand-in for ScottPlot 4's WPF control (ScottPlot.WPF), which the package feed here does not
 * serve: the members that the dashboards' graphs call, in the forms they call them. ScottPlot is
 * a renderer; this stand-in keeps the plot's model (plottables, axis limits, axis configuration,
 * the events) and draws nothing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScottPlot
{
    public class Configuration
    {
        public bool DoubleClickBenchmark { get; set; } = true;
        public bool ScrollWheelZoom { get; set; } = true;
        public bool MiddleClickAutoAxis { get; set; } = true;
        public bool MiddleClickDragZoom { get; set; } = true;
        public bool UseRenderQueue { get; set; }
        public bool Pan { get; set; } = true;
        public bool RightClickDragZoom { get; set; } = true;
        public bool AxesChangedEventEnabled { get; set; } = true;
    }

    public class WpfPlot : UserControl
    {
        private AxisLimits renderedLimits;

        public Plot Plot { get; } = new Plot();
        public Configuration Configuration { get; } = new Configuration();

        public event EventHandler AxesChanged;
        public event EventHandler RightClicked;

        public WpfPlot()
        {
            MouseRightButtonUp += (s, e) => RightClicked?.Invoke(this, e);
        }

        /// <summary>
        /// The default right-click action opens the plot's context menu, which this stand-in lacks.
        /// </summary>
        public void DefaultRightClickEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Takes the model as it stands; a change of the axis limits since the last render raises
        /// AxesChanged.
        /// </summary>
        public void Render(bool skipIfAlreadyRendering = false)
        {
            var limits = Plot.GetAxisLimits();
            if (!limits.Equals(renderedLimits) && Configuration.AxesChangedEventEnabled)
            {
                renderedLimits = limits;
                AxesChanged?.Invoke(this, EventArgs.Empty);
            }
            renderedLimits = limits;
        }

        /// <summary>
        /// The mouse position in axis units.
        /// </summary>
        public (double xCoordinate, double yCoordinate) GetMouseCoordinates()
        {
            var position = Mouse.GetPosition(this);
            var limits = Plot.GetAxisLimits();
            return (limits.XMin + position.X / Math.Max(1, ActualWidth) * (limits.XMax - limits.XMin),
                limits.YMax - position.Y / Math.Max(1, ActualHeight) * (limits.YMax - limits.YMin));
        }
    }
}
