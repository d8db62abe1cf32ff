/*
 * Bundles an x series and a y series with a line type for a chart request, exposing them all
 * through read-only properties. The colour is always LimeGreen and the legend always "CXX", since
 * the constructor sets them and no setter exists. Both collections are held by reference, so items
 * the caller adds later appear through XData and YData, and their counts are never compared.
 */
using DalnoVel.CustomConstraints;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace DalnoVel.UIControls
{
    public class ChartRequestInfo
    {
        SolidColorBrush color;
        ObservableCollection<double> yData;
        ObservableCollection<double> xData;
        ChartLineType chartLineType;
        string legend;

        public ChartRequestInfo(ObservableCollection<double> x, ObservableCollection<double> y, 
            ChartLineType clt)
        {
            color = Brushes.LimeGreen;
            yData = y;
            xData = x;
            chartLineType = clt;
            legend = "CXX";
        }

        public SolidColorBrush Color
        {
            get
            {
                return color;
            }
        }

        public ObservableCollection<double> YData
        {
            get
            {
                return yData;
            }
        }

        public ObservableCollection<double> XData
        {
            get
            {
                return xData;
            }
        }

        public ChartLineType ChartLineType
        {
            get
            {
                return chartLineType;
            }
        }

        public string Legend
        {
            get
            {
                return legend;
            }
        }
    }
}
