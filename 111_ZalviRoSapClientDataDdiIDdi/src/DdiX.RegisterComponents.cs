/*
 * Runs ERPconnect component registration once per process under a static lock and flag; if the
 * call throws, the flag stays unset so a later call retries.
 */
using System;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
	partial class DdiX
	{
		static System.Object SynchObj = new object();
		static bool componentsRegistered = false;

		static void registerComponentsIfRequired()
		{
			lock (SynchObj)
			{
				if (!componentsRegistered)
				{
					ERPconnect.Helpers.RegisterComponents();
					componentsRegistered = true;
				}
			}
		}
	}
}
