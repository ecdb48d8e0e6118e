/*
 * Holds a global-area flag fixed at construction and exposes it read-only.
 */
namespace ZalviRo.Sap.Client.Data.Queries.Extract
	{
	public class IDataEnvImpl : IDataEnv
		{
		bool globalArea;
		public bool GlobalArea => globalArea;

		public IDataEnvImpl(bool globalArea)
			{
			this.globalArea = globalArea;
			}
		}
	}
