using System;

namespace DVBLL
{
    /// <summary>
    /// The data-source (DDI) paths a user browses, kept in his session (DWState.GetDDIPathsManagerForBrowsing);
    /// the browsing pages give it its members.
    /// </summary>
    [Serializable]
    public class DVDDIPathsManager
    {
    }
}
