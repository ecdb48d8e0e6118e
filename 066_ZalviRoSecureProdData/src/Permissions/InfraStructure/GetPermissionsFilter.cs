namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure
{
    /// <summary>
    /// Filter for raw access to all the model parameters
    /// </summary>
    internal class GetAllFlatPermissionsFilter :  IGetFlatPermissionsFilter
    {
        /// <summary>
        /// Choose objects which are Flat Permissions for this is all about
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Wether to include or not the parameter</returns>
        public bool IncludeThisPermission(string name)
        {
            // Only names that begin with the permission prefix are included, with a
            // case-sensitive, culture-aware StartsWith; a null name throws.
            return name.StartsWith(FlatPermissionNames.PermissionStartString);
        }
    }

    /// <summary>
    /// To get the Flat Permissions with the filter defined for this
    /// </summary>
    internal class GetPropertiesFilterWithGetPermissionsFilter : global::ZalviRo.Secure.ProdData.Properties.IGetPropertiesFilter
    {
        private IGetFlatPermissionsFilter _filter;
        /// <summary>
        /// refer to the filter
        /// </summary>
        /// <param name="filter">to be referred</param>
        public GetPropertiesFilterWithGetPermissionsFilter(IGetFlatPermissionsFilter filter)
        {
            _filter = filter;
        }

        /// <summary>
        /// Choose objects which are Flat Permissions for this is all about
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Wether to include or not the parameter</returns>
        public bool IncludeThisProperty(string name)
        {
            // The prefix test runs first, so the wrapped filter is asked only about permission
            // names; a null filter throws once a name passes the prefix test.
            return name.StartsWith(FlatPermissionNames.PermissionStartString) && _filter.IncludeThisPermission(name);
        }
    }
}
