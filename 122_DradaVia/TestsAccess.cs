// Lets the tests drive the internal Server class of DradaVia.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Backend.Tests")]
