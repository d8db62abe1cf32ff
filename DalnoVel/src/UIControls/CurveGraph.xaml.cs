/*
 * Draws one or more data series as a chart on borderChart. Raw ChartRequestInfo collections arrive
 * through the RequestData setter or a GraphDataChanged mediator message, and each resize or load
 * triggers a full redraw. DrawGraph clears the canvas and sizes a margin from the first series,
 * then ConvertToGraphData turns each series into pixel points and leaves the Y scale fields set
 * from the last series it processed. Each curve is then drawn either as a Bezier path, with grid,
 * labels and axes drawn again for that curve, or as a polyline, optionally with value-labelled
 * knots, followed by an optional legend. The drawing methods read the scale fields that
 * ConvertToGraphData writes, so they must run after it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using DalnoVel.Utils; //Mediator
using TextRenderer = System.Windows.Forms.TextRenderer;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// Interaction logic for CurveGraph.xaml
    /// </summary>
    public partial class CurveGraph
    {
        #region CurveGraph Properties

        /// <summary>
        /// Write-only property; assigning replaces the stored data and redraws at once, using
        /// whatever height newWindowHeight holds at that moment.
        /// </summary>
        public ObservableCollection<ChartRequestInfo> RequestData { set { _rawData = value; DrawGraph(); } }

        public SolidColorBrush FrameBgColor { get; set; }
        public string GraphTitle { get; set; }
        public Boolean ShowTitle { get; set; }
        public Boolean ShowLegendTable { get; set; }
        public Boolean ShowXYLabel { get; set; }
        public string XAxisLabelString { get; set; }
        public string YAxisLabelString { get; set; }
        public Boolean ShowYTicks { get; set; }
        public Boolean ShowXTicks { get; set; }
        /// <summary>
        /// When true, ConvertToGraphData clamps shifted values into 0..yRange, and DrawGraph clamps
        /// point and control-point Y values into 0..newWindowHeight - SPACE.
        /// </summary>
        public Boolean DataClipping { get; set; }
        /// <summary>
        /// Set per series in ConvertToGraphData, so after a redraw it holds the last series'
        /// result; when true, values are multiplied by 1000 for scaling and for the knot labels in
        /// DrawPoints.
        /// </summary>
        private bool m_isScaleNeeded = false;

        #endregion

        ObservableCollection<ChartRequestInfo> _rawData;
        /// <summary>
        /// Pixel-space curves rebuilt on every ConvertToGraphData, in the same order as _rawData,
        /// which DrawPoints relies on to find raw values by index.
        /// </summary>
        ObservableCollection<ChartCurve> _graphData;
        private double xSpacing;//space between 2 points

        public CurveGraph()
        {

            this.InitializeComponent();

            this.SizeChanged += CurveGraph_SizeChanged;

            // The handler is kept in _dataChanged and that same delegate is registered, so data
            // pushed through the mediator reaches OnDataChanged.
            _dataChanged = OnDataChanged;

            Mediator.Instance.Register(_dataChanged, ViewModelMessages.GraphDataChanged);
        }
        Action<object> _dataChanged;

        void OnDataChanged(object obj)
        {
            // Any payload that is not a Parameter whose NewValue is a ChartRequestInfo collection
            // is ignored, leaving the current data and drawing unchanged.
            if (obj is Parameter)
            {
                Parameter parameter = (Parameter)obj;
                if ((parameter.NewValue is ObservableCollection<ChartRequestInfo>))
                {
                    _rawData = parameter.NewValue as ObservableCollection<ChartRequestInfo>;

                    if (_rawData != null)
                        DrawGraph();
                }
            }

        }

        void CurveGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is the only assignment of newWindowHeight, so drawing height is based on 0
            // until the first SizeChanged arrives.
            newWindowHeight = e.NewSize.Height;
            DrawGraph();
        }

        /// <summary>
        /// Number of horizontal grid intervals: 10, or 1 when the rounded Y range is zero.
        /// </summary>
        private int _steps;
        private int iZero; //position of zero value in range
        private double _graphStep;
        private double _valueStep;
        private double _maxYDataValue;
        private double _minYDataValue;
        /// <summary>
        /// Margin in pixels around the plot, derived in DrawGraph from the first series' X count.
        /// </summary>
        private double SPACE;
        private double yRange;
        private double newWindowHeight;



        /// <summary>
        /// Maps every series into canvas pixels inside a band of height newWindowHeight - 2*SPACE
        /// that starts SPACE below the top. The scale fields are overwritten per series, so
        /// afterwards they describe only the last series, which is what the grid labels, axes and
        /// knot labels use.
        /// </summary>
        private void ConvertToGraphData()
        {
            if (_rawData == null)
                return;

            _graphData = new ObservableCollection<ChartCurve>();

            //get height of grid
            var windowsHeight = newWindowHeight - SPACE - SPACE; //Height reserved for drawing
            var windowsWidth = (borderChart.ActualWidth - SPACE);

            //init
            foreach (var request in _rawData)
            {
                //Determine: _graphStep, _graphStep and _valueStep
                _maxYDataValue = request.YData.Max();
                _minYDataValue = request.YData.Min();
                // A span under 0.1 is scaled by 1000 so floor and ceiling still give usable
                // bounds; e.g. 1.23..1.25 becomes 1230..1250, range 20, step 2.
                m_isScaleNeeded = Math.Abs(_maxYDataValue - _minYDataValue) < 0.1;
                _minYDataValue = m_isScaleNeeded ? _minYDataValue * 1000 : _minYDataValue;
                // Bounds are widened to whole numbers, e.g. 2.3..7.6 becomes 2..8, giving range 6
                // and a value step of 0.6.
                _minYDataValue = Math.Floor(_minYDataValue); //nearest lower integer
                _maxYDataValue = m_isScaleNeeded ? _maxYDataValue * 1000 : _maxYDataValue;
                _maxYDataValue = Math.Ceiling(_maxYDataValue); //nearest higher integer

                yRange = Math.Abs(_maxYDataValue - _minYDataValue);
                _valueStep = yRange / 10; //10 units of value on Y direction
                // yRange is zero only when all values round to one integer, e.g. every value 5.0;
                // values of 5.2 still give floor 5 and ceiling 6.
                _steps = yRange == 0 ? 1 : 10; //Changed for horizontal line
                // Pixel height of one grid interval, floored; e.g. a 300 px band gives 30.
                _graphStep = Math.Floor(windowsHeight / _steps);


                //define Zero position index
                iZero = 0;
                // Leaves iZero at the first grid index whose value is not negative; e.g. minimum
                // -20, step 5 ends at 4, since -20 + 4*5 = 0. A zero step stops the loop after the
                // first test.
                while (_minYDataValue + iZero++ * _valueStep < 0 && _valueStep > 0)
                    continue;
                iZero--;

                //Blue
                Color gridlineColor = System.Windows.Media.Color.FromArgb(255, 64, 184, 201);
                SolidColorBrush color = new SolidColorBrush(gridlineColor);

                // Every curve gets the same blue brush; the point array is filled by index below.
                _graphData.Add(new ChartCurve(color, new Point[request.YData.Count], request.ChartLineType, request.Legend));

                //index of points added
                xSpacing = (windowsWidth - SPACE) / (request.YData.Count + 1);//space between 2 points
                // True only when the first series' X values at index 1 and at the end are both
                // negative and descending between them, e.g. 0, -1, ..., -10; that one test sets
                // the orientation for every series.
                bool revertXOrient = _rawData[0].XData.Count > 1 &&
                                 _rawData[0].XData[1] < 0 &&
                                 _rawData[0].XData[_rawData[0].XData.Count - 1] < 0 &&
                                 _rawData[0].XData[1] > _rawData[0].XData[_rawData[0].XData.Count - 1];

                var index = _rawData.IndexOf(request);
                var length = request.YData.Count;
                for (int i = 0; i < length; i++)
                {
                    var y = m_isScaleNeeded ? request.YData[i] * 1000 : request.YData[i];
                    // Shifting by the floored minimum puts the minimum at 0, the bottom of the
                    // band.
                    y -= _minYDataValue;

                    // The shifted value runs from 0 to yRange, so it is clipped to that range.
                    if (DataClipping)
                    {
                        if (y > yRange)
                            y = yRange;
                        if (y < 0)
                            y = 0;
                    }

                    // Y grows downward, so the minimum lands at SPACE + windowsHeight and the
                    // maximum at SPACE; e.g. SPACE 15, band 300, yRange 10, y 5 gives 165. For X
                    // with 4 points and spacing 50, normal order gives 65..215 and reversed order
                    // gives 215..65.
                    Point point = new Point
                    {
                        Y = yRange == 0 ? windowsHeight / 2 : SPACE + (windowsHeight - y / yRange * windowsHeight),
                        //XAxis start with SPACE; if scale is reverted, then the subtraction is done to index "length - i"
                        X = revertXOrient ? SPACE + xSpacing * (length - i) : SPACE + xSpacing * (i + 1),
                    };
                    _graphData[index].Points[i] = point;
                }
            }
        }


        /// <summary>
        /// Adds one polyline through the points in order; this path draws no grid, labels or axes.
        /// </summary>
        private void DrawPolylineChartData(SolidColorBrush color, Point[] points)
        {
            Polyline polyline = new Polyline();
            for (int i = 0; i < points.Length; i++)
            {
                polyline.Points.Add(points[i]);
            }
            polyline.Stroke = color;
            borderChart.Children.Add(polyline);
        }

        /// <summary>
        /// Draws axes, a dashed value grid with labels and the Bezier curve for one series. It runs
        /// once per curve, so the grid is drawn again for each curve. Both control-point arrays
        /// need at least points.Length - 1 entries.
        /// </summary>
        private void DrawBezierChartData(SolidColorBrush color, Point[] points,
            Point[] firstControlPoints, Point[] secondControlPoints)
        {
            //get height of grid
            var windowsHeight = newWindowHeight - 2 * SPACE;
            var windowsWidth = (borderChart.ActualWidth - SPACE);

            // Nothing is drawn for this curve while the canvas has no height.
            if (borderChart.ActualHeight <= 0)
                return;

            bool revertXOrient = _rawData[0].XData[1] < 0 &&
                                 _rawData[0].XData[_rawData[0].XData.Count - 1] < 0 &&
                                 _rawData[0].XData[1] > _rawData[0].XData[_rawData[0].XData.Count - 1];




            // The axes are added first; later children of the canvas render above them.
            DrawAxis(points);
            #region Bezier Points
            List<PathSegment> segments = new List<PathSegment>();
            for (int i = 0; i < points.Length; i++)
            {
                if (i < points.Length - 1)
                {
                    // Segment i ends at points[i + 1]; the start at points[0] is given later to
                    // the PathFigure.
                    segments.Add(new BezierSegment(firstControlPoints[i],
                              secondControlPoints[i], points[i + 1], true));
                }
            }
            #endregion

            #region Draw horizontal axis
            // Draws _steps + 1 dashed lines from the top of the band down, one graph step apart;
            // with a zero step they all collapse onto the middle.
            for (int i = 0; i <= _steps; i++)
            {
                Line linesX = new Line();
                linesX.Stroke = Brushes.LightSteelBlue;
                linesX.X1 = SPACE;
                linesX.X2 = windowsWidth;
                linesX.Y1 = _valueStep == 0 ? windowsHeight / 2 : SPACE + _graphStep * i;
                linesX.Y2 = _valueStep == 0 ? windowsHeight / 2 : SPACE + _graphStep * i;
                linesX.StrokeThickness = 1;
                linesX.StrokeDashArray = new DoubleCollection() { 4D };
                borderChart.Children.Add(linesX);

                TextBlock label = new TextBlock();
                label.Text = (_minYDataValue + i * _valueStep).ToString("0.0#");
                label.Foreground = new SolidColorBrush(Colors.Black);
                label.FontFamily = new FontFamily("Arial");
                label.FontSize = 12;
                using System.Drawing.Font font = new System.Drawing.Font("Arial", 12); //size 12 font
                var textSize = TextRenderer.MeasureText(label.Text, font);
                // points[0] is the leftmost point normally and the rightmost when reversed, so
                // labels sit just left of it, or 5 px to its right.
                Canvas.SetLeft(label, revertXOrient ? points[0].X + 5 : points[0].X - textSize.Width);
                // Labels count upward from the bottom while the lines count downward, so value i
                // sits on line _steps - i; e.g. band 300, SPACE 15, step 30 puts the minimum at
                // 315 and the maximum at 15, matching the point mapping.
                Canvas.SetTop(label, _valueStep == 0
                    ? windowsHeight / 2 + 2
                    : windowsHeight + SPACE - _graphStep * i);
                borderChart.Children.Add(label);
            }
            #endregion

            #region Draw vertical axis
            // Ten X intervals based on the first series' end values, so steps is normally 10.
            double range = Math.Abs(_rawData[0].XData[0] - _rawData[0].XData[_rawData[0].XData.Count - 1]);
            double xStep = range / 10;

            int steps = (int)(range / xStep); //10 units of value on X direction

            double xMaxValue = _rawData[0].XData.Max();
            double xMinValue = _rawData[0].XData.Min();
            // Labels start at the floored minimum X and advance by a tenth of the first-to-last
            // span; e.g. X values 0.5..10.5 give labels 0, 1, ..., 10.
            xMinValue = Math.Floor(xMinValue); //nearest lower integer
            xMaxValue = Math.Ceiling(xMaxValue); //nearest higher integer

            // Pixel span between the first and last points; flooring the step means the last line
            // can fall short of the far point by less than steps pixels.
            double length = Math.Abs(points[points.Count() - 1].X - points[0].X);
            // The horizontal step has its own variable, so the vertical grid step stays for the
            // next curve.
            double xGraphStep = Math.Floor(length / steps);

            //Start position of X axis depends on XAxis orientation; the lines start where the
            //labels do, at the first data point.
            double startX = revertXOrient
                                ? points[points.Count() - 1].X
                                : points[0].X;

            for (int i = 0; i <= steps; i++)
            {
                Line linesX = new Line();
                linesX.Stroke = Brushes.LightSteelBlue;
                linesX.X1 = startX + xGraphStep * i;
                linesX.X2 = startX + xGraphStep * i;
                linesX.Y1 = SPACE;
                linesX.Y2 = windowsHeight;
                linesX.StrokeThickness = 1;
                linesX.StrokeDashArray = new DoubleCollection() { 4D };
                borderChart.Children.Add(linesX);

                TextBlock label = new TextBlock();
                var tempData = CreateLabels(revertXOrient);
                label.Text = (xMinValue + xStep * i).ToString("0.##");
                label.Foreground = new SolidColorBrush(Colors.Black);
                label.FontFamily = new FontFamily("Arial");
                label.FontSize = 12;
                using System.Drawing.Font font = new System.Drawing.Font("Arial", 12); //size 12 font
                var textSize = TextRenderer.MeasureText(label.Text, font);
                // Centers each label on its vertical line at startX + xGraphStep * i.
                var xValue = (i < steps
                                  ? startX + xGraphStep * i - textSize.Width / 2
                                  : startX + xGraphStep * (i - 1) + xGraphStep - textSize.Width / 2
                              );
                Canvas.SetLeft(label, xValue);

                // X labels sit just above the top margin, pinned at 0 when the text is taller than
                // SPACE; e.g. SPACE 15 and height 18 gives 0.
                var yValue = SPACE - textSize.Height < 0
                                 ? 0
                                 : SPACE - textSize.Height;

                Canvas.SetTop(label, yValue);
                borderChart.Children.Add(label);
            }
            #endregion

            // An open figure from points[0] through all segments, styled from the control's
            // pathStyleKey resource.
            PathFigure pf = new PathFigure(points[0], segments, false);
            PathGeometry pg = new PathGeometry(new PathFigure[] { pf });
            Path path = new Path()
            {
                Stroke = color, Data = pg
            };
            path.Style = Resources["pathStyleKey"] as System.Windows.Style;

            borderChart.Children.Add(path);
        }

        /// <summary>
        /// When reversed, returns a reversed copy; otherwise it returns the first series' own XData
        /// collection.
        /// </summary>
        private ObservableCollection<double> CreateLabels(bool reverse)
        {
            if (reverse)
            {
                var tempData = new ObservableCollection<double>(_rawData[0].XData.Reverse());
                return tempData;
            }
            return _rawData[0].XData;
        }

        #region CurveGraph Members
        /// <summary>
        /// Redraws once loaded, when borderChart's actual size is available.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrawGraph();
        }

        /// <summary>
        /// Order matters: margin, then conversion, then drawing, since each drawing step reads
        /// fields set earlier. Empty data or empty first-series X or Y lists leave the canvas as it
        /// was.
        /// </summary>
        private void DrawGraph()
        {
            if (_rawData == null || _rawData.Count == 0)
                return;

            // SPACE is the first series' X count clamped to 15..50; e.g. 8 points give 15, 30 give
            // 30 and 120 give 50.
            SPACE = _rawData[0].XData.Count > 50 ? 50 : _rawData[0].XData.Count;
            SPACE = SPACE < 15 ? 15 : SPACE; //space between Top and Bottom

            // This clipping bound equals SPACE + (newWindowHeight - 2*SPACE), the bottom edge of
            // the band ConvertToGraphData maps into.
            var windowsHeight = newWindowHeight - SPACE;
            var windowsWidth = borderChart.ActualWidth - SPACE;
            if (_rawData.Count == 0 || _rawData[0].YData.Count == 0)
                return;
            if (_rawData[0].XData.Count == 0)
                return;

            // Every drawing method only adds children, so the canvas must be emptied before each
            // rebuild.
            borderChart.Children.Clear();
            ConvertToGraphData();

            int index = 0;
            if (_graphData == null)
                return;

            foreach (ChartCurve data in _graphData)
            {
                // Curves with fewer than two points are skipped, but index still advances so
                // DrawPoints keeps matching _rawData.
                if (data.Points.Length > 1)
                {
                    Point[] points = new Point[data.Points.Length];
                    // Clipping works on this copy, leaving _graphData unchanged.
                    data.Points.CopyTo(points, 0);
                    // PolylineType and BezierKnotsType both take the Bezier path; the other types
                    // take the polyline path.
                    if (data.ChartLineType == ChartLineType.PolylineType ||
                        data.ChartLineType == ChartLineType.BezierKnotsType)
                    {
                        Point[] firstControlPoints;
                        Point[] secondControlPoints;
                        // Control points come from the unclipped points; both are then clipped
                        // separately.
                        BezierSpline.GetCurveControlPoints(points, out firstControlPoints, out secondControlPoints);
                        if (DataClipping)
                        {
                            for (int i = 0; i < points.Length; i++)
                            {
                                //Clipping for points
                                if (points[i].Y < 0)
                                    points[i].Y = 0;
                                if (points[i].Y > windowsHeight)
                                    points[i].Y = windowsHeight;
                            }

                            //Clipping for BezierControl points
                            for (int i = 0; i < firstControlPoints.Length; i++)
                            {
                                if (firstControlPoints[i].Y < 0)
                                    firstControlPoints[i].Y = 0;
                                if (firstControlPoints[i].Y > windowsHeight)
                                    firstControlPoints[i].Y = windowsHeight;
                                if (secondControlPoints[i].Y < 0)
                                    secondControlPoints[i].Y = 0;
                                if (secondControlPoints[i].Y > windowsHeight)
                                    secondControlPoints[i].Y = windowsHeight;

                            }
                        }

                        DrawBezierChartData(data.Color, points, firstControlPoints, secondControlPoints);
                        if (data.ChartLineType == ChartLineType.BezierKnotsType)
                            DrawPoints(data.Color, points, index);
                    }

                    else
                    {
                        if (DataClipping)
                        {
                            for (int i = 0; i < points.Length; i++)
                            {
                                if (points[i].Y < 0)
                                    points[i].Y = 0;
                                if (points[i].Y > windowsHeight)
                                    points[i].Y = windowsHeight;
                            }
                        }

                        DrawPolylineChartData(data.Color, points);
                        if (data.ChartLineType == ChartLineType.PolylineKnotsType)
                            DrawPoints(data.Color, points, index);
                    }
                }

                index++;
            }

            // The legend is added last, so it renders above the curves.
            if (ShowLegendTable)
            {
                DrawLegends();
            }
        }



        /// <summary>
        /// Draws a thick horizontal axis at the value zero and a vertical axis through the first
        /// point.
        /// </summary>
        private void DrawAxis(Point[] points)
        {
            //get height of grid
            var windowsHeight = newWindowHeight - 2 * SPACE; //Height reserved for drawing
            var windowsWidth = borderChart.ActualWidth - SPACE;

            Line horAxis = new Line();
            horAxis.Stroke = System.Windows.Media.Brushes.SteelBlue;

            horAxis.X1 = SPACE;
            horAxis.X2 = windowsWidth;
            // Places the line where value 0 maps; e.g. minimum -20, range 40, band 300, SPACE 15
            // gives 15 + 300 - 150 = 165, the same height a zero data value gets.
            horAxis.Y1 = _valueStep == 0 ? windowsHeight / 2 : SPACE + (windowsHeight + _minYDataValue / yRange * windowsHeight);
            horAxis.Y2 = _valueStep == 0 ? windowsHeight / 2 : SPACE + (windowsHeight + _minYDataValue / yRange * windowsHeight);
            horAxis.StrokeThickness = 2;
            borderChart.Children.Add(horAxis);

            //Find position of null value
            double iZero = 0;
            //Determine index of nearest step
            while (_minYDataValue + iZero * _valueStep < 0 && _valueStep > 0)
                iZero += 0.0001;

            Line verAxis = new Line();
            verAxis.Y1 = SPACE;
            verAxis.Y2 = windowsHeight + SPACE;
            verAxis.Stroke = System.Windows.Media.Brushes.DarkBlue;
            verAxis.StrokeThickness = 2;
            {
                // points[0] is the left end normally and the right end when X is reversed, so the
                // axis follows that point.
                verAxis.X1 = verAxis.X2 = points[0].X;
            }
            borderChart.Children.Add(verAxis);
        }





        /// <summary>
        /// Marks every point with a 5 px square centered on it and adds value labels to only a
        /// subset; index selects the matching _rawData series.
        /// </summary>
        private void DrawPoints(SolidColorBrush color, Point[] dataPoints, int index)
        {
            double xPointGap = 1;
            //if count is greater than 30 distribute it to skip values
            if (dataPoints.Length > 30)
            {
                // Integer division before widening to double; e.g. 95 points give a gap of 3 and
                // 59 points give 1, so every label is kept below 60 points.
                xPointGap = dataPoints.Length / 30;
            }
            for (int i = 0; i < dataPoints.Length; i++)
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = color;
                rect.Fill = color;
                rect.Height = 5;
                rect.Width = 5;
                Canvas.SetLeft(rect, dataPoints[i].X - 2.5);
                Canvas.SetTop(rect, dataPoints[i].Y - 2.5);

                Label label = new Label();
                // Shows the raw value, multiplied by 1000 when m_isScaleNeeded is set from the
                // last series processed.
                double textValue = m_isScaleNeeded ? _rawData[index].YData[i] * 1000 : _rawData[index].YData[i];
                label.Content = textValue.ToString("f2");
                label.Foreground = Brushes.Blue;
                label.FontWeight = FontWeights.SemiBold;
                Canvas.SetLeft(label, dataPoints[i].X - 2.5);
                Canvas.SetTop(label, dataPoints[i].Y - 2.5);
                borderChart.Children.Add(rect);
                // Only indices divisible by the gap get a label, e.g. 0, 3, 6 for a gap of 3.
                if (i % xPointGap == 0)
                    borderChart.Children.Add(label);
            }
        }

        /// <summary>
        /// Builds one swatch-and-text row per curve in _graphData, using each curve's brush and
        /// Legend text, placed 16 px apart.
        /// </summary>
        private void DrawLegends()
        {
            int row = 0;
            foreach (var curve in _graphData)
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                Border sqFill = new Border();
                sqFill.Width = 12;
                sqFill.Height = 8;
                sqFill.BorderBrush = Brushes.Black;
                sqFill.Background = curve.Color;

                sqFill.Margin = new Thickness(3, 0, 4, 0);
                sp.Children.Add(sqFill);
                TextBlock label = new TextBlock();
                label.Text = curve.Legend;
                sp.Children.Add(label);
                // One legend row per curve, at the top left of the chart.
                Canvas.SetLeft(sp, SPACE);
                Canvas.SetTop(sp, SPACE + 16 * row++);
                borderChart.Children.Add(sp);
            }
        }
        #endregion
    }
}
