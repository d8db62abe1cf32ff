using System;
using System.Globalization;
using System.Windows.Data;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVelWrapper;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// Shows a ControllerType as the entry of the controllers list with its number, and back.
    /// </summary>
    public class ControllerTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ControllerType type ? (XmViewModelPageBase.ControllersList)(int)type : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is XmViewModelPageBase.ControllersList entry ? (ControllerType)(int)entry : Binding.DoNothing;
        }
    }
}
