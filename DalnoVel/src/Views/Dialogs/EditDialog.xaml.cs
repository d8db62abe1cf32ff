using System.Windows;
using DalnoVel.ViewModels;
using static DalnoVel.Commands.Globals;

namespace DalnoVel
{
    /// <summary>
    /// Shows what a column operation does to each row before it is applied.
    /// </summary>
    public partial class EditDialog : Window
    {
        /// <summary>
        /// newValues goes to the view model as it is: the reverse operations reverse it in place.
        /// </summary>
        public EditDialog(string currentParameter, string[] newValues, double[] curData, double[] pos, RightMenuOperation op)
        {
            InitializeComponent();
            DataContext = new XmViewModelEditDialog(currentParameter, newValues, curData, pos, op);
        }
    }
}
