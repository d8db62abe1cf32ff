using System.Windows;

// The default styles of the program's controls (WizardProgressBar) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// The tests reach the editor's configurations as the editor does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DalnoVel.Tests")]

// Namespaces that files import without using a type from them.
namespace DalnoVel.Properties { }
namespace DalnoVel.Model { }
namespace DalnoVel.Models { }
namespace DalnoVel.Common { }
namespace DalnoVel.Operation { }
namespace DalnoVel.Resources { }
namespace DalnoVel.ViewModel { }
namespace DalnoVel.ViewModels.Components { }
namespace DalnoVel.MathProcessing { }
namespace DalnoVel.CustomConstraints { }
namespace DalnoVel.Dialogs { }
namespace DalnoVel.Views.MainMenu.Commands { }
namespace DalnoVel.Utils.Models { }
namespace DalnoVel.Utils.MyMsgBox { }
namespace DalnoVel.Utils.Anketa { }
