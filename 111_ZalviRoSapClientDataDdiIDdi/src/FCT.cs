namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
    /// <summary>
    /// Source-function lists the driver gives when its functions file (FctSAP.FN in the install
    /// folder) can't be read.
    /// </summary>
    internal static class FCT
    {
        /// <summary>
        /// The engine's own default list is not at hand here: the empty list declares no function.
        /// </summary>
        public const string D7SQL = "";
    }
}
