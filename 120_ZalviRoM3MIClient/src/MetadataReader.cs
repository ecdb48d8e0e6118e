/*
 * Reads metadata about MI programs, their transactions and their fields by running list
 * transactions of the MRS001MI program over an IConnection. Each static method is a lazy iterator:
 * it calls Access with the transaction name, then, while More reports a record, copies the fields
 * into a new object, yields it and calls Access(null) to move to the next record. The instance
 * methods get a connection from an IConnectionProvider and run the matching static method. Each
 * keeps its connection until enumeration ends, when the using block disposes it.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client
{
    public class MetadataReader : IMetadataReader, IDisposable
    {
        public const string MRS001MI = "MRS001MI";

        public const string MRS001MI_NoDataErrorMessageId = "CR43303";

        public static IEnumerable<IProgram> LstPrograms( IConnection connection)
        {
            // Because the body is an iterator, this call runs on the first MoveNext, not when the
            // method is called.
            connection.Access("LstPrograms");

            while (connection.More())
            {
                var p = new Program
                {
                    MINM = connection.GetField("MINM"),
                    MIDS = connection.GetField("MIDS"),
                    VERS = connection.GetField("VERS"),
                    CHID = connection.GetField("CHID")
                };
                // Access(null) runs only when the consumer asks for the next item, after this
                // record's fields have already been copied.
                yield return p;
                connection.Access(null);
            }
        }

        public static IEnumerable<ITransaction> LstTransactions( IConnection connection, string MINM)
        {
            var parms = new Dictionary<string, string> { { "MINM", MINM } };
            connection.Access("LstTransactions", parms);

            while (connection.More())
            {
                var p = new Transaction
                {
                    MINM = connection.GetField("MINM"),
                    TRNM = connection.GetField("TRNM"),
                    SIMU = connection.GetField("SIMU"),
                    TRDS = connection.GetField("TRDS"),
                    PRFI = connection.GetField("PRFI"),
                    PRFO = connection.GetField("PRFO"),
                    VERS = connection.GetField("VERS"),
                    CHID = connection.GetField("CHID")
                };

                yield return p;
                connection.Access(null);
            }
        }

        public static IEnumerable<IField> LstFields(IConnection connection, string MINM, string TRNM, bool input)
        {
            var parms = new Dictionary<string, string> { { "MINM", MINM }, { "TRNM", TRNM }, { "TRTP", input ? "I" : "O" } };
            // A no-data error from Access ends the sequence empty instead of throwing; any other
            // M3MIException is rethrown with its stack trace intact.
            try
            {
                connection.Access("LstFields", parms);
            }
            catch (M3MIException ex)
            {
                if (ex.IsM3MRS001MI_NoDataError())
                {
                    yield break;
                }
                throw;
            }
            while (connection.More())
            {
                // LENG goes through Int32.Parse, so a value that is not an integer throws and
                // stops the enumeration.
                var field = new Field
                {
                    FLNM = connection.GetField("FLNM"),
                    TYPE = connection.GetField("TYPE"),
                    LENG = Int32.Parse(connection.GetField("LENG")),
                    FLDS = connection.GetField("FLDS"),
                    MAND = connection.GetField("MAND")
                };
                yield return field;
                connection.Access(null);
            }
        }

        #region instance
        public MetadataReader(IConnectionParameters parameters)
        {
            // This constructor builds its own provider and records that it owns it, so Dispose
            // will dispose it.
            _provider = new ConnectionProvider<Caching.CacheableConnection>(parameters);
            _usingPrivateConnectionProvider = true;
        }

        public MetadataReader(IConnectionProvider provider)
        {
            // The provider is borrowed: Dispose leaves it untouched, and the caller stays
            // responsible for it.
            _provider = provider;
        }

        public IEnumerable<IProgram> LstPrograms( )
		{
			// The connection is held for the whole enumeration and disposed when foreach finishes
			// or when the enumerator is disposed early.
			using (var connection = _provider.GetConnection(MRS001MI))
			{
				foreach( var program in LstPrograms( connection))
                {
                    yield return program;
                }
			}
		}

		public IEnumerable<ITransaction> LstTransactions( string MINM )
		{
			using (var connection = _provider.GetConnection(MRS001MI))
			{
				foreach( var transaction in LstTransactions( connection, MINM))
                {
                    yield return transaction;
                }
			}
		}

		public IEnumerable<IField> LstFields( string MINM, string TRNM, bool input )
		{
			using (var connection=_provider.GetConnection(MRS001MI))
			{
				foreach( var field in LstFields( connection, MINM, TRNM, input))
                {
                    yield return field;
                }
			} 
		}

        public virtual void Dispose()
        {
            // The flag makes every call after the first do nothing. Exceptions from disposing the
            // owned provider are swallowed, so Dispose does not throw for them.
            if (!_disposed)
            {
                _disposed = true;
                if (_usingPrivateConnectionProvider && _provider != null)
                {
                    try
                    {
                        _provider.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _provider = null;
                }
            }
        }

        private IConnectionProvider _provider;
        private bool _usingPrivateConnectionProvider;

        private bool _disposed;

        #endregion
    }
}
