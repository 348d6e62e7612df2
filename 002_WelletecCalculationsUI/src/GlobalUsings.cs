// Namespaces the library's files use without a using directive of their own.
global using System.Windows.Input;
global using Avalonia;
global using Welletec.Avalonia;
global using Welletec.Avalonia.Dialogs;
global using Welletec.Avalonia.Extensions;
global using Welletec.Common.Web;
global using Welletec.Common.Web.Integration;
global using Welletec.Common.Web.Integration.App;
