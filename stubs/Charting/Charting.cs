// Stand-in for System.Windows.Forms.DataVisualization.Charting, compiled in off Windows, where
// Mono's assembly throws on ChartAreas.Add and Series.Add. It holds only the members that Flowmeter
// Logger calls: it paints each enabled series as a plain line with its legend text, and a mouse
// drag across the chart zooms the X axis when the chart area allows the user's selection.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line }

    public class Legend
    {
        public string Name;
    }

    public class DataPoint
    {
        public double XValue;
        public double[] YValues;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public void AddXY(double xValue, double yValue)
        {
            // The library's AddXY returns the new point's index; this one returns nothing.
            Add(new DataPoint { XValue = xValue, YValues = new double[] { yValue } });
        }
    }

    public class Series
    {
        public string Name;
        public string LegendText = "";
        public SeriesChartType ChartType;
        public bool Enabled = true;
        public DataPointCollection Points { get; } = new DataPointCollection();

        public Series(string name)
        {
            Name = name;
        }
    }

    public class AxisScaleView
    {
        public bool Zoomable;
        public double Position = double.NaN;
        public double Size = double.NaN;

        public bool IsZoomed { get { return !double.IsNaN(Size); } }

        public void Zoom(double viewStart, double viewEnd)
        {
            Position = viewStart;
            Size = viewEnd - viewStart;
        }

        /// <summary>
        /// numberOfViews is ignored: the stub always drops the whole zoom, whereas the library
        /// steps back the given number of saved zoom states.
        /// </summary>
        public void ZoomReset(int numberOfViews)
        {
            Position = double.NaN;
            Size = double.NaN;
        }
    }

    public class Axis
    {
        public AxisScaleView ScaleView { get; } = new AxisScaleView();
    }

    public class Cursor
    {
        public bool IsUserSelectionEnabled;
    }

    public class ChartArea
    {
        public string Name;
        public Axis AxisX { get; } = new Axis();
        public Cursor CursorX { get; } = new Cursor();
    }

    public class Chart : Control
    {
        private static readonly Color[] colours = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal, Color.Black };
        private Timer repaint = new Timer { Interval = 250 };
        private Rectangle plot;
        private double shownX0, shownX1;
        private int dragStart;

        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public List<Series> Series { get; } = new List<Series>();
        public List<Legend> Legends { get; } = new List<Legend>();

        public Chart()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            // Adding points does not repaint this chart, so it redraws every 250 ms instead. The
            // library's chart invalidates itself when its data changes.
            repaint.Tick += (s, e) => Invalidate();
            repaint.Start();
        }

        protected override void Dispose(bool disposing)
        {
            repaint.Dispose();
            base.Dispose(disposing);
        }

        private AxisScaleView View { get { return ChartAreas[0].AxisX.ScaleView; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<Series> shown = Series.Where(s => s.Enabled).ToList();
            List<DataPoint> all = shown.SelectMany(s => s.Points).ToList();
            plot = new Rectangle(45, 8, Width - 160, Height - 20);
            e.Graphics.DrawRectangle(Pens.Gray, plot);
            if (all.Count == 0 || ChartAreas.Count == 0)
                return;
            shownX0 = View.IsZoomed ? View.Position : all.Min(p => p.XValue);
            shownX1 = View.IsZoomed ? View.Position + View.Size : Math.Max(all.Max(p => p.XValue), shownX0 + 1);
            double y0 = all.Min(p => p.YValues[0]);
            double y1 = Math.Max(all.Max(p => p.YValues[0]), y0 + 1);
            e.Graphics.DrawString(y1.ToString("0.##"), Font, Brushes.Black, 0, plot.Top);
            e.Graphics.DrawString(y0.ToString("0.##"), Font, Brushes.Black, 0, plot.Bottom - Font.Height);
            for (int i = 0; i < shown.Count; i++)
            {
                using (Pen pen = new Pen(colours[Series.IndexOf(shown[i]) % colours.Length], 2))
                {
                    PointF[] line = shown[i].Points.Select(p => new PointF(
                        (float)(plot.Left + (p.XValue - shownX0) / (shownX1 - shownX0) * plot.Width),
                        (float)(plot.Bottom - (p.YValues[0] - y0) / (y1 - y0) * plot.Height))).ToArray();
                    e.Graphics.SetClip(plot);
                    if (line.Length > 1)
                        e.Graphics.DrawLines(pen, line);
                    e.Graphics.ResetClip();
                    e.Graphics.DrawLine(pen, plot.Right + 8, 16 + i * 16, plot.Right + 24, 16 + i * 16);
                    // A legend entry is drawn for each enabled series even when Legends is empty,
                    // whereas the library draws a legend only for a Legend in that collection.
                    e.Graphics.DrawString(shown[i].LegendText == "" ? shown[i].Name : shown[i].LegendText, Font, Brushes.Black, plot.Right + 28, 9 + i * 16);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            dragStart = e.X;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (ChartAreas.Count > 0 && ChartAreas[0].CursorX.IsUserSelectionEnabled && View.Zoomable && Math.Abs(e.X - dragStart) > 3 && plot.Width > 0)
            {
                Func<int, double> toX = px => shownX0 + (px - plot.Left) * (shownX1 - shownX0) / plot.Width;
                View.Zoom(toX(Math.Min(dragStart, e.X)), toX(Math.Max(dragStart, e.X)));
                Invalidate();
            }
            base.OnMouseUp(e);
        }
    }
}
