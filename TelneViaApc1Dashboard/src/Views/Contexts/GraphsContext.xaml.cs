/*
 * Drives a panel of six ScottPlot charts through parallel arrays (plots, combo boxes, colors,
 * signals, crosshairs, annotations), indexed by the numeric Tag of each control. Choosing a buffer
 * name in a combo box attaches that buffer's arrays to its chart as an XY signal with its own
 * value annotation. Measurement updates from the device service then advance each signal's
 * MaxRenderIndex and redraw on the dispatcher. Check boxes toggle auto-fit, mouse tracking, log
 * scale for resistance buffers, and the abscissa type; the last two rebuild signals by replaying
 * the selection handler. X-axis changes on one chart are copied to the others.
 */
namespace TelneVia.Apc1Dashboard.Views.Contexts
{
    using System;
    using System.Linq;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using ScottPlot;
    using ScottPlot.Plottable;
    using static TelviTia.min.TimeScheduler;
    using TelviTia.min.Data;
    using TelneVia.Apc1Dashboard.Models;
    using TelneVia.Apc1Dashboard.ViewModels;
    using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
    using TelneVia.Apc1Dashboard.Localization;
    using TelneVia.Apc1Dashboard.Views.Windows;
    using Color = System.Drawing.Color;



    /// <summary>
    /// Interaction logic for GraphsContext.xaml
    /// </summary>
    public partial class GraphsContext : UserControl
    {
        /* ********************* *
         * Misc internal members *
         * ********************* */

        #region Misc internal members
        #region Internal members
        // Graph Members.
        private System.Drawing.Color secondary900;
        /// <summary>
        /// Six slots, one per chart; index i in every array below refers to the same chart, and
        /// equals the Tag string parsed from its plot, combo box and buttons.
        /// </summary>
        private ScottPlot.WpfPlot[] plots;
        /// <summary>
        /// Filled by position, so cbo0..cbo5 pair with plot1..plot6.
        /// </summary>
        private ComboBox[] cbos;
        /// <summary>
        /// One fixed series color per chart slot, also used for that chart's Y label.
        /// </summary>
        private System.Drawing.Color[] colors;
        /// <summary>
        /// An entry is null while its chart has no selection; it is replaced on every selection and
        /// cleared when the panel is disabled.
        /// </summary>
        private SignalPlotXY[] signals;
        private Crosshair[] crosshairs;
        /// <summary>
        /// One value annotation per chart, created on each selection; it stays null until the chart
        /// first gets a signal.
        /// </summary>
        private ScottPlot.Plottable.Annotation[] vannos;
        /// <summary>
        /// Set on an Alt mouse-down and consumed on mouse-up, to turn auto-fit off after a region
        /// zoom.
        /// </summary>
        private bool regionZoomRequest;
        private DpiScale DpiScale => VisualTreeHelper.GetDpi(this);
        private bool IsDpiScaled => (DpiScale.DpiScaleX < 0.99 || DpiScale.DpiScaleX > 1.01);
        /// <summary>
        /// False when the check box is unchecked, indeterminate, or not yet created.
        /// </summary>
        private bool IsLog => chkLogScale?.IsChecked == true;


        /// <summary>
        /// Log-scale Y values are base-10 exponents (the tick labeler shows 10^y), so these limits
        /// span 0.1 to 100,000.
        /// </summary>
        private const int logScaleAxisMinY = -1;
        private const int logScaleAxisMaxY = 5;
        private const string noDecimalFormat = "#,##0";
        private const string twoOptionalDecimalsFormat = "#,##0.##";
        /// <summary>
        /// Shows a log tick as its real value: y = 2 gives "100" and y = -1 gives "0.1".
        /// </summary>
        private readonly Func<double, string> logScaleTickLabeler = (double y) => Math.Pow(10, y).ToString(twoOptionalDecimalsFormat);


        #endregion


        /***********************/
        #region Constructor

        public GraphsContext()
        {
            // Constructor routine.

            // Definitions.
            this.secondary900 = Color.FromArgb(39, 66, 56);


            // Initialize GUI.
            this.InitializeComponent();


            // Arrays of the plots and combo boxes given from GUI.
            this.plots = new WpfPlot[] { this.plot1, this.plot2, this.plot3, this.plot4, this.plot5, this.plot6 };
            this.cbos = new ComboBox[] { this.cbo0, this.cbo1, this.cbo2, this.cbo3, this.cbo4, this.cbo5 };
            // Each entry is used for both the series line and the Y-axis label of its chart.
            this.colors = new Color[]
            {
                Color.FromArgb(0xFF, 0x46, 0x00),
                Color.FromArgb(0x16, 0x9A, 0xCC),
                Color.FromArgb(0x14, 0xCC, 0x57),
                Color.FromArgb(0xCC, 0xCC, 0x14),
                Color.FromArgb(0xA2, 0x7E, 0xE5),
                Color.FromArgb(0x7F, 0x00, 0x00)
            };
            // These arrays start with every entry null and are sized from plots, so all of them
            // stay the same length.
            this.signals = new SignalPlotXY[this.plots.Length];
            this.crosshairs = new Crosshair[this.plots.Length];
            this.vannos = new ScottPlot.Plottable.Annotation[this.plots.Length];
            for (int i = 0; i < this.plots.Length; i++)
            {
                // Each chart gets one crosshair, created at NaN and hidden so nothing draws until
                // tracking positions it. Its labels are made transparent and tiny, so only the
                // dotted lines show; the annotation carries the text.
                Crosshair ch = this.plots[i].Plot.AddCrosshair(double.NaN, double.NaN);
                ch.LineWidth = 1;
                ch.LineStyle = LineStyle.Dot;
                ch.Color = this.secondary900;
                ch.LabelBackgroundColor = Color.Transparent;
                ch.LabelFont.Color = Color.Transparent;
                ch.LabelFont.Size = 1;
                ch.IsVisible = false;
                this.crosshairs[i] = ch;
            }


            // Setup each graph's attributes.
            foreach (WpfPlot plot in this.plots)
            {
                // Disable right click menu (includes Benchmark tool).
                plot.Configuration.DoubleClickBenchmark = false;

                // Then remove right click event handler(s).
                plot.Configuration.ScrollWheelZoom = false;
                // The mouse wheel and middle-click auto-axis are off, while middle-drag zoom stays
                // on.
                plot.Configuration.MiddleClickAutoAxis = false;
                plot.Configuration.MiddleClickDragZoom = true;
                plot.Configuration.UseRenderQueue = true;
                // Removing the default right-click handler drops the plot's context menu.
                plot.RightClicked -= plot.DefaultRightClickEvent;

                // Axis customization: X axis is the samples axis, with a bold colored label.
                plot.Plot.XLabel(Strings.GraphsLegendSamples);
                plot.Plot.XAxis.Label(color: this.secondary900, size: 14, bold: true);
            }

            // Applies the initial auto-fit state to pan, zoom and cursor before any signal exists.
            this.UpdateAutoFit();

            return;
        }
        #endregion

        // Timer to skip some drawings.
        private DelayedMutex drawingMutex = new DelayedMutex(0.3);

        // Handle window event Loaded.
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Get MainWindowViewModel.
            MainWindowViewModel mainWindowViewModel = this.DataContext as MainWindowViewModel;

            // Reset all graphs on dashboard reset.
            mainWindowViewModel.DashboardReset += (s, _) =>
            {
            // A reset hides all samples by setting MaxRenderIndex to 0 instead of removing
            // signals, then refits and redraws every chart, including charts without a signal.
            if (this.signals != null && this.plots != null)
                for (int i = 0; i < this.signals.Length; i++)
                {
                    if (this.signals[i] != null)
                        this.signals[i].MaxRenderIndex = 0;
                    fitAxis(i, updateRender: true);
                    this.plots[i].Render(skipIfAlreadyRendering: false);
                }
            };

            // Refresh graphs when measurement data is updated.
            mainWindowViewModel.DeviceService.MeasurementDataUpdated += (s, _) =>
            {
                // When Begin refuses, this update draws nothing. A later update redraws from the
                // buffers' current End, so only intermediate frames are skipped, not data.
                if (!this.drawingMutex.Begin())
                    return;

                // Drawing is queued on the WPF dispatcher because plots may only be touched on the
                // UI thread; without an application or dispatcher, nothing is queued.
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    if (this.signals != null && this.plots != null)
                    {
                        for (int i = 0; i < this.signals.Length; i++)
                            if (this.signals[i] != null)
                            {
                                // The buffer is found again by the signal's label on every update
                                // rather than held, so a buffer that has vanished from the cache
                                // simply skips that chart.
                                SeriesBuffer<double> buffer = this.GetBuffer(this.signals[i]);
                                if (buffer != null)
                                {
                                    // End is -1 while the buffer is empty (fitAxis treats it that
                                    // way), so MaxRenderIndex is left unchanged until the first
                                    // sample arrives.
                                    if (buffer.End >= 0)
                                    {
                                        // Only samples up to End are drawn; entries beyond it in
                                        // the fixed-size arrays are not yet filled.
                                        this.signals[i].MaxRenderIndex = buffer.End;
                                        if (this.chkAutoFit.IsChecked == true)
                                        {
                                            // Rendering is deferred to the Render call below, so
                                            // each chart draws once per update.
                                            this.fitAxis(i, buffer.End, updateRender: false);
                                        }
                                    }
                                    this.plots[i].Render(skipIfAlreadyRendering: false);
                                }
                                else
                                {
                                    continue;
                                }
                            }

                        // Releases the mutex once all charts are drawn, so the next measurement
                        // update can draw again.
                        drawingMutex.End();
                    }
                });
                return;
            };
        }

        // Returns a SeriesBuffer* from name. Returns null if not found.
        private SeriesBuffer<double> GetBuffer(string name) =>
            string.IsNullOrWhiteSpace(name) ? null :
            (this.DataContext as IMainWindowViewModel).DataCacheBuffers
                .Where(b => b.Name == name)
                .FirstOrDefault();

        // Calls overload passing it a SignalPlotXY(-like) object.
        private SeriesBuffer<double> GetBuffer(SignalPlotXY signal) =>
            signal == null ? null : GetBuffer(signal.Label);

        // Enables or disables Pan, Zoom and cursor depending on "auto-fit" mode.
        // Also updates axis for fitting the signal if relevant.
        private void UpdateAutoFit()
        {
            if (this.plots == null) return;

            // The flag is true when auto-fit is checked. In that case pan and right-drag zoom are
            // disabled, the cursor is an arrow, and each chart is refitted. When unchecked, manual
            // navigation is enabled and the current view is kept.
            bool enableManual = this.chkAutoFit.IsChecked == true;
            // Each plot's Tag must hold its index as text; a plot whose Tag doesn't parse is left
            // unchanged.
            foreach (WpfPlot plot in this.plots)
                if (plot != null && int.TryParse(plot.Tag.ToString(), out int plotIdx))
                {
                    plot.Configuration.Pan = !enableManual;
                    plot.Configuration.RightClickDragZoom = !enableManual;
                    plot.Cursor = enableManual ? Cursors.Arrow : Cursors.Hand;
                    if (enableManual)
                        fitAxis(plotIdx, updateRender: true);
                }
        }

        // Popup combo box selection changed, fill in corresponding graph with new content.
        private void Graph_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Type check.
            if (!(sender is ComboBox cbo))
                return;

            // Check binding.
            if (!(cbo.Tag is string str) || !int.TryParse(str, out int tag))
                return;

            // Retrieve corresponding plot.
            WpfPlot plot = this.plots[tag];
            // The combo box Tag picks the chart and indexes every parallel array, so it must be 0
            // to 5.
            if (plot == null)
                return;

            // Toggle off old signal and indicator if any.
            if (e.RemovedItems.Count == 1)
            {
                // Removes the previous signal and annotation, keeping the crosshair for reuse. The
                // log-scale and abscissa handlers pass the same item as both removed and added, so
                // the chart is rebuilt from scratch.
                plot.Plot.Remove(this.signals[tag]);
                plot.Plot.Remove(this.vannos[tag]);
            }

            // Toggle on new signal and indicator if any.
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is string bufferName)
            {
                // Retrieve corresponding buffer.
                SeriesBuffer<double> buffer = this.GetBuffer(bufferName);
                if (buffer == null)
                    return;
                buffer.IsEnabled = false;

                // Configure graph.
                AbscissaType abscissaType = (AbscissaType)this.chkAbscissaType.Value;
                // In DateTime mode X comes from the buffer's timestamps, which are OADate values
                // (the mouse label converts them with DateTime.FromOADate). Otherwise X is 0, 1,
                // 2, …, so X equals the sample index.
                double[] x = (abscissaType == AbscissaType.DateTime) ?
                    buffer.Time :
                    ScottPlot.DataGen.Consecutive(buffer.Data.Length);
                // AddSignalXY rejects X values that aren't ascending. With timestamps, the
                // unfilled tail after End can break that order.
                try
                {
                    this.signals[tag] = plot.Plot.AddSignalXY(x, buffer.Data, this.colors[tag], buffer.Name);
                }
                catch (ArgumentException ex)
                {
                    // Case of ascending values. Exclude uninitialized garbage timestamps.
                    if (ex.Message == "Xs must only contain ascending values" && abscissaType == AbscissaType.DateTime)
                    {
                        // For example, with Data.Length 100 and End 39, Time[40..99] become +∞,
                        // which keeps the sequence ascending. The mouse tracker skips +∞ X values,
                        // and ResetEmptyDateAxis treats a +∞ first timestamp as an empty axis.
                        for (int i = buffer.End + 1; i < buffer.Data.Length; i++)
                            buffer.Time[i] = double.PositiveInfinity;
                        this.signals[tag] = plot.Plot.AddSignalXY(buffer.Time, buffer.Data, this.colors[tag], buffer.Name);
                    }
                }
                buffer.IsEnabled = true;
                // Max with 0 turns the End of -1 of an empty buffer into 0.
                this.signals[tag].MaxRenderIndex = Math.Max(0, buffer.End);
                // The crosshair is parked at NaN so it doesn't point at the previous signal's
                // sample before the mouse moves.
                this.crosshairs[tag].X = double.NaN;
                this.crosshairs[tag].Y = double.NaN;
                // Created with empty text; plot_MouseMove fills in its label.
                ScottPlot.Plottable.Annotation annotation = plot.Plot.AddAnnotation("", -10, -10);
                annotation.Font.Size = 14;
                annotation.Font.Color = this.secondary900;
                annotation.Shadow = false;
                annotation.Background = true;
                // A white background with alpha 102, about 40% opaque.
                annotation.BackgroundColor = Color.FromArgb(102, 255, 255, 255);
                annotation.Border = true;
                annotation.BorderColor = this.secondary900;
                annotation.IsVisible = this.chkTrackMouse.IsChecked == true;
                this.vannos[tag] = annotation;
                // Log scale applies only to resistance buffers, and only while the log check box
                // is set.
                bool logScale = this.isLogScale(buffer.Name);
                plot.Plot.YLabel(buffer.Name);
                plot.Plot.YAxis.Label(size: 14, bold: true, color: this.colors[tag]);
                plot.Plot.XAxis.DateTimeFormat(abscissaType == AbscissaType.DateTime);
                if (logScale)
                {
                    // Shows decades -1 to 5. The outer view limits let panning reach only -3 to 9
                    // (-1 × 3 and 5 + 4).
                    plot.Plot.SetAxisLimitsY(logScaleAxisMinY, logScaleAxisMaxY);
                    plot.Plot.SetOuterViewLimits(double.NegativeInfinity, double.PositiveInfinity, logScaleAxisMinY * 3, logScaleAxisMaxY + 4);
                    // Ticks show 10^y, so the data is expected in log10 form, which
                    // chkLogScale_CheckedChanged requests through buffer.Logarithmic.
                    plot.Plot.YAxis.TickLabelFormat(logScaleTickLabeler);
                    plot.Plot.YAxis.MinorLogScale(true);
                    plot.Plot.YAxis.MinorGrid(enable: true);
                }
                else
                {
                    plot.Plot.YAxis.MinorLogScale(false);
                    plot.Plot.YAxis.MinorGrid(enable: false);
                    // An unsigned buffer cannot be viewed below 0; other buffers are unbounded.
                    plot.Plot.SetOuterViewLimits(double.NegativeInfinity, double.PositiveInfinity, buffer.Unsigned ? 0 : double.NegativeInfinity, double.PositiveInfinity);
                    // Clears any log labeler left by a previous selection before applying the
                    // numeric format. The buffer's own format is used if set, otherwise up to two
                    // decimals.
                    plot.Plot.YAxis.TickLabelFormat((Func<double, string>)null);
                    plot.Plot.YAxis.TickLabelFormat(buffer.Format == null ? twoOptionalDecimalsFormat : buffer.Format, false);
                    plot.Plot.YTicks();
                }
                // With auto-fit checked both axes are refitted. Otherwise only Y is refitted, so
                // the user's X range is kept.
                fitAxis(tag, logScale, buffer.End, yOnly: this.chkAutoFit.IsChecked == false, updateRender: true);
            }
        }

        // Fits axis of a given plot to its internal IPlottable.
        // If yOnly = True, will fit y only.
        // If updateRender = True, a Plot.Render() will be called for the refresh.
        // Returns true if logarithmic scale activated.
        private bool fitAxis(int plotIdx, double? maxX = null, bool yOnly = false, bool updateRender = true)
        {
            // Derives the log flag from the chart's current signal, and returns it so callers can
            // reuse it.
            bool logScale = this.isLogScale(plotIdx);
            this.fitAxis(plotIdx, logScale, maxX, yOnly, updateRender);
            return logScale;
        }

        // Fits axis of a given plot to its internal IPlottable. Faster if logScale is known.
        // If yOnly = True, will fit y only.
        // If updateRender = True, a Plot.Render() will be called for the refresh.
        private void fitAxis(int plotIdx, bool logScale, double? maxX = null, bool yOnly = false, bool updateRender = true)
        {
            // With yOnly, a linear chart gets Y autoscaled with a 10% margin, while a log chart's
            // Y limits are left untouched.
            if (yOnly)
            {
                if (!logScale)
                    this.plots[plotIdx].Plot.AxisAutoY(0.1);
            }
            else if (logScale)
            {
                // A log chart gets X autoscaled with a 5% margin and Y set from the buffer's min
                // and max, padded by 1.5 on each side. For example, min 2 and max 4 give 0.5 to
                // 5.5; an empty buffer or missing signal falls back to -1 to 5.
                this.plots[plotIdx].Plot.AxisAutoX(0.05);
                if (this.signals != null)
                {
                    SeriesBuffer<double> buffer = this.GetBuffer(this.signals[plotIdx]);
                    if (buffer != null)
                    {
                        if (buffer.End == -1)
                            this.plots[plotIdx].Plot.SetAxisLimitsY(logScaleAxisMinY, logScaleAxisMaxY);
                        else
                        {
                            double min = buffer.MinValue;
                            double max = buffer.MaxValue;
                            this.plots[plotIdx].Plot.SetAxisLimitsY(min - 1.5, max + 1.5);
                        }
                    }
                    else
                        this.plots[plotIdx].Plot.SetAxisLimitsY(logScaleAxisMinY, logScaleAxisMaxY);
                }
                else
                    this.plots[plotIdx].Plot.SetAxisLimitsY(logScaleAxisMinY, logScaleAxisMaxY);
            }
            else
                this.plots[plotIdx].Plot.AxisAuto();
            // Runs after every fit, because an all-+∞ timestamp signal gives no usable date range.
            // Rendering is postponed to the single Render below.
            this.ResetEmptyDateAxis(plotIdx, render: false);

            if (updateRender)
                this.plots[plotIdx].Render(skipIfAlreadyRendering: false);
        }

        // Log scale checked or unchecked event.
        // All resistance graphs will have log
        // Re-apply selected signal again after doing log scale.
        private void chkLogScale_CheckedChanged(object sender, RoutedEventArgs e)
        {

            // Nothing to do without signals.
            if (this.signals == null)
                return;

            // Get the maximum data sample end count.
            double maxX = 0;
            // Switches each resistance buffer to logarithmic data to match the check box, leaving
            // other buffers untouched. Each chart is then refitted, and each chart showing a
            // resistance is rebuilt by replaying its current item as both removed and added, which
            // picks up the new data form and axis settings.
            foreach (var buffer in (((MainWindow)Application.Current.MainWindow).DataContext as MainWindowViewModel).DataCacheBuffers)
            {
                maxX = Math.Max(maxX, buffer.End);
                if (isResistance(buffer.Name))
                    buffer.Logarithmic = this.IsLog;
            }

            // Re-apply all signals since log scale is applied at the data level.
            for (int i = 0; i < this.signals.Length; i++)
            {
                // Fit new range.
                this.fitAxis(i, maxX, yOnly: false, updateRender: true);

                // Reset signal only if it's a resistance.
                if (this.signals[i] != null && isResistance(this.signals[i].Label))
                    this.Graph_SelectionChanged(
                        this.cbos[i],
                        new SelectionChangedEventArgs(
                                Selector.SelectionChangedEvent,
                                new System.Collections.Generic.List<object>() { this.cbos[i].SelectedItem },
                                new System.Collections.Generic.List<object>() { this.cbos[i].SelectedItem }));
            }

            return;
        }

        // Returns whether given buffer name is a Rs.
        private bool isResistance(string bufferName)
        {
            // The name must exactly equal one of the four localized Rs strings, so matching
            // follows the current UI language.
            if (!string.IsNullOrWhiteSpace(bufferName))
                if (bufferName == Strings.GraphsTypeRs1 ||
                    bufferName == Strings.GraphsTypeRs2 ||
                    bufferName == Strings.GraphsTypeRs3 ||
                    bufferName == Strings.GraphsTypeRs4)
                    return true;
            return false;
        }

        // Returns whether given plot is a Rs and log scale checkbox checked.
        // If ALL parameters must be cross-checked, consider calling directly with parameters.
        private bool isLogScale(int idx)
        {
            // Verify idx is valid.
            if (this.signals == null || this.signals.Length <= idx || this.signals[idx] == null)
                return false;
            else
                return this.isLogScale(this.signals[idx].Label);
        }

        // Returns whether given plot is a Rs and log scale checkbox checked.
        // If ALL parameters must be cross-checked, consider calling directly with parameters.
        private bool isLogScale(SignalPlotXY signal)
        {
            // Verify signal is valid.
            if (signal == null)
                return false;
            else
                return this.isLogScale(signal.Label);
        }

        // Returns whether given plot is a Rs and log scale checkbox checked.
        // If ALL parameters must be cross-checked, consider calling directly with parameters.
        private bool isLogScale(string label)
        {
            // All three overloads end here: a chart is log-scaled only if its label is a
            // resistance and the check box is set.
            return this.isResistance(label) && IsLog;
        }

        // Render all plots.
        private void renderAll(bool skipIfAlreadyRendering = true, bool recalculateLayout = false)
        {
            if (this.plots != null)
                foreach (WpfPlot plot in this.plots)
                    plot?.Render(skipIfAlreadyRendering: false);
        }

        // Operating mode changed event.
        private void OpMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (((MainWindow)Application.Current.MainWindow).DataContext as MainWindowViewModel).SetOpModeCommand.Execute((sender as ComboBox).SelectedItem);
        }

        // Graphs is enabled changed event. Toggle off all shown graphs and start-off.
        private void Graphs_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // On disable, each attached signal is removed and its combo box cleared.
                // SelectedItem is cleared before signals[i] is set to null, so the selection
                // handler it raises still finds the signal and also removes the annotation.
                if (e.NewValue is bool bValue && bValue == false)
                {
                    if (this.signals != null && this.plots != null)
                        for (int i = 0; i < this.signals.Length; i++)
                            if (this.signals[i] != null)
                            {
                                this.plots[i].Plot.Remove(this.signals[i]);
                                this.cbos[i].SelectedItem = null;
                                this.signals[i] = null;
                                this.plots[i].Render(skipIfAlreadyRendering: false);
                            }
                }
                else
                {
                    // On enable, each chart gets a default item by position. Each assignment
                    // raises Graph_SelectionChanged to attach that buffer, and cbo5 needs at least
                    // 12 items for index 11.
                    this.cbo0.SelectedIndex = 6;
                    this.cbo1.SelectedIndex = 7;
                    this.cbo2.SelectedIndex = 3;
                    this.cbo3.SelectedIndex = 0;
                    this.cbo4.SelectedIndex = 8;
                    this.cbo5.SelectedIndex = 11;
                }
            }
            catch (Exception) { }
        }

        // Plot.MouseMove() event for Track Mouse.
        private void plot_MouseMove(object sender, MouseEventArgs e)
        {
            // Snaps the crosshair to the data sample nearest the mouse X, then shows that sample's
            // time or index, the signal name and its value.
            if (this.chkTrackMouse.IsChecked == true)
                if (sender is WpfPlot plot)
                    if (plot.Tag is string strIdx && int.TryParse(strIdx, out int idx) && this.signals[idx] != null)
                    {
                        (double x, double _) = plot.GetMouseCoordinates();
                        int index = -1;
                        SignalPlotXY signal = this.signals[idx];
                        AbscissaType abscissaType = (AbscissaType)this.chkAbscissaType.Value;
                        // Timestamps are ascending (the +∞ padding keeps them so), which makes a
                        // binary search valid. In sample mode X equals the index, so rounding
                        // finds the nearest sample.
                        if (abscissaType == AbscissaType.DateTime)
                        {
                            // Binary search value. If not found, take the preceding element.
                            index = Array.BinarySearch(signal.Xs, x);
                            // When x isn't found, BinarySearch returns the complement of the next
                            // larger element's index, so ~index - 1 is the preceding one. For
                            // example, Xs {10, 20, 30} and x 24 give -3, then ~(-3) = 2, and 2 - 1
                            // = 1, which is the element 20.
                            if (index < 0)
                                index = ~index - 1;
                            // An x before the first sample yields -1, which is clamped to 0; an x
                            // past the end is clamped to the last index.
                            index = Math.Min(Math.Max(index, 0), signal.Xs.Length - 1);

                            // Select closest index between prev or next.
                            if (index < signal.Xs.Length - 1)
                            {
                                // Continuing the example, d1 = |20 - 24| = 4 and d2 = |30 - 24| =
                                // 6, so index stays 1. With x 26, d2 = 4 < d1 = 6 and index moves
                                // to 2.
                                double d1 = Math.Abs(signal.Xs[index] - x);
                                double d2 = Math.Abs(signal.Xs[index + 1] - x);
                                if (d2 < d1)
                                    index++;
                            }
                        }
                        else
                            index = (int)Math.Round(x);
                        // Only samples inside the rendered range are tracked, so the crosshair
                        // never lands on unfilled data past MaxRenderIndex.
                        if (index >= 0 && index < signal.Ys.Length && index >= signal.MinRenderIndex && index <= signal.MaxRenderIndex)
                        {
                            double cOrdinate = signal.Ys[index];
                            double cAbscissa = signal.Xs[index];
                            // Skips the +∞ padding timestamps, which have no date.
                            if (!double.IsInfinity(cAbscissa))
                            {
                                this.crosshairs[idx].Y = cOrdinate;
                                this.crosshairs[idx].X = cAbscissa;
                                // Log-scale values are stored as exponents, so the label shows
                                // 10^y; a stored 3 reads as "1,000".
                                this.vannos[idx].Label = string.Format(
                                    Strings.GraphsTrackMouseLabel,
                                    abscissaType == AbscissaType.DateTime ? DateTime.FromOADate(cAbscissa).ToString() : cAbscissa.ToString(),
                                    signal.Label,
                                    this.isLogScale(signal.Label) ? Math.Pow(10, cOrdinate).ToString(twoOptionalDecimalsFormat) : cOrdinate.ToString(twoOptionalDecimalsFormat));
                                plot.Render(skipIfAlreadyRendering: false);
                            }
                        }
                    }
        }

        // Event Enable/disable indicators.
        private void chkTrackMouse_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Every chart has a crosshair from the constructor, but an annotation exists only
            // after a selection, hence the separate null checks.
            for (int i = 0; i < this.crosshairs.Length; i++)
            {
                if (this.crosshairs[i] != null)
                    this.crosshairs[i].IsVisible = this.chkTrackMouse.IsChecked == true;
                if (this.vannos[i] != null)
                    this.vannos[i].IsVisible = this.chkTrackMouse.IsChecked == true;
                if (this.plots[i] != null)
                    this.plots[i].Render(skipIfAlreadyRendering: false);
            }
        }

        // Event axis changed. Mimic the other plots.
        private void plot_AxisChanged(object sender, EventArgs e)
        {
            // Copies only the X limits to the other charts, so each chart keeps its own Y range.
            if (sender is WpfPlot caller)
            {
                foreach (WpfPlot plot in this.plots)
                    if (plot != null && !plot.Equals(caller))
                    {
                        // Disables the target's axis-change event during the copy, so it doesn't
                        // call this handler again and bounce limits between charts.
                        plot.Configuration.AxesChangedEventEnabled = false;
                        AxisLimits limits = caller.Plot.GetAxisLimits();
                        plot.Plot.SetAxisLimitsX(limits.XMin, limits.XMax);
                        plot.Render(skipIfAlreadyRendering: false);
                        plot.Configuration.AxesChangedEventEnabled = true;
                    }
            }
        }

        // Checkbox changed event.
        private void chkAutoFit_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateAutoFit();
        }

        // Auto-fit a plot when pressing a corresponding blue button.
        private void ButtonFitGraph_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fElt)
                if (fElt.Tag is string strIdx && int.TryParse(strIdx, out int idx))
                {
                    // Fits the chart, then pushes its new X range to the others so all charts stay
                    // aligned.
                    this.fitAxis(idx, updateRender: true);
                    this.plots[idx].Render(skipIfAlreadyRendering: false);
                    this.plot_AxisChanged(this.plots[idx], null);
                }
        }

        // Zoom-In a plot.
        private void ButtonZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fElt)
                if (fElt.Tag is string strIdx)
                    if (int.TryParse(strIdx, out int idx))
                        if (this.plots != null)
                            if (this.plots[idx] != null)
                            {
                                // Zooms X by 1.25 while a log chart's Y stays fixed (factor 1),
                                // since its decade limits are set explicitly.
                                double yFactor = 1.25;
                                if (this.isLogScale(idx))
                                    yFactor = 1;
                                this.plots[idx].Plot.AxisZoom(1.25, yFactor);
                                this.plots[idx].Render(skipIfAlreadyRendering: false);

                                // Propagates the zoomed X range to the other charts.
                                this.plot_AxisChanged(this.plots[idx], null);
                            }
        }

        // Zoom-Out a plot.
        private void ButtonZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fElt)
                if (fElt.Tag is string strIdx)
                    if (int.TryParse(strIdx, out int idx))
                        if (this.plots != null)
                            if (this.plots[idx] != null)
                            {
                                // 0.8 is the inverse of 1.25 (1.25 × 0.8 = 1), so one zoom-out
                                // undoes one zoom-in.
                                double yFactor = 0.8;
                                if (this.isLogScale(idx))
                                    yFactor = 1;
                                this.plots[idx].Plot.AxisZoom(0.8, yFactor);
                                this.plots[idx].Render(skipIfAlreadyRendering: false);
                            }
        }


        // Abscissa x-axis changed.
        private void chkAbscissaType_SelectionChanged(object sender, EventArgs e)
        {
            // Switching between sample index and DateTime needs new X arrays, so each signal is
            // rebuilt by replaying its current item as both removed and added.
            if (this.signals != null)
                for (int i = 0; i < this.signals.Length; i++)
                {
                    // Trigger an internal re-link.
                    if (this.signals[i] != null)
                        this.Graph_SelectionChanged(
                            this.cbos[i],
                            new SelectionChangedEventArgs(
                                    Selector.SelectionChangedEvent,
                                    new System.Collections.Generic.List<object>() { this.cbos[i].SelectedItem },
                                    new System.Collections.Generic.List<object>() { this.cbos[i].SelectedItem }));

                    // Without auto-fit the rebuild fitted only Y, so this full fit brings X into
                    // the new units.
                    if (this.chkAutoFit.IsChecked == false)
                        this.fitAxis(i, updateRender: true);
                }
        }

        // Workaround: an empty date axis is not shown as empty.
        // Apply specific settings if empty for render.
        // Optional render argument, to set to false to postpone rendering.
        private void ResetEmptyDateAxis(int plotIdx, bool render = true)
        {
            int i = plotIdx;
            if (this.plots != null)
                if (this.plots[i] != null)
                    if (this.signals != null)
                        if (this.signals[i] != null)
                            if ((AbscissaType)this.chkAbscissaType.Value == AbscissaType.DateTime) // In datetime mode.
                                if (this.signals[i].Xs != null && this.signals[i].Xs.Length >= 1 && double.IsInfinity(this.signals[i].Xs[0])) // Empty signal.
                                {
                                    // A first timestamp of +∞ means no sample has arrived yet. The
                                    // X axis is then set to a 45-second window starting now, so
                                    // the date axis still shows readable labels.
                                    this.plots[i].Plot.SetAxisLimitsX(DateTime.Now.ToOADate(), DateTime.Now.AddSeconds(45).ToOADate());
                                    if (render)
                                        this.plots[i].Render(skipIfAlreadyRendering: false);
                                }
        }

        // Loop over all axes and call the function above.
        private void ResetEmptyDateAxes(bool render = true)
        {
            if (this.plots != null)
                if (this.signals != null)
                    for (int i = 0; i < this.signals.Length; i++)
                        if (this.plots[i] != null)
                            if (this.signals[i] != null)
                                this.ResetEmptyDateAxis(i, render);
        }

        // Track zoom requests on Preview event.
        private void plot_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Holding Alt at mouse-down marks the drag as a region zoom; the preview event sees it
            // before the plot handles the press.
            if (Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt))
                this.regionZoomRequest = true;
        }

        // Plot.MouseClick() event. Autofit mode toggle-off if Alt-dragging region zooming.
        private void plot_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // After a region zoom, auto-fit is turned off, so measurement updates stop refitting
            // the chart away from the chosen region.
            if (this.regionZoomRequest == true)
            {
                this.regionZoomRequest = false;
                this.chkAutoFit.IsChecked = false;
            }
        }

        private void plot_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }

    #endregion
}
