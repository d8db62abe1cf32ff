using System.Windows;
using DalnoVel.ViewModels;

namespace DalnoVel
{
    /// <summary>
    /// Converts the editor's map to another controller format under a new name.
    /// </summary>
    public partial class ConvertDialog : Window
    {
        public ConvertDialog(XmViewModelEditor editor)
        {
            InitializeComponent();
            DataContext = new XmViewModelConvertDialog(editor);
        }
    }
}
