// Build support: the tests reach the add-in's own registration and start methods (ThisAddIn).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Evtalix.Tests")]
