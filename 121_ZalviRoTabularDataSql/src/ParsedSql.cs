/*
 * Holds a parsed SELECT whose parameters were extracted at construction, and runs its export. The
 * constructor has ParametersExtractor rewrite the cell tree and record, per level, the tables,
 * fields and criteria. Execute passes that map, with a new DataExtractor, to an Executor that
 * exports the tables. The Executor returns the level map that ExecutedSql uses to build the final
 * SQL. Cancel and Dispose reach the current extractor under lock(this). Disposing frees the cell
 * tree and the extractor's readers, while temp tables left by a successful Execute belong to the
 * returned ExecutedSql.
 */
using System;
using System.Collections.Generic;
using ZalviRo.TabularData.Provider;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.D7Sql.Arguments;
using ZalviRo.D7Sql.Arguments.Execute;
using ZalviRo.D7Sql.Arguments.Execute.Export;
using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.TabularData.Sql.Infrastructure;
using ZalviRo.SqlCells.Wrapper;
using Executor = ZalviRo.D7Sql.Arguments.Execute.Export.Executor;

namespace ZalviRo.TabularData.Sql
{
	/// <summary>
	/// Represents a parsed SQL
	/// </summary>
	public interface IParsedSql : IDisposable
	{
		/// <summary>
		/// Cancels the current execution
		/// </summary>
		void Cancel();
		/// <summary>
		/// Exports the tables the SQL reads into the staging database; the result gives the SQL to run there
		/// </summary>
		IExecutedSql Execute(IProvider tabularDataProvider, IDbConnectionProvider dbConnectionProvider);
		string ToString();
		string ToStringDebug();
	}

	internal class ParsedSql : IParsedSql
	{
		CellHolder _cellSelect;
		ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias _mapLevel2TablesFieldsAndCriterias;
		/// <summary>
		/// Set by Cancel and checked right after Execute creates its extractor, so a Cancel
		/// arriving before then is still passed on.
		/// </summary>
		bool _cancel;
		DataExtractor _currentDataExtractor;

		/// <summary>
		/// Finalization disposes too, swallowing any exception.
		/// </summary>
		~ParsedSql()
		{
			try
			{
				Dispose();
			}
			catch (Exception)
			{
				//An exception should not propagate in a destructor.
			}
		}

		#region Constructor
		internal ParsedSql(CellHolder cellSelect)
		{
			_cellSelect = cellSelect;
			ExtractParameters();
		}

		#endregion

		public IExecutedSql Execute(IProvider tabularDataProvider, IDbConnectionProvider dbConnectionProvider)
		{
			var executor = new Executor(new ExecutorHelper(dbConnectionProvider));
			IExecuteImpl executeArguments = new IExecuteImpl();
			lock (this)
			{
				_currentDataExtractor = new DataExtractor(tabularDataProvider);
			}

			if (_cancel)
			{
				_currentDataExtractor.Cancel();
			}

			try
			{
				ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias mapLevel2TablesFieldsAndCriterias2 =
					executor.Go(executeArguments, null, _currentDataExtractor, _mapLevel2TablesFieldsAndCriterias);

				return new ExecutedSql(_cellSelect, executor, mapLevel2TablesFieldsAndCriterias2);
			}
			catch (Exception)
			{
				// No ExecutedSql takes ownership on failure, so temp tables made so far are
				// disposed here. A cleanup failure is swallowed, and the bare throw rethrows the
				// Go() exception with its stack trace.
				IList<TempTablesHolderAndCleaner> ttholderAndCleanerList = executor.TempTablesHolderAndCleanerList;
				try
				{
					foreach (TempTablesHolderAndCleaner ttholderAndCleaner in ttholderAndCleanerList)
					{
						ttholderAndCleaner.Dispose();
					}
				}
				catch (Exception)
				{
					//only an exception in Go() has to be propagated not one in Dispose().
				}
				throw;
			}
		}

		/// <summary>
		/// Cancels the current execution
		/// </summary>
		public void Cancel()
		{
			lock (this)
			{
				if (_currentDataExtractor != null)
				{
					_currentDataExtractor.Cancel();
				}
			}
			_cancel = true;
		}

		public override string ToString()
		{
			if (_cellSelect == null)
			{
				return "<null>";
			}
			return _cellSelect.ToString();
		}

		public virtual string ToStringDebug()
		{
			if (_cellSelect == null)
			{
				return "<null>";
			}
			return _cellSelect.ToStringDebug();
		}

		/// <summary>
		/// _cellSelect is replaced by the rewritten tree, and the recorded per-level map is kept
		/// for Execute.
		/// </summary>
		void ExtractParameters()
		{
			ParametersExtractor parametersExtractor = new ParametersExtractor(new IArgumentsHelperImpl());
			CellHolder cellSelectResult = parametersExtractor.Browse(_cellSelect);
			_cellSelect = cellSelectResult;
			_mapLevel2TablesFieldsAndCriterias = parametersExtractor.MapLevel2FieldsAndCriterias;
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				if (_cellSelect != null)
				{
					_cellSelect.Dispose();
					_cellSelect = null;
				}

				// The extractor is read under the lock but disposed outside it.
				DataExtractor currentDataExtractor;
				lock (this)
				{
					currentDataExtractor = _currentDataExtractor;
				}
				if (currentDataExtractor != null)
				{
					currentDataExtractor.Dispose();
				}
			}
		}
		bool _disposed = false;
	}
}
