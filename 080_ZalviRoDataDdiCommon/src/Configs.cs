using System.Collections.Generic;

namespace ZalviRo.Data.Ddi.Common
{
    #region 'Configs'

    /// <summary>
    /// 'Configs'
    /// </summary>
    public class Configs : Dictionary<string, IOneSourceConfiguration>
    {
        public Configs() : base()
        {
        }
    }
    #endregion
}
