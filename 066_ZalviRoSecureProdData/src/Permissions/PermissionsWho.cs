namespace ZalviRo.Secure.ProdData.Permissions {
    public enum PermissionsWho {

        /// <summary>
        /// Default value, meaning the kind has not been set.
        /// </summary>
        Zero,

        /// <summary>
        /// The kind is indicating that the object speaks about a group.
        /// </summary>
        Group,

        /// <summary>
        /// The kind is indicating that the object speaks about a user.
        /// </summary>
        User,

        /// <summary>
        /// The kind is indicating that the object speaks about any user or group.
        /// </summary>
        All

    }

}
