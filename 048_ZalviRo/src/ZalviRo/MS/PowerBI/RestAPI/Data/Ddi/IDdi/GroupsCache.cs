/*
 * Caches the whole Power BI group list under one empty-string key. On a miss it fetches the list
 * with GetGroups and stores it with the cache's expiration delay; group names are resolved to ids
 * through that list.
 */
namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
	using System;

	using ZalviRo.MS.PowerBI.Api.Rest;
	using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

	internal class GroupsCache : CacheBase<String, GroupsCacheValue>
	{
		public GroupsCache(int expirationDelayInMinutes)
			: base(expirationDelayInMinutes)
		{
		}

		public GroupsCacheValue Lookup(IPowerBIRestClient client)
		{
			// The single String.Empty entry holds all groups, so the client passed in is used only
			// to fill a miss.
			GroupsCacheValue groupsCacheValue = base.Lookup(String.Empty);
			if (groupsCacheValue == null)
			{
				groupsCacheValue = new GroupsCacheValue(_expirationDelayInMinutes)
				{
					Groups = client.GetGroups()
				};
				this[String.Empty] = groupsCacheValue;
			}
			return groupsCacheValue;
		}

		public IPBIGroup GetGroup(IPowerBIRestClient client, String groupName)
		{
			var gcv = Lookup(client);
			if (gcv == null)
				return null;
			return gcv.Groups.GetGroup(groupName);
		}

		public String GetGroupId(IPowerBIRestClient client, String groupName)
		{
			var group = GetGroup(client, groupName);

			// Null when no group matches the name.
			return group == null ? null : group.id;
		}
	}
}
