/*
 * Holds a fetched group array and passes its expiration delay to the base cache value.
 */
namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
	using System;

	using ZalviRo.MS.PowerBI.Api.Rest;

	internal class GroupsCacheValue : CacheValueBase
	{
		public IPBIGroup[] Groups { get; set; }

		public GroupsCacheValue(Int32 expirationDelayInMinutes)
			: base(expirationDelayInMinutes)
		{
		}
	}
}
