// Stand-in for System.Windows.Forms.DataVisualization.Charting (Mono's assembly is not implemented).
// Only the members talleza's FormMain calls, with plain painting: the first chart area as one plot
// with dashed grid lines and custom axis labels, each series as a line or spline through its points.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line, Spline }

    public enum MarkerStyle { None, Star4 }

    public enum ChartDashStyle { NotSet, Dash, Dot, Solid }

    [Flags]
    public enum LabelAutoFitStyles { None = 0, IncreaseFont = 1, DecreaseFont = 2 }

    public enum ChartColorPalette { None, Bright }

    public class Chart : Control, ISupportInitialize
    {
        private const int MarginLeft = 70, MarginTop = 10, MarginRight = 20, MarginBottom = 20;
        private static readonly Color SeriesColor = Color.FromArgb(0, 70, 200);

        public Chart()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            Series = new ChartNamedElementCollection<Series>(this, name => new Series(name));
            ChartAreas = new ChartNamedElementCollection<ChartArea>(this, name => new ChartArea(name));
        }

        public event EventHandler Customize;

        public Color BackSecondaryColor { get; set; }

        /// <summary>
        /// Palette is stored but never read in this stub, so every series is painted in the fixed
        /// SeriesColor. In the real Chart, the palette picks the series colours.
        /// </summary>
        public ChartColorPalette Palette { get; set; }

        /// <summary>
        /// Annotations, Titles and Legends are plain object lists that are never drawn here. The
        /// real Chart renders them.
        /// </summary>
        public ChartObjectCollection Annotations { get; } = new ChartObjectCollection();

        public ChartObjectCollection Titles { get; } = new ChartObjectCollection();

        public ChartObjectCollection Legends { get; } = new ChartObjectCollection();

        public ChartNamedElementCollection<Series> Series { get; }

        public ChartNamedElementCollection<ChartArea> ChartAreas { get; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal void Repaint()
        {
            if (IsHandleCreated)
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Customize?.Invoke(this, EventArgs.Empty);
            var g = e.Graphics;
            g.Clear(Color.White);
            base.OnPaint(e);
            var plot = new Rectangle(MarginLeft, MarginTop, Width - MarginLeft - MarginRight, Height - MarginTop - MarginBottom);
            if (ChartAreas.Count == 0 || plot.Width < 10 || plot.Height < 10)
                return;

            // Only the first chart area is painted, whereas the real Chart draws every area it
            // holds.
            var axisX = ChartAreas[0].AxisX;
            var axisY = ChartAreas[0].AxisY;
            DrawAxis(g, axisX, plot, true);
            DrawAxis(g, axisY, plot, false);
            g.DrawRectangle(Pens.Gray, plot);

            g.SetClip(plot);
            foreach (var series in Series)
                DrawSeries(g, series, axisX, axisY, plot);
            g.ResetClip();
        }

        private void DrawAxis(Graphics g, Axis axis, Rectangle plot, bool isX)
        {
            double min, max;
            GetRange(axis, out min, out max);
            var length = isX ? plot.Width : plot.Height;

            var grid = axis.MajorGrid;
            // An Interval of 0 draws no grid lines in this stub. The real Chart treats 0 as
            // automatic and chooses an interval itself.
            if (axis.Interval > 0 && (max - min) / axis.Interval <= 500 && grid.LineDashStyle != ChartDashStyle.NotSet)
            {
                using (var pen = new Pen(grid.LineColor))
                {
                    pen.DashStyle = grid.LineDashStyle == ChartDashStyle.Dash ? DashStyle.Dash
                        : grid.LineDashStyle == ChartDashStyle.Dot ? DashStyle.Dot : DashStyle.Solid;
                    var count = (int)Math.Floor((max - min) / axis.Interval + 1e-9);
                    for (var i = 0; i <= count; i++)
                    {
                        var p = Map(min + i * axis.Interval, min, max, length);
                        if (isX)
                            g.DrawLine(pen, plot.Left + p, plot.Top, plot.Left + p, plot.Bottom);
                        else
                            g.DrawLine(pen, plot.Left, plot.Bottom - p, plot.Right, plot.Bottom - p);
                    }
                }
            }

            var slack = (max - min) * 1e-9;
            var height = Font.Height + 2;
            using (var format = new StringFormat())
            {
                format.Alignment = isX ? StringAlignment.Center : StringAlignment.Far;
                format.LineAlignment = isX ? StringAlignment.Near : StringAlignment.Center;
                // Only custom labels are drawn, so an axis without them shows no labels here, and
                // LabelStyle.Format and the auto-fit settings are ignored. The real Chart
                // generates axis labels automatically and honours those settings.
                foreach (var label in axis.CustomLabels)
                {
                    var centre = (label.FromPosition + label.ToPosition) / 2;
                    if (centre < min - slack || centre > max + slack)
                        continue;
                    var p = Map(centre, min, max, length);
                    var box = isX
                        ? new RectangleF(plot.Left + p - 50, plot.Bottom + 2, 100, height)
                        : new RectangleF(0, plot.Bottom - p - height / 2f, plot.Left - 4, height);
                    g.DrawString(label.Text, Font, Brushes.Black, box, format);
                }
            }
        }

        private static void DrawSeries(Graphics g, Series series, Axis axisX, Axis axisY, Rectangle plot)
        {
            double xMin, xMax, yMin, yMax;
            GetRange(axisX, out xMin, out xMax);
            GetRange(axisY, out yMin, out yMax);

            // Point i is drawn at X = i + 1; take the visible points and one neighbour on each side.
            var points = series.Points;
            var first = (int)Math.Max(0, Math.Min(points.Count, Math.Floor(xMin) - 2));
            var last = (int)Math.Max(-1, Math.Min(points.Count - 1, Math.Ceiling(xMax)));
            if (last < first)
                return;

            var pixels = new PointF[last - first + 1];
            for (var i = first; i <= last; i++)
                pixels[i - first] = new PointF(plot.Left + Map(i + 1, xMin, xMax, plot.Width),
                    plot.Bottom - Map(points[i].YValues[0], yMin, yMax, plot.Height));

            if (pixels.Length > 1)
            {
                using (var pen = new Pen(SeriesColor, Math.Max(1, series.BorderWidth)))
                {
                    if (series.ChartType == SeriesChartType.Spline)
                        g.DrawCurve(pen, pixels);
                    else
                        g.DrawLines(pen, pixels);
                }
            }

            if (series.MarkerStyle != MarkerStyle.None)
            {
                using (var brush = new SolidBrush(SeriesColor))
                {
                    foreach (var p in pixels)
                        g.FillPolygon(brush, Star(p));
                }
            }
        }

        private static void GetRange(Axis axis, out double min, out double max)
        {
            // A NaN minimum falls back to 0 and a NaN maximum to min + 1 here. The real Chart
            // treats NaN as automatic and scales the axis to fit the data.
            min = double.IsNaN(axis.Minimum) || double.IsInfinity(axis.Minimum) ? 0 : axis.Minimum;
            max = double.IsNaN(axis.Maximum) || double.IsInfinity(axis.Maximum) ? min + 1 : axis.Maximum;
            if (max <= min)
                max = min + 1;
        }

        // Distance in pixels from the axis start, clamped so GDI+ never gets huge coordinates.
        private static float Map(double value, double min, double max, int length)
        {
            var p = (value - min) / (max - min) * length;
            return (float)Math.Max(-100000, Math.Min(100000, p));
        }

        private static PointF[] Star(PointF c)
        {
            const float outer = 5, inner = 1.5f;
            return new[]
            {
                new PointF(c.X, c.Y - outer), new PointF(c.X + inner, c.Y - inner),
                new PointF(c.X + outer, c.Y), new PointF(c.X + inner, c.Y + inner),
                new PointF(c.X, c.Y + outer), new PointF(c.X - inner, c.Y + inner),
                new PointF(c.X - outer, c.Y), new PointF(c.X - inner, c.Y - inner),
            };
        }
    }

    public class ChartObjectCollection : List<object>
    {
    }

    // A collection that reports every change (so the chart repaints).
    public class ChartElementCollection<T> : Collection<T>
    {
        private readonly Action changed;

        internal ChartElementCollection(Action changed)
        {
            this.changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            changed();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed();
        }
    }

    public abstract class ChartNamedElement
    {
        internal Chart Chart;

        public string Name { get; set; }

        internal void Repaint()
        {
            if (Chart != null)
                Chart.Repaint();
        }
    }

    public class ChartNamedElementCollection<T> : ChartElementCollection<T> where T : ChartNamedElement
    {
        private readonly Chart chart;
        private readonly Func<string, T> create;

        internal ChartNamedElementCollection(Chart chart, Func<string, T> create) : base(chart.Repaint)
        {
            this.chart = chart;
            this.create = create;
        }

        public T Add(string name)
        {
            var item = create(name);
            Add(item);
            return item;
        }

        public T this[string name]
        {
            get
            {
                foreach (var item in this)
                {
                    if (item.Name == name)
                        return item;
                }
                throw new ArgumentException("No chart element is named '" + name + "'.", nameof(name));
            }
        }

        protected override void InsertItem(int index, T item)
        {
            item.Chart = chart;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            item.Chart = chart;
            base.SetItem(index, item);
        }
    }

    public class Series : ChartNamedElement
    {
        private SeriesChartType chartType = SeriesChartType.Line;
        private MarkerStyle markerStyle = MarkerStyle.None;
        private int borderWidth = 1;

        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection(Repaint);
        }

        public SeriesChartType ChartType { get { return chartType; } set { chartType = value; Repaint(); } }

        public MarkerStyle MarkerStyle { get { return markerStyle; } set { markerStyle = value; Repaint(); } }

        public int BorderWidth { get { return borderWidth; } set { borderWidth = value; Repaint(); } }

        public DataPointCollection Points { get; }
    }

    public class DataPointCollection : ChartElementCollection<DataPoint>
    {
        internal DataPointCollection(Action changed) : base(changed)
        {
        }

        public int AddY(double yValue)
        {
            Add(new DataPoint(Count + 1, yValue));
            return Count - 1;
        }

        public DataPoint FindMaxByValue()
        {
            DataPoint found = null;
            foreach (var point in this)
            {
                if (found == null || point.YValues[0] > found.YValues[0])
                    found = point;
            }
            return found;
        }

        public DataPoint FindMinByValue()
        {
            DataPoint found = null;
            foreach (var point in this)
            {
                if (found == null || point.YValues[0] < found.YValues[0])
                    found = point;
            }
            return found;
        }
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea(string name)
        {
            Name = name;
            AxisX = new Axis(this);
            AxisY = new Axis(this);
        }

        public Axis AxisX { get; }

        public Axis AxisY { get; }
    }

    public class Axis
    {
        private readonly ChartArea area;
        private double minimum = double.NaN, maximum = double.NaN, interval;

        internal Axis(ChartArea area)
        {
            this.area = area;
            CustomLabels = new CustomLabelsCollection(area.Repaint);
        }

        public double Minimum { get { return minimum; } set { minimum = value; area.Repaint(); } }

        public double Maximum { get { return maximum; } set { maximum = value; area.Repaint(); } }

        public double Interval { get { return interval; } set { interval = value; area.Repaint(); } }

        public LabelStyle LabelStyle { get; } = new LabelStyle();

        public Grid MajorGrid { get; } = new Grid();

        public bool IsLabelAutoFit { get; set; } = true;

        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }

        public CustomLabelsCollection CustomLabels { get; }
    }

    public class LabelStyle
    {
        public string Format { get; set; } = "";
    }

    public class Grid
    {
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;

        public Color LineColor { get; set; } = Color.Black;
    }

    public class CustomLabelsCollection : ChartElementCollection<CustomLabel>
    {
        internal CustomLabelsCollection(Action changed) : base(changed)
        {
        }
    }

    public class CustomLabel
    {
        public string Text { get; set; } = "";

        public double FromPosition { get; set; }

        public double ToPosition { get; set; }
    }
}
