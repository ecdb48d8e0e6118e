/*
 * Provider contract that also hands out the connection provider used by rows providers.
 */
using ZalviRo.TabularData.Provider;
using System;
using ZalviRo.M3.MI.Client.Data;

namespace ZalviRo.M3.MI.TabularData.Provider
{
	public interface IM3Provider : IProvider, IDisposable
    {
		IConnectionProvider ConnectionProvider { get; }
	}
}
