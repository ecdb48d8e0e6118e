/*
 * Gives each instance a unique numeric id, kept as a weak reference in the shared map.
 */
using System;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
	partial class DdiX
	{
		private long addThisInMap()
		{
			lock (mapId2DdiX)
			{
				var id = ++nextID;
				mapId2DdiX[id] = new System.WeakReference<DdiX>(this);
				return id;
			}
		}
	}
}
