// Lets the tests drive the internal wizard engine (ZalviRoServicesManager, IActionContext).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Backend.Tests")]
