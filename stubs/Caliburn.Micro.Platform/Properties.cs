// Stand-in for Caliburn.Micro 2.x (platform assembly): the XAML namespace of the framework, and the add-ons that plug into its actions.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: InternalsVisibleTo("Caliburn.Micro.FrameworkContentElement")]
[assembly: InternalsVisibleTo("Caliburn.Micro.DevExpress")]
