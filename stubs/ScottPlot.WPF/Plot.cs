/*
 * Part of the ScottPlot.WPF stand-in: the plot's model, its axes and their limits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ScottPlot.Plottable;

namespace ScottPlot
{
    public enum LineStyle
    {
        Solid,
        Dash,
        Dot
    }

    public struct AxisLimits
    {
        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }

        public AxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            XMin = xMin;
            XMax = xMax;
            YMin = yMin;
            YMax = yMax;
        }
    }

    public static class DataGen
    {
        /// <summary>
        /// This stub counts only in steps of one from zero, while ScottPlot's Consecutive also
        /// takes a spacing and an offset.
        /// </summary>
        public static double[] Consecutive(int pointCount)
        {
            return Enumerable.Range(0, pointCount).Select(i => (double)i).ToArray();
        }
    }

    public class Axis
    {
        public string LabelText { get; private set; }
        public Color LabelColor { get; private set; } = Color.Black;
        public float LabelSize { get; private set; } = 16;
        public bool LabelBold { get; private set; }
        public bool IsDateTime { get; private set; }
        public Func<double, string> TickLabeler { get; private set; }
        public string TickFormat { get; private set; }
        public bool IsMinorLogScale { get; private set; }
        public bool MinorGridVisible { get; private set; }

        public void Label(string label = null, Color? color = null, float? size = null, bool? bold = null)
        {
            LabelText = label ?? LabelText;
            LabelColor = color ?? LabelColor;
            LabelSize = size ?? LabelSize;
            LabelBold = bold ?? LabelBold;
        }

        public void DateTimeFormat(bool enable) => IsDateTime = enable;

        public void TickLabelFormat(Func<double, string> tickFormatter)
        {
            TickLabeler = tickFormatter;
            TickFormat = null;
        }

        public void TickLabelFormat(string format, bool dateTimeFormat = false)
        {
            TickFormat = format;
            TickLabeler = null;
            IsDateTime = dateTimeFormat;
        }

        public void MinorLogScale(bool enable) => IsMinorLogScale = enable;

        public void MinorGrid(bool? enable = null, bool? on = null) => MinorGridVisible = enable ?? on ?? MinorGridVisible;
    }

    public class Plot
    {
        private readonly List<IPlottable> plottables = new List<IPlottable>();
        private double xMin = -10, xMax = 10, yMin = -10, yMax = 10;
        private AxisLimits outer = new AxisLimits(double.NegativeInfinity, double.PositiveInfinity, double.NegativeInfinity, double.PositiveInfinity);

        public Axis XAxis { get; } = new Axis();
        public Axis YAxis { get; } = new Axis();
        public double[] YTickPositions { get; private set; }
        public string[] YTickLabels { get; private set; }
        public IReadOnlyList<IPlottable> Plottables => plottables;

        public Crosshair AddCrosshair(double x, double y) => Add(new Crosshair { X = x, Y = y });

        public Annotation AddAnnotation(string label, double x, double y) => Add(new Annotation { Label = label, X = x, Y = y });

        public SignalPlotXY AddSignalXY(double[] xs, double[] ys, Color? color = null, string label = null)
        {
            for (int i = 1; i < xs.Length; i++)
            {
                if (xs[i] < xs[i - 1]) throw new ArgumentException("Xs must only contain ascending values");
            }
            // A signal without a color is always blue in this stub, while ScottPlot picks the next
            // color from the plot's palette.
            return Add(new SignalPlotXY { Xs = xs, Ys = ys, Color = color ?? Color.Blue, Label = label, MaxRenderIndex = ys.Length - 1 });
        }

        private T Add<T>(T plottable) where T : IPlottable
        {
            plottables.Add(plottable);
            return plottable;
        }

        public void Remove(IPlottable plottable) => plottables.Remove(plottable);

        public void XLabel(string label) => XAxis.Label(label);

        public void YLabel(string label) => YAxis.Label(label);

        public void YTicks(double[] positions = null, string[] labels = null)
        {
            YTickPositions = positions;
            YTickLabels = labels;
        }

        public AxisLimits GetAxisLimits() => new AxisLimits(xMin, xMax, yMin, yMax);

        public void SetAxisLimitsX(double xMin, double xMax)
        {
            this.xMin = Math.Max(xMin, outer.XMin);
            this.xMax = Math.Min(xMax, outer.XMax);
        }

        public void SetAxisLimitsY(double yMin, double yMax)
        {
            this.yMin = Math.Max(yMin, outer.YMin);
            this.yMax = Math.Min(yMax, outer.YMax);
        }

        public void SetOuterViewLimits(double xMin = double.NegativeInfinity, double xMax = double.PositiveInfinity, double yMin = double.NegativeInfinity, double yMax = double.PositiveInfinity)
        {
            outer = new AxisLimits(xMin, xMax, yMin, yMax);
            SetAxisLimitsX(this.xMin, this.xMax);
            SetAxisLimitsY(this.yMin, this.yMax);
        }

        public void AxisAuto()
        {
            AxisAutoX();
            AxisAutoY();
        }

        /// <summary>
        /// Fits the horizontal axis to the rendered points of the signals, with a margin.
        /// </summary>
        public void AxisAutoX(double margin = 0.05)
        {
            var xs = RenderedPoints().Select(p => p.Key).ToList();
            if (xs.Count > 0) Fit(xs.Min(), xs.Max(), margin, SetAxisLimitsX);
        }

        public void AxisAutoY(double margin = 0.1)
        {
            var ys = RenderedPoints().Select(p => p.Value).ToList();
            if (ys.Count > 0) Fit(ys.Min(), ys.Max(), margin, SetAxisLimitsY);
        }

        public void AxisZoom(double xFrac = 1, double yFrac = 1)
        {
            Zoom(xMin, xMax, xFrac, SetAxisLimitsX);
            Zoom(yMin, yMax, yFrac, SetAxisLimitsY);
        }

        private IEnumerable<KeyValuePair<double, double>> RenderedPoints()
        {
            foreach (var signal in plottables.OfType<SignalPlotXY>().Where(s => s.IsVisible))
            {
                for (int i = signal.MinRenderIndex; i <= Math.Min(signal.MaxRenderIndex, signal.Ys.Length - 1); i++)
                {
                    if (!double.IsInfinity(signal.Xs[i]) && !double.IsNaN(signal.Ys[i]) && !double.IsInfinity(signal.Ys[i]))
                        yield return new KeyValuePair<double, double>(signal.Xs[i], signal.Ys[i]);
                }
            }
        }

        private static void Fit(double min, double max, double margin, Action<double, double> set)
        {
            double span = max > min ? max - min : 1;
            set(min - span * margin, max + span * margin);
        }

        private static void Zoom(double min, double max, double frac, Action<double, double> set)
        {
            double centre = (min + max) / 2, half = (max - min) / 2 / frac;
            set(centre - half, centre + half);
        }
    }
}
