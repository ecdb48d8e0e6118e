/*
 * Runs one transaction entity query and turns the reader's output into DataRows. Prepare converts
 * the supplied parameter values to strings, takes a connection from the provider, swaps in the row
 * limit while remembering the old one, and opens a reader. AsEnumerable then copies each reader
 * row into a new row of the shared table. However reading ends, whether normally, by cancel or by
 * error, the reader is disposed, the old limit is restored and the connection is disposed. Dispose
 * repeats that cleanup when enumeration is abandoned.
 */
using ZalviRo.M3.MI.Client;
using ZalviRo.M3.MI.Client.Data;
using ZalviRo.M3.MI.TabularData.Provider.Metadata;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalviRo.Data;

namespace ZalviRo.M3.MI.TabularData.Provider.Data
{
	internal class RowsProvider : ZalviRo.TabularData.Data.RowsProvider, IRowsProvider, IDisposable, ICancelableRowsProvider
	{
		#region Fields
		private Provider _provider;
		private ZalviRo.M3.MI.Client.Data.IConnection _connection;
		private int _maxRec;
		private bool _throwOnError;
		private bool _dontUseCacheThisTime;
		/// <summary>
		/// Holds the connection's row limit from before Prepare changed it; null means there is
		/// nothing to restore.
		/// </summary>
		private int? _previousLstMaxRec;
		private DbDataReader _reader;
		/// <summary>
		/// Set by Cancel and checked only before each reader read.
		/// </summary>
		private bool _cancel;
		private bool _disposed;
		#endregion

		#region Constructor
		public RowsProvider(Provider provider, ZalviRo.TabularData.Metadata.IEntity entity, IParametersEntityValues parametersValues)
			: base(entity, parametersValues)
		{
			_provider = provider;
		}
		#endregion

		~RowsProvider()
		{
			Dispose();
		}

		protected override void ResetParameters()
		{
			_maxRec = 0;
			_cancel = false;
		}

		private object GetParameterValue(string name, object defaultValue)
		{
			object parameterValue = null;
			if (!_parametersValues.Values.TryGetValue(name, out parameterValue))
			{
				parameterValue = defaultValue;
			}
			return parameterValue;
		}

		private int GetInt(string name, int defaultValue = 0)
		{
			object parameterValue = GetParameterValue(name, defaultValue);
			// Prefixing "0" lets an empty value parse as zero: "" becomes "0", and "25" becomes
			// "025", which is 25.
			return int.Parse("0" + parameterValue.ToString());
		}

		private double GetDouble(string name, double defaultValue = 0)
		{
			object parameterValue = GetParameterValue(name, defaultValue);
			return double.Parse("0" + parameterValue.ToString());
		}

		private string GetString(Type parameterType, string name, string defaultValue = null)
		{
			object parameterValue = GetParameterValue(name, defaultValue);
			if (parameterValue != null)
			{
				// Only a DateTime value for a DateTime-typed parameter is formatted as yyyyMMdd
				// digits; every other value goes through ToString.
				if (parameterType == typeof(DateTime) && parameterValue.GetType() == typeof(DateTime))
				{
					return ((DateTime?)parameterValue).Value.ToString("yyyyMMdd");
				}
				return parameterValue.ToString();
			}
			return null;
		}

		public override void Prepare() 
		{
			// Prepare is called by the factory and again at the start of AsEnumerable; this guard
			// skips the call once _prepared is true.
			if (!_prepared)
			{
				base.Prepare();
				_cancel = false;

				TransactionEntity entity = Entity as TransactionEntity;

				if (entity == null)
				{
					throw new Exception("Only entities of type Transaction return data. " + (Entity.Path != null ? "(entity = [" + Entity.Path + "])" : string.Empty));
				}

				ZalviRo.TabularData.Metadata.IEntity parameters = Entity.Parameters;

				Dictionary<string, string> m3Parameters;

				if (this._parametersValues != null)
				{
					m3Parameters = new Dictionary<string, string>();

					// The reserved "<maxrec>" and "<throw>" entries configure this provider and
					// are not sent. A missing <maxrec> gives 0, and any nonzero <throw> turns on
					// rethrowing.
					_maxRec = GetInt("<maxrec>", 0);
					_throwOnError = GetInt("<throw>", 0) != 0;

					foreach (KeyValuePair<string, object> item in this._parametersValues.Values)
					{
						if (item.Key != "<maxrec>" && item.Key != "<throw>")
						{
							// Surrounding quote delimiters are removed so the name matches the
							// entity's parameter fields and the key sent to the reader.
							string name = item.Key.RemoveDelimiterIfNeeded('"');

							IFieldInfo parameter = parameters.Fields.FindField(name, true);

							string value = GetString(parameter.Type, name);
							// Parameters whose value is null are left out instead of being sent
							// empty.
							if (value != null)
							{
								m3Parameters.Add(name, value);
							}
						}
					}
				}
				else
				{
					m3Parameters = null;
				}

				// The first part of the split entity path selects the connection, and the second
				// names what the reader is created for.
				string[] names = Entity.Split().RemoveDelimiter();

				_connection = _provider.ConnectionProvider.GetConnection(names[0], _dontUseCacheThisTime);

				// The old limit is saved before it is overwritten so cleanup can put it back on
				// this connection.
				_previousLstMaxRec = _connection.LstMaxRec;
				_connection.SetLstMaxRec(_maxRec);

				var m3Fields = Entity.Fields.Select(data => ((Metadata.FieldInfo)data).ToM3IField()).ToArray();

				// A single virtual output field marks a call whose answer is a status row rather
				// than data.
				bool isVariable = m3Fields.Length == 1 && Entity.Fields[0] is VirtualOutputFieldInfo;

				try
				{
					_reader = _connection.CreateDataReader(names[1], m3Fields, m3Parameters, entity.Single);

					if (isVariable)
					{
						// The real reader is advanced at most twice and then replaced by a one-row
						// table holding Result = "OK".
						if (_reader.Read())
						{
							_reader.Read();
						}

						DataTable dtvar = new DataTable();
						dtvar.Columns.Add("Result",typeof(string));
						dtvar.Rows.Add(new object[] { "OK" });
						_reader = dtvar.CreateDataReader();
					}
				}
				catch (Exception ex)
				{
					// The connection is released before falling back or rethrowing, so a failed
					// Prepare leaves no open connection.
					TryRestoreLstMaxRecAndDisposeConnection();

					// With <throw> unset, a failing status call yields one Result row carrying the
					// exception message instead of an exception.
					if (isVariable && !_throwOnError)
					{
						DataTable dtvar = new DataTable();
						dtvar.Columns.Add("Result", typeof(string));
						dtvar.Rows.Add(new object[] { ex.Message });
						_reader = dtvar.CreateDataReader();
					}
					else
					{
						throw;
					}
				}
				
			}
		}

		/// <summary>
		/// Clearing the saved value makes repeat calls do nothing, so the limit is restored only
		/// once.
		/// </summary>
		private void RestoreLstMaxRec()
		{
			if (_previousLstMaxRec.HasValue)
			{
				if (_connection != null)
				{
					_connection.SetLstMaxRec(_previousLstMaxRec.Value);
				}
				_previousLstMaxRec = null;
			}
		}

		/// <summary>
		/// A failure while restoring is ignored, and the finally block still disposes and nulls the
		/// connection.
		/// </summary>
		private void TryRestoreLstMaxRecAndDisposeConnection()
		{
			try
			{
				RestoreLstMaxRec();
			}
			catch (Exception)
			{
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Dispose();
					_connection = null;
				}
			}
		}

		/// <summary>
		/// Reader disposal errors are swallowed so that restoring the limit and disposing the
		/// connection still run.
		/// </summary>
		private void DisposeReaderAndRestoreLstMaxRec()
		{
			try
			{
				if (_reader != null)
				{
					_reader.Dispose();
					_reader = null;
				}
			}
			catch (Exception)
			{
			}

			TryRestoreLstMaxRecAndDisposeConnection();
		}

		/// <summary>
		/// As an iterator, this body runs only when enumeration starts, so Prepare happens on the
		/// first MoveNext rather than at the call.
		/// </summary>
		public override IEnumerable<DataRow> AsEnumerable()
		{
			Prepare();

			while (true)
			{
				try
				{
					if (_cancel)
					{
						// Before a cancel throws, the connection's pending transaction check is
						// switched off; the catch below then cleans up and rethrows.
						_connection.PendingTransactionCheckMode = PendingTransactionCheckMode.Off;
						throw new OperationCanceledException();
					}

					if (!_reader.Read())
					{
						break;
					}
				}
				catch (Exception)
				{
					this.DisposeReaderAndRestoreLstMaxRec();
					throw;
				}

				DataRow row = _dt.NewRow();

				// Values are copied by column position, so the table's column order must match the
				// reader's; null values become DBNull.
				for (int i = 0; i < _reader.FieldCount; i++)
				{
					row[i] = _reader[i] ?? DBNull.Value;
				}

				yield return row;
			}

			// This cleanup runs only when the reader is exhausted; resetting _prepared lets a
			// later enumeration prepare a fresh reader.
			this.DisposeReaderAndRestoreLstMaxRec();
			_prepared = false;
		}

		public override void Cancel()
		{
			base.Cancel();

			// Cancellation takes effect at the next row request, not during a read already in
			// progress.
			_cancel = true;
		}

		public override void Dispose()
		{
			base.Dispose();

			// The flag makes repeated Dispose calls, including the one from the finalizer, run the
			// cleanup only once.
			if (!_disposed)
			{
				_disposed = true;

				this.DisposeReaderAndRestoreLstMaxRec();
				if (_connection != null)
				{
					_connection.Dispose();
					_connection = null;
				}
			}
		}
	}
}
