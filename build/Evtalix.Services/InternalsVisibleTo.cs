// Build support: the tests reach the client's internal rules (EpResourceNameConvention, QueryArgs).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Evtalix.Tests")]
