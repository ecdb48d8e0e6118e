using System;
using System.Reflection;
using System.Transactions;
using Xunit.Sdk;

[assembly: Backend.Tests.ClearLeakedAmbientTransaction]

namespace Backend.Tests
{
    /// <summary>
    /// Under Mono every NetTcpBinding carries a TransactionFlowBindingElement whose channel factory and
    /// listener open a TransactionScope over a new CommittableTransaction on the thread that opens them,
    /// Complete it on close and never Dispose it. That thread keeps an ambient transaction: a SQLite
    /// connection opened on it later enlists in a transaction that never commits (its locks stay:
    /// "database is locked"), or, once the factory is closed, fails with "The current TransactionScope is
    /// already complete". So a test thread is handed back without an ambient transaction, before and after
    /// each test. (Elsewhere than Mono the internal property is not there and nothing is done.)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ClearLeakedAmbientTransactionAttribute : BeforeAfterTestAttribute
    {
        private static readonly PropertyInfo Ambient = typeof(Transaction).GetProperty("CurrentInternal", BindingFlags.NonPublic | BindingFlags.Static);

        public override void Before(MethodInfo methodUnderTest) => Clear();

        public override void After(MethodInfo methodUnderTest) => Clear();

        private static void Clear()
        {
            var leaked = Ambient?.GetValue(null) as Transaction;
            if (leaked == null)
                return;
            try { leaked.Rollback(); } catch (InvalidOperationException) { } catch (TransactionException) { }
            Ambient.SetValue(null, null);
        }
    }
}
