/*
 * Answers a method's default array size from the config's per-method table, using
 * config.DefaultArraySize when that method has no entry.
 */
using ZalviRo.Web.Services.Client;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	public class IGetDefaultArraySizeImpl : IGetDefaultArraySize
	{
		private Config config;

		public IGetDefaultArraySizeImpl(Config config)
		{
			this.config = config;
		}

		#region IGetDefaultArraySize Membres

		public int GetDefaultArraySize(IOneMethodInfo omi)
		{
			return config.DefaultArraySizeByMethod.GetDefaultArraySize(omi.Name, config.DefaultArraySize);
		}

		#endregion
	}
}
