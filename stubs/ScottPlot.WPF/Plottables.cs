/*
 * Part of the ScottPlot.WPF stand-in: the plottables that the graphs add, with the properties
 * they set.
 */
using System.Drawing;

namespace ScottPlot.Plottable
{
    public interface IPlottable
    {
        bool IsVisible { get; set; }
    }

    public class Font
    {
        public Color Color { get; set; } = Color.Black;
        public float Size { get; set; } = 12;
    }

    /// <summary>
    /// Unlike ScottPlot's plottables, which the plot renders, these classes only hold the values
    /// the graphs set, and nothing draws them.
    /// </summary>
    public class SignalPlotXY : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public double[] Xs { get; set; }
        public double[] Ys { get; set; }
        public Color Color { get; set; }
        public string Label { get; set; }
        public int MinRenderIndex { get; set; }
        public int MaxRenderIndex { get; set; }
    }

    public class Crosshair : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public double X { get; set; }
        public double Y { get; set; }
        public float LineWidth { get; set; } = 1;
        public LineStyle LineStyle { get; set; } = LineStyle.Dash;
        public Color Color { get; set; } = Color.Red;
        public Color LabelBackgroundColor { get; set; } = Color.Red;
        public Font LabelFont { get; } = new Font();
    }

    public class Annotation : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public string Label { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public Font Font { get; } = new Font();
        public bool Shadow { get; set; } = true;
        public bool Background { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.Yellow;
        public bool Border { get; set; } = true;
        public Color BorderColor { get; set; } = Color.Black;
    }
}
