namespace ZalviRo.SqlCells
{
    /// <summary>
    /// Environement for CellHolderBrowserEnv.
    /// The idea is hte following: we pass this for each call, so we can do the coding without needing to code a static var.
    /// </summary>
    public class CellHolderBrowserEnv
    {
        /// <summary>
        /// Carries no state yet; the same instance is handed to every ManageCell call of one walk
        /// instead of a static field.
        /// </summary>
        public CellHolderBrowserEnv()
        {
        }
    }
}
