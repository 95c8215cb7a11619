// Stand-in for Caliburn.Micro 2.x: lets the platform assembly reach the core's plumbing (view attachment, IoC.BuildUp).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Caliburn.Micro.Platform")]
