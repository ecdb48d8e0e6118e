// The library's assembly GUID (one [assembly: Guid] per assembly): 103's tabular provider names its
// caches by it (Provider.GetAssemblyGuid). 031's NodePathAndPropertyNodeContainerXO.cs declares another.
[assembly: System.Runtime.InteropServices.Guid("C0EC156B-A282-4BAB-9BAC-D82ECFAFB3EC")]
