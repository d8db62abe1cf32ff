/*
 * Builds a fixed-size message window in code, with the caption as its title, the message as text
 * wrapped at 400 wide, and a single OK button that closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalnoVel.Utils
{
    /// <summary>
    /// A modal message box that is a window of the program, with an OK button.
    /// </summary>
    public class CustomMessageBoxWindow : Window
    {
        public CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current.MainWindow;
            // Being both default and cancel, the button closes the window on Enter and on Escape
            // as well as on a click.
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, args) => Close();
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
