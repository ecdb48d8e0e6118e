/*
 * COM-visible callback that decides by name whether a flat permission is kept;
 * IPermissionsProvider takes it optionally.
 */
namespace ZalviRo.Secure.ProdData.Permissions {
    using System;
    using System.Runtime.InteropServices;

    [GuidAttribute("4397AA42-7ADB-42A4-91FA-BDB357037964")]
    [ComVisible(true)]
    public interface IGetFlatPermissionsFilter {
        bool IncludeThisPermission(String name);
    }
}
