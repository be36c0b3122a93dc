// Stand-in for the outside UI control library: namespaces the project imports without using any of
// their types. Each needs one (internal) type to exist in the assembly.
namespace Telerik.Windows.Controls.Docking { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Charting { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Data.DataFilter { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Theming { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Animation { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.TransitionEffects.Pages { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.GridView.Export { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Spreadsheet { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Spreadsheet.Export { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Input { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.PropertySystem { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.PropertyBags { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.Expressions.Functions { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Automation { internal static class NamespaceMarker { } }
