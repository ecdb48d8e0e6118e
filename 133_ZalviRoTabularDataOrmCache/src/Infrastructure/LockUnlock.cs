/*
 * Implements a named lock held in the database. AcquireLock opens the provider's connection and
 * runs NR_Lock on SQL Server, or inserts an NR_Locks row on other databases, retrying once a
 * second until it succeeds or the tries run out. The returned object owns the connection provider:
 * Dispose runs the matching unlock and then disposes the provider. Read and write locks on the
 * same key use different prefixes, which gives two resource ids per key.
 */
using System;
using System.Transactions;
using System.Data.Entity;
using System.Security;
using System.Threading;
using ZalviRo.Data.Ddi.SqlServer;
using System.Data;
using System.Data.SqlClient;

namespace ZalviRo.TabularData.OrmCache.Infrastructure
{
    internal class LockUnlock : IDisposable
    {
        private const string NR_Lock_Resource_Start_Id = "TDC_";
        private const string NR_Lock_Write_Resource_Start_Id = "TDCW_";
        private const int DefaultLockTriesCount = 10;

        private const int TimeToSleepBetweenLockTries = 1000; //1000ms - 1s

        private string _resourceId;
        private IDbConnectionProvider _dbConnectionProvider; 
        bool _disposed = false;

        public LockUnlock(IDbConnectionProvider dbConnectionProvider, string resourceId)
        {
            _dbConnectionProvider = dbConnectionProvider;
            _resourceId = resourceId;
        }

        /// <summary>
        /// The resource id is the prefix plus the key in BitConverter hex form. For example, key {
        /// 0x0A, 0xFF } gives "TDC_0A-FF", and the write variant gives "TDCW_0A-FF".
        /// </summary>
        public static LockUnlock AcquireLock(IDbConnectionProvider I, byte[] key, int lockTriesCount = -1)
        {
            string resourceId = NR_Lock_Resource_Start_Id + BitConverter.ToString(key);
            return AcquireLock(I, resourceId, lockTriesCount);
        }

        public static LockUnlock AcquireWriteLock(IDbConnectionProvider I, byte[] key, int lockTriesCount = -1)
        {
            string resourceId = NR_Lock_Write_Resource_Start_Id + BitConverter.ToString(key);
            return AcquireLock(I, resourceId, lockTriesCount);
        }

        public static LockUnlock AcquireLock(IDbConnectionProvider I, string resourceId, int lockTriesCount = -1)
        {
            // Any negative count means the default of 10 tries. A count of 0 behaves like 1,
            // because the first failure takes the counter to -1 and throws.
            if (lockTriesCount < 0)
                lockTriesCount = DefaultLockTriesCount;

            IDbConnection cnn = I.GetConnection("AcquireLock(" + resourceId + ")");

            // Opens the connection only if it is closed, so an already open provider connection is
            // used as it is.
            if (cnn.State == ConnectionState.Closed)
                cnn.Open();

            int lockTries = lockTriesCount;

            bool bNotLocked = false;
            while (!bNotLocked)
            {
                try
                {
                    using (IDbCommand cmd = cnn.CreateCommand())
                    {
                        // Without the procedure (SQLite), the lock is the resource's row in NR_Locks.
                        cmd.CommandText = cnn is SqlConnection ? "NR_Lock @operation_id" : "INSERT INTO NR_Locks (operation_id) VALUES (@operation_id)";
                        AddOperationIdParameter(cmd, resourceId);
                        cmd.ExecuteNonQuery();

                        bNotLocked = true;
                    }
                }
                catch (Exception)
                {
                    // Any exception counts as a failed try. With the default of 10, the loop makes
                    // up to 10 attempts, sleeping 1 s after each of the first nine failures; the
                    // last failure closes the provider connection and rethrows the database error.
                    if ((--lockTries) <= 0)
                    {
                        I.CloseConnection();
                        throw;
                    }

                    Thread.Sleep(TimeToSleepBetweenLockTries);
                }
            }

            // The lock object takes over the provider, which is disposed when the lock is
            // released.
            return new LockUnlock(I, resourceId);
        }

        private static void AddOperationIdParameter(IDbCommand cmd, string resourceId)
        {
            IDbDataParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = "@operation_id";
            // A null resource id is sent as DBNull.
            parameter.Value = (object)resourceId ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }

        public void Dispose()
        {
            // Runs only once. Unlock errors are swallowed, so a failed unlock does not stop the
            // provider from being disposed.
            if (!_disposed)
            {
                _disposed = true;

                if (_dbConnectionProvider != null)
                {
                    try
                    {
                        IDbConnection cnn = _dbConnectionProvider.GetConnection("NR_Unlock " + _resourceId);

                        using (IDbCommand cmd = cnn.CreateCommand())
                        {
                            cmd.CommandText = cnn is SqlConnection ? "NR_Unlock @operation_id" : "DELETE FROM NR_Locks WHERE operation_id = @operation_id";
                            AddOperationIdParameter(cmd, _resourceId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    _dbConnectionProvider.Dispose();
                    _dbConnectionProvider = null;
                }
            }
        }
    }
}
