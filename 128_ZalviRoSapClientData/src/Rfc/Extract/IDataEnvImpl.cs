/*
 * Exposes the executor's MapExecutedRfcs as the data environment, so every Data built with it
 * shares the executor's cache of executed RFCs.
 */
namespace ZalviRo.Sap.Client.Data.Rfc.Extract
{
    using ZalviRo.Sap.Client.Data.Extract;

    public class IDataEnvImpl : IDataEnv
    {
        private Executor queryExecutor;
        public MapExecutedRfcs MapExecutedRfcs => queryExecutor.MapExecutedRfcs;


        public IDataEnvImpl(Executor queryExecutor)
        {
            this.queryExecutor = queryExecutor;
        }
    }
}
