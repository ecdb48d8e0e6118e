using System;
using ZalviRo.Secure.ProdData.Properties;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure
{
    /// <summary>
    /// Wraps up an "IGetPermissionsFilter" in an IGetPropertiesFilter. Used for triming
    /// the properties being acquired.
    /// </summary>
    internal class GetPropertiesFilterWithGetPermissionsFilter : IGetPropertiesFilter
    {
        /// <summary>
        /// Filter which describes which permissions to return.
        /// </summary>
        private IGetFlatPermissionsFilter _filter;

        public GetPropertiesFilterWithGetPermissionsFilter(IGetFlatPermissionsFilter filter)
        {
            // The wrapped filter is only consulted for names that pass the prefix test.
            _filter = filter;
        }

        public bool IncludeThisProperty(string name)
        {
            // Names without the permission prefix are rejected before the wrapped filter is asked,
            // so that filter only ever sees permission names.
            return name.StartsWith(FlatPermissionNames.PermissionStartString)
                && _filter.IncludeThisPermission(name);
        }

    }
}
