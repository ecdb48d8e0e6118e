/*
 * Creates a rows provider bound to the current Provider and prepares it at once, so errors from
 * the entity type, parameters, connection and reader creation surface when the rows provider is
 * requested rather than on the first read. Its Dispose only records that it was disposed.
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;

namespace ZalviRo.M3.MI.TabularData.Provider.Data
{
	internal class RowsProviderProvider : IRowsProviderProvider, IDisposable
	{
		#region Fields
		private bool _disposed;
		#endregion

		#region Properties
		public Provider Provider { get; internal set; }
		#endregion

		#region Constructors
		public RowsProviderProvider()
			: this(null)
		{ }

		public RowsProviderProvider(Provider provider)
		{
			Provider = provider;
		}
		#endregion

		#region Destructor
		~RowsProviderProvider()
		{
			Dispose();
		}
		#endregion

		#region Methods
		public IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues)
		{
			RowsProvider rowsProvider = new RowsProvider(Provider, entity, parametersValues);

			rowsProvider.Prepare();

			return rowsProvider;
		}

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
			}
		}
		#endregion
	}
}
