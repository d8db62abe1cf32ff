/*
 * Holds one curve's drawing data: a brush, an array of points, a line type and legend text. The
 * constructor stores the four values as passed, and every property reads or writes its field
 * directly with no checks, so null values pass through. The points array is kept by reference, so
 * later edits the caller makes to its elements show through Points.
 */
using System.Windows.Media;
using System.Windows;

using DalnoVel.CustomConstraints;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// 定义需要绘制的曲线的数据结构量
    /// </summary>
    public class ChartCurve
    {
        /// <summary>
        /// 图线颜色
        /// </summary>
        SolidColorBrush color;

        /// <summary>
        /// 点集
        /// </summary>
        Point[] points;

        /// <summary>
        /// 曲线的类型：折线或曲线
        /// </summary>
        ChartLineType chartLineType;

        /// <summary>
        /// Text for this curve in a legend, set by the constructor and changeable through Legend.
        /// </summary>
        string legend;

        /// <summary>
        /// Construtors
        /// </summary>
        public ChartCurve(SolidColorBrush color, Point[] points, ChartLineType type,string legendString)
        {
            this.color = color;
            this.points = points;
            this.chartLineType = type;
            legend = legendString;
        }

        /// <summary>
        /// Properties
        /// </summary>
        public SolidColorBrush Color
        {
            get
            {
                return color;
            }

            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Properties
        /// </summary>
        public Point[] Points
        {
            get
            {
                return points;
            }

            set
            {
                // Replaces the whole array; nothing is notified of the change.
                points = value;
            }
        }

         /// <summary>
        /// Properties
        /// </summary>
        public ChartLineType ChartLineType
        {
            get
            {
                return chartLineType;
            }

            set
            {
                chartLineType = value;
            }
        }

        public string Legend
        {
            get
            {
                return legend;
            }

            set
            {
                legend = value;
            }
        }
    }
}
