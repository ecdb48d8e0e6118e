/*
 * Creates a RowsProvider for an entity and prepares it at once, so query creation errors surface
 * from GetRowsProvider and not during enumeration.
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Data
{
	internal class RowsProviderProvider : ZalviRo.TabularData.Data.IRowsProviderProvider
	{
		private bool _disposed;

		/// <summary>
		/// Null after the parameterless constructor until set internally; it is passed to each
		/// RowsProvider created.
		/// </summary>
		public Provider Provider { get; internal set; }

		public RowsProviderProvider()
		{
		}

		public RowsProviderProvider(Provider provider)
		{
			this.Provider = provider;
		}

		/// <param name="entity"></param>
		/// <param name="parametersValues"></param>
		public IRowsProvider GetRowsProvider(
			IEntity entity,
			IParametersEntityValues parametersValues)
		{
			try
			{
				var rp = new RowsProvider(this.Provider, entity, parametersValues);
				rp.Prepare();
				return rp;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#region IDisposable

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
