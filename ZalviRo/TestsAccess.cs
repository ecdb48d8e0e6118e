// The tests, the README example and PingCallaTia (004's WCFClient) reach the library's internal token stores (e.g. the Dropbox
// access-token file written after the interactive sign-in), standing in for that sign-in.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Backend.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CloudExample")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZenreBex")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CallaTia")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PingCallaTia")]
// the OData site's module (037) sets the DVBLL authenticators' cache and data source as the portal's does
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BelmeZa")]
