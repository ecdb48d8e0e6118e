using System;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure
{
    /// <summary>
    /// Accepts permissions which start with our standard flatpermission prefix.
    /// </summary>
    internal class GetAllFlatPermissionsFilter : IGetFlatPermissionsFilter
    {
        public bool IncludeThisPermission(string name)
        {
            // A culture-sensitive, case-sensitive prefix test. A null name throws.
            return name.StartsWith(FlatPermissionNames.PermissionStartString);
        }

    }

}
