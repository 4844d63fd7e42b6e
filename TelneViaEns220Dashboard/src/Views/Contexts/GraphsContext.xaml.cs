/*
 * Shows two ScottPlot charts side by side, each plotting one measurement series chosen from a
 * combo box, and keeps them in step with the view model's data buffers. Each chart index nr links
 * plots[nr], cbos[nr], signals[nr], crosshairs[nr] and vannos[nr], and the index comes from the
 * Tag string of the control that raised an event. Graph_SelectionChanged builds a SignalPlotXY
 * straight over a SeriesBuffer's arrays, so later data updates only need to raise MaxRenderIndex
 * to buffer.End and render again. Axis fitting, X-range syncing between the charts, zoom buttons
 * and an optional mouse-tracking crosshair with annotation act on these shared arrays.
 */
using TelviTia;
using TelviTia.min.Data;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.ViewModels;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System.Windows.Controls.Primitives;
using ScottPlot;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelneVia.Ens220Dashboard.Views.Contexts
{
    /// <summary>
    /// Interaktionslogik für GraphsContext.xaml
    /// </summary>
    public partial class GraphsContext : UserControl
    {
        /// <summary>
        /// Dark tint used for crosshair lines, axis labels and the annotation's text and border.
        /// </summary>
        readonly System.Drawing.Color secondary900 = System.Drawing.Color.FromArgb(39, 66, 56);

        /// <summary>
        /// Arrays indexed by chart number; the signals, crosshairs and annotations arrays are sized
        /// from plots.Length in the constructor.
        /// </summary>
        private WpfPlot[] plots;
        private ComboBox[] cbos;
        private System.Drawing.Color[] colors;
        private SignalPlotXY[] signals;
        private Crosshair[] crosshairs;
        private Annotation[] vannos;
        /// <summary>
        /// Set when a mouse press starts with Alt held, and consumed on release to turn auto-fit
        /// off.
        /// </summary>
        private bool regionZoomRequest = false;

        private const string noDecimalFormat = "#,##0";
        private const string twoOptionalDecimalsFormat = "#,##0.##";

        /// <summary>
        /// The data-update handler calls Begin and drops the redraw when it returns false; End is
        /// called after the queued redraw loop finishes.
        /// </summary>
        private TelviTia.min.TimeScheduler.DelayedMutex drawingMutex
            = new TelviTia.min.TimeScheduler.DelayedMutex(0.3);

        public GraphsContext()
        {
            // plot1, plot2, cbo0 and cbo1 come from the XAML, so they exist only after
            // InitializeComponent.
            InitializeComponent();

            plots = new WpfPlot[] { plot1, plot2 };
            cbos = new ComboBox[] { cbo0, cbo1 };

            colors = new System.Drawing.Color[]{
                System.Drawing.Color.FromArgb(255, 70, 0),      // orange
                System.Drawing.Color.FromArgb(22, 154, 204),    // blue
                System.Drawing.Color.FromArgb(20, 204, 87),     // green
                System.Drawing.Color.FromArgb(204, 204, 20),    // yellow
                System.Drawing.Color.FromArgb(162, 126, 225),   // lila purple
                System.Drawing.Color.FromArgb(127, 00, 000)     // dark red
            };

            signals = new SignalPlotXY[plots.Length];
            crosshairs = new Crosshair[plots.Length];
            vannos = new Annotation[plots.Length];

            for (int i = 0; i < plots.Length; i++)
            {
                int nr = i;

                {
                    // Each chart gets one crosshair at NaN, hidden; its label text and background
                    // are transparent at size 1, so only the dotted lines show once mouse tracking
                    // turns it on.
                    var hl = plots[nr].Plot.AddCrosshair(double.NaN, double.NaN);
                    hl.LineWidth = 1;
                    hl.LineStyle = ScottPlot.LineStyle.Dot;
                    hl.Color = this.secondary900;
                    hl.LabelBackgroundColor = System.Drawing.Color.Transparent;
                    hl.LabelFont.Color = System.Drawing.Color.Transparent;
                    hl.LabelFont.Size = 1;
                    hl.IsVisible = false;

                    crosshairs[nr] = hl;
                }
            }

            // Scroll-wheel zoom and middle-click auto-axis are turned off, leaving the buttons and
            // the auto-fit checkbox in charge of the view, while middle-drag zoom stays on.
            foreach (WpfPlot p in plots)
            {
                p.Configuration.DoubleClickBenchmark = false;
                p.Configuration.ScrollWheelZoom = false;
                p.Configuration.MiddleClickAutoAxis = false;
                p.Configuration.MiddleClickDragZoom = true;
                p.Configuration.UseRenderQueue = true;
                p.RightClicked -= p.DefaultRightClickEvent; // disable right-click menu

                p.Plot.XLabel(Localization.Strings.GraphsLegendSamples);
                p.Plot.XAxis.Label(null, secondary900, 14, true);
            }

            // Applies the checkbox's starting state to panning, right-drag zoom and cursor.
            UpdateAutoFit();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both handlers below rely on the DataContext being a MainWindowViewModel when the
            // control loads.
            var pInfo = DataContext as ViewModels.MainWindowViewModel;

            pInfo.GraphReset += (s, p) =>
            {
                if (signals != null
                    && plots != null)
                {
                    for (int pi = 0; pi < signals.Length; pi++)
                    {
                        if (signals[pi] is object)
                        {
                            // A MaxRenderIndex of 0 makes the signal draw at most its first point
                            // until new data raises the index again.
                            signals[pi].MaxRenderIndex = 0;
                        }
                        fitAxis(pi);
                        plots[pi].Render(skipIfAlreadyRendering: false);
                    }
                }
            };

            pInfo.DeviceService.MeasurementDataUpdated += (s, p) =>
            {
                // When Begin refuses, this update is dropped rather than queued.
                if (!drawingMutex.Begin())
                {
                    return;
                }
                // The redraw goes through the WPF dispatcher with InvokeAsync, so the plot
                // controls are only touched on the UI thread.
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    if (signals != null
                        && plots != null)
                    {
                        for (int pi = 0; pi < signals.Length; pi++)
                        {
                            var signal = signals[pi];
                            if (signal is object)
                            {
                                var buffer = GetBuffer(signal);
                                if (buffer is object)
                                {
                                    // An End below zero means the buffer holds no data yet, so the
                                    // render index is left as it is.
                                    if (buffer.End >= 0)
                                    {
                                        signal.MaxRenderIndex = buffer.End;
                                        if (chkAutoFit.IsChecked == true)
                                        {
                                            // Autofit here skips rendering because the plot is
                                            // rendered just below in any case.
                                            fitAxis(pi, buffer.End, false, false);
                                        }
                                    }
                                    plots[pi].Render(skipIfAlreadyRendering: false);
                                }
                            }
                        }
                        drawingMutex.End();
                    }
                });
            };
        }

        /// <summary>
        /// Finds the first cache buffer whose Name equals the given name, or null for a blank name
        /// or no match.
        /// </summary>
        private SeriesBuffer<double> GetBuffer(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                var pInf = DataContext as IMainWindowViewModel;
                return pInf.DataCacheBuffers.Where(
                        b => b.Name == name).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// The signal's Label was set to buffer.Name when it was created, so the label leads back
        /// to the buffer it draws.
        /// </summary>
        private SeriesBuffer<double> GetBuffer(SignalPlotXY signal)
        {
            if (signal is object)
            {
                return GetBuffer(signal.Label);
            }
            return null;
        }

        private void UpdateAutoFit()
        {
            if (plots == null)
            {
                return;
            }

            // With auto-fit on, panning and right-drag zoom are turned off and the arrow cursor
            // shown; with it off, they are on with a hand cursor and axes are not refitted here.
            bool autoFit = chkAutoFit.IsChecked == true;

            foreach (WpfPlot p in plots)
            {
                if (p is object
                    && int.TryParse(p.Tag.ToString(), out var nr))
                {
                    p.Configuration.Pan = !autoFit;
                    p.Configuration.RightClickDragZoom = !autoFit;
                    p.Cursor = autoFit ? Cursors.Arrow : Cursors.Hand;
                    if (autoFit)
                    {
                        fitAxis(nr);
                    }
                }
            }
        }

        private void Graph_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cbo
                && cbo.Tag is string tempString
                && int.TryParse(tempString, out var nr))
            {
                var plot = plots[nr];

                if (plot is object)
                {
                    // One removed item means this chart already shows a signal; both it and its
                    // annotation are taken off before the new selection is drawn.
                    if (e.RemovedItems.Count == 1)
                    {
                        var activeSignal = signals[nr];
                        plot.Plot.Remove(activeSignal);
                        var activeVanno = vannos[nr];
                        plot.Plot.Remove(activeVanno);
                    }

                    if (e.AddedItems.Count == 1)
                    {
                        string selectedText = e.AddedItems[0] as string;
                        if (selectedText is object)
                        {
                            var buffer = GetBuffer(selectedText);

                            if (buffer is object)
                            {
                                // The buffer's IsEnabled is false while the plottable is created
                                // over its arrays and set back to true afterwards.
                                buffer.IsEnabled = false;

                                var abscissaType = (AbscissaType)chkAbscissaType.Value;

                                // In DateTime mode the X values are the buffer's OLE Automation
                                // times; otherwise they are 0, 1, 2 and on up to Data.Length - 1,
                                // giving sample numbers.
                                double[] abscissa = abscissaType == AbscissaType.DateTime ?
                                    buffer.Time :
                                    DataGen.Consecutive(buffer.Data.Length);

                                try
                                {
                                    signals[nr] = plot.Plot.AddSignalXY(abscissa, buffer.Data,
                                        colors[nr], buffer.Name);
                                }
                                catch (ArgumentException ex)
                                {
                                    // On a "Xs must only contain ascending values" error in
                                    // DateTime mode, every time slot after End is set to +Infinity
                                    // so the unfilled tail sorts last, and the signal is built
                                    // again. Example: with End = 4 in a 10-slot buffer, slots 5 to
                                    // 9 become +Infinity; with End = -1 every slot does.
                                    if (ex.Message == "Xs must only contain ascending values"
                                        && abscissaType == AbscissaType.DateTime)
                                    {
                                        for (int i = buffer.End + 1; i < buffer.Data.Length; i++)
                                        {
                                            buffer.Time[i] = double.PositiveInfinity;
                                        }
                                        signals[nr] = plot.Plot.AddSignalXY(buffer.Time, buffer.Data,
                                        colors[nr], buffer.Name);
                                    }
                                }
                                buffer.IsEnabled = true;

                                // A buffer with End = -1 still gets a valid render index of 0.
                                signals[nr].MaxRenderIndex = Math.Max(0, buffer.End);

                                // The crosshair is parked at NaN until the mouse next moves over
                                // this chart.
                                crosshairs[nr].X = double.NaN;
                                crosshairs[nr].Y = double.NaN;

                                // The annotation starts with an empty label; plot_MouseMove fills
                                // it, and its visibility follows the track-mouse checkbox.
                                var vanno = 
                                    plot.Plot.AddAnnotation("", -10, -10);
                                vanno.Font.Size = 14;
                                vanno.Font.Color = this.secondary900;
                                vanno.Shadow = false;
                                vanno.Background = true;
                                vanno.BackgroundColor = System.Drawing.Color.FromArgb(102, 255, 255, 255);
                                vanno.Border = true;
                                vanno.BorderColor = this.secondary900;
                                vanno.IsVisible =
                                    chkTrackMouse.IsChecked == true ? true : false;

                                vannos[nr] = vanno;

                                plot.Plot.YLabel(buffer.Name);
                                plot.Plot.YAxis.Label(
                                    null, colors[nr], 14, true);

                                plot.Plot.XAxis.DateTimeFormat(
                                    abscissaType == AbscissaType.DateTime);

                                plot.Plot.YAxis.MinorGrid(on: false);

                                // Unsigned series cannot be panned or zoomed below zero on the Y
                                // axis; signed ones have no lower bound.
                                plot.Plot.SetOuterViewLimits(yMin: buffer.Unsigned ? 0 : double.NegativeInfinity);
                                // The tick format and manual ticks are reset before the buffer's
                                // own format, or "#,##0.##" when it has none, is applied.
                                plot.Plot.YAxis.TickLabelFormat(null);
                                plot.Plot.YAxis.TickLabelFormat(
                                    buffer.Format == null ? twoOptionalDecimalsFormat : buffer.Format);
                                plot.Plot.YTicks(null, null);

                                // With auto-fit off only Y is fitted, so an X range the user set,
                                // or the one synced from the other chart, is kept.
                                fitAxis(nr, buffer.End, chkAutoFit.IsChecked == false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fits Y alone or both axes, then moves an empty DateTime chart to the current time. maxX
        /// is not read, and rendering is skipped when updateRender is false.
        /// </summary>
        private void fitAxis(int plotIdx, double? maxX = null, bool yOnly = false, bool updateRender = true)
        {
            if (yOnly)
            {
                plots[plotIdx].Plot.AxisAutoY();
            }
            else
            {
                plots[plotIdx].Plot.AxisAuto();
            }
            
            ResetEmptyDateAxis(plotIdx, false);

            if (updateRender)
            {
                plots[plotIdx].Render(skipIfAlreadyRendering: false);
            }
        }

        private void renderAll(bool skipIfAlreadyRendering = true, bool recalculateLayout = false)
        {
            if (plots is object)
                foreach (var plot in plots)
                    plot?.Render(skipIfAlreadyRendering: skipIfAlreadyRendering);
        }

        private void Graphs_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue is bool value)
                {
                    if (!value)
                    {
                        // Disabling removes every active signal, clears its combo box selection
                        // and nulls the slot, so the update handlers skip that chart.
                        if (signals != null && plots != null)
                        {
                            for (int i = 0; i < signals.Length; i++)
                            {
                                var signal = signals[i]; 
                                if (signal != null)
                                {
                                    plots[i].Plot.Remove(signal);
                                    cbos[i].SelectedItem = null;
                                    signals[i] = null;
                                    plots[i].Render(skipIfAlreadyRendering: false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Enabling picks fixed default entries, index 1 for the first chart and 2
                        // for the second.
                        cbo0.SelectedIndex = 1;
                        cbo1.SelectedIndex = 2;
                    }
                }
            }
            catch (Exception)
            { }
        }

        private void plot_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (chkTrackMouse.IsChecked == true)
            {
                if (sender is WpfPlot wpfPlot
                    && wpfPlot.Tag is string tempString
                    && int.TryParse(tempString, out var nr)
                    && signals[nr] is object)
                {
                    var mousePos = wpfPlot.GetMouseCoordinates();
                    double mousePosX = mousePos.xCoordinate;

                    int xIndex = -1;

                    var plot = signals[nr];

                    var abscissaType = (AbscissaType)chkAbscissaType.Value;
                    // In DateTime mode the sample nearest the mouse X is found by binary search
                    // over the ascending Xs.
                    if (abscissaType == AbscissaType.DateTime)
                    {
                        xIndex = Array.BinarySearch(plot.Xs, mousePosX);

                        if (xIndex < 0)
                        {
                            // BinarySearch returns the complement of the next larger element's
                            // index when there is no exact hit; this turns it into the index
                            // before it. Example: Xs = [1, 2, 3] and mouse X 2.6 give ~2, so
                            // xIndex = 1.
                            xIndex = ~xIndex - 1;
                        }
                        // The clamp to Xs.Length - 2 keeps xIndex + 1 in range for the neighbour
                        // check below.
                        xIndex = Math.Min(Math.Max(xIndex, 0), plot.Xs.Length - 2);

                        double min = Math.Abs(plot.Xs[xIndex] - mousePosX);
                        // The right-hand neighbour wins when it is closer. In the example, |3 -
                        // 2.6| = 0.4 beats |2 - 2.6| = 0.6, so xIndex becomes 2.
                        if (Math.Abs(plot.Xs[xIndex + 1] - mousePosX) < min)
                        {
                            xIndex++;
                        }
                    }
                    else
                    {
                        // In sample mode X values equal indices, so rounding the mouse X gives the
                        // nearest sample.
                        xIndex = (int)Math.Round(mousePosX);
                    }

                    // Only samples inside the rendered range are tracked, so indices past
                    // MaxRenderIndex, which are not drawn, are ignored.
                    if (xIndex >= 0
                        && xIndex < plot.Ys.Length
                        && xIndex >= plot.MinRenderIndex
                        && xIndex <= plot.MaxRenderIndex)
                    {
                        var valueX = plot.Xs[xIndex];
                        var valueY = plot.Ys[xIndex];

                        // Infinite X values are the unfilled tail padded by Graph_SelectionChanged
                        // and get no crosshair.
                        if (!double.IsInfinity(valueX))
                        {
                            crosshairs[nr].Y = valueY;
                            crosshairs[nr].X = valueX;

                            vannos[nr].Label = string.Format(
                                Localization.Strings.GraphsTrackMouseLabel,
                                (abscissaType == AbscissaType.DateTime ? DateTime.FromOADate(valueX).ToString() : valueX.ToString()),
                                plot.Label,
                                valueY.ToString(twoOptionalDecimalsFormat)
                            );

                            wpfPlot.Render(skipIfAlreadyRendering: false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides every crosshair and annotation to match the checkbox, then renders each
        /// chart.
        /// </summary>
        private void chkTrackMouse_CheckedChanged(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < crosshairs.Length; i++)
            {
                if (crosshairs[i] != null)
                {
                    crosshairs[i].IsVisible = chkTrackMouse.IsChecked == true ? true : false;
                }
                if (vannos[i] != null)
                {
                    vannos[i].IsVisible =
                                    chkTrackMouse.IsChecked == true ? true : false;
                }
                if (plots[i] is object)
                {
                    plots[i].Render(skipIfAlreadyRendering: false);
                }
            }
        }

        /// <summary>
        /// Copies the sender's X limits to every other chart, leaving their Y axes unchanged.
        /// </summary>
        private void plot_AxisChanged(object sender, EventArgs e)
        {
            if (sender is WpfPlot wpfPlotSender)
            {
                foreach (var p in plots)
                {
                    if (p is object
                        && p != wpfPlotSender)
                    {
                        // The target chart's axis-change event is off while its limits are set, so
                        // that change does not raise this handler again from the other side.
                        p.Configuration.AxesChangedEventEnabled = false;

                        var limits = wpfPlotSender.Plot.GetAxisLimits();
                        p.Plot.SetAxisLimitsX(limits.XMin, limits.XMax);

                        p.Render(skipIfAlreadyRendering: false);

                        p.Configuration.AxesChangedEventEnabled = true;
                    }
                }
            }
        }

        private void chkAutoFit_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateAutoFit();
        }

        /// <summary>
        /// Refits the chart named by the button's Tag, then pushes its new X range to the other
        /// chart.
        /// </summary>
        private void ButtonFitGraph_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe
                && fe.Tag is string tempString
                && int.TryParse(tempString, out var nr))
            {
                fitAxis(nr);
                plots[nr].Render(skipIfAlreadyRendering: false);
                plot_AxisChanged(plots[nr], null);
            }
        }

        private void ButtonZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe
                && fe.Tag is string tempString
                && int.TryParse(tempString, out var nr))
            {
                if (plots != null && plots[nr] is object)
                {
                    // AxisZoom factors above 1 zoom in; 1.25 here and 0.8 in ButtonZoomOut_Click
                    // multiply to 1, so one click of each restores the span.
                    const double factor = 1.25;
                    plots[nr].Plot.AxisZoom(factor, factor);
                    plots[nr].Render(skipIfAlreadyRendering: false);
                    plot_AxisChanged(plots[nr], null);
                }
            }
        }

        private void ButtonZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe
                && fe.Tag is string tempString
                && int.TryParse(tempString, out var nr))
            {
                if (plots != null && plots[nr] is object)
                {
                    const double factor = 0.8;
                    plots[nr].Plot.AxisZoom(factor, factor);
                    plots[nr].Render(skipIfAlreadyRendering: false);
                }
            }
        }

        /// <summary>
        /// Rebuilds each active signal for the new abscissa mode by passing Graph_SelectionChanged
        /// the current item as both removed and added, so the old plottable is dropped and a new
        /// one built over times or sample numbers.
        /// </summary>
        private void chkAbscissaType_SelectionChanged(object sender, EventArgs e)
        {
            if (this.signals != null)
            {
                for (int i = 0; i < this.signals.Length; i++)
                {
                    if (this.signals[i] is object)
                    {
                        Graph_SelectionChanged(this.cbos[i], new SelectionChangedEventArgs(
                            Selector.SelectionChangedEvent, new List<object>()
                            {
                                this.cbos[i].SelectedItem
                            }, new List<object>()
                            {
                                this.cbos[i].SelectedItem
                            }));
                    }
                    // With auto-fit off this also refits both axes, since the X values have
                    // changed scale.
                    if (chkAutoFit.IsChecked == false)
                    {
                        fitAxis(i);
                    }
                }
            }
        }

        /// <summary>
        /// When a DateTime chart's first X is infinite, as it is when End was -1 at creation and
        /// every time slot was padded, the X axis shows the next 45 seconds from now instead of an
        /// unusable range.
        /// </summary>
        private void ResetEmptyDateAxis(int plotIdx, bool render = true)
        {
            int nr = plotIdx;
            if (plots is object
                && plots[nr] is object
                && signals is object
                && signals[nr] is object
                && (AbscissaType)chkAbscissaType.Value == AbscissaType.DateTime
                && signals[nr].Xs is object
                && signals[nr].Xs.Length >= 1
                && double.IsInfinity(signals[nr].Xs[0]))
            {
                plots[nr].Plot.SetAxisLimitsX(DateTime.Now.ToOADate(),
                    DateTime.Now.AddSeconds(45).ToOADate());
                if (render)
                {
                    plots[nr].Render(skipIfAlreadyRendering: false);
                }
            }
        }

        private void ResetEmptyDateAxes(bool render = true)
        {
            if (plots != null
                && signals != null)
            {
                for (int k = 0; k < signals.Length; k++)
                {
                    if (plots[k] is object
                        && signals[k] is object)
                    {
                        ResetEmptyDateAxis(k, render);
                    }
                }
            }
        }

        private void plot_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press made while Alt is held counts as the start of a region zoom.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                regionZoomRequest = true;
            }
        }

        private void plot_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (regionZoomRequest)
            {
                regionZoomRequest = false;
                // Auto-fit is turned off after a region zoom so the next data update does not
                // overwrite the chosen range.
                chkAutoFit.IsChecked = false;
            }
        }

        private void plot_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
