// Stand-in for the PropertyGrid package, written from the program's callers.
using System.Windows.Markup;

// EditorWindow.xaml writes xmlns:xctk="http://schemas.xceed.com/wpf/xaml/toolkit" and <xctk:PropertyGrid/>.
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid.Editors")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid.Attributes")]
