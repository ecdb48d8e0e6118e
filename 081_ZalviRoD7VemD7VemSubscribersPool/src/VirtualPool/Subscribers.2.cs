/*
 * Keeps a per-instance map from generated subscriber ids to d7vemSPExportManager objects, so
 * callers work with subscribers by id alone. Subscribe and SubscribeEx create a manager and return
 * its new id, Enter returns the stored manager as IVEMExportManager, and Delete or DeleteAll
 * dispose managers before removing them from the map. Every map access in this class is taken
 * under lock on the instance, while id numbers come from a static IdManager shared by all
 * instances. OnOutputsChanged forwards straight to the VEM office object.
 */
using ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool;
using D7VEMLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool
{
    internal class Subscribers : ISubscribers20130513
    {
        /// <summary>
        /// Owned by this instance, and read or written only under lock(this).
        /// </summary>
        private Dictionary<string, d7vemSPExportManager> mapSubscribersTod7vemSPExportManager = new Dictionary<string, d7vemSPExportManager>();

        public d7vemSPExportManager Getd7vemSPExportManagerFromExportId(string id)
        {
            return getd7vemSPExportManager(id);
        }

        private static Data.IdManager idManager = new Data.IdManager();
        private static Object nextIDSyncObj = new Object();
        /// <summary>
        /// Read once per process and combined with the counter, so ids made in processes with
        /// different ids carry different prefixes.
        /// </summary>
        static string processId = Process.GetCurrentProcess().Id.ToString();
        private static int getNextId()
        {
            // This static lock serialises IdManager across all Subscribers instances, not only
            // this one.
            lock (nextIDSyncObj)
            {
                return idManager.NextId();
            }
        }
        private static string generateSubscriberId()
        {
            int nextId = getNextId();

            // For example, process 4321 with counter 7 gives "subscriber_4321_7".
            string id = "subscriber_" + Subscribers.processId + "_" + nextId;
            return id;
        }

        private string created7vemSPExportManager(string connectionId)
        {
            string id = generateSubscriberId();
            // The manager is built outside the lock; only the map insertion needs it, and
            // Dictionary.Add throws if the id is already present.
            d7vemSPExportManager d7vemExportManager = new d7vemSPExportManager(id, connectionId);
            lock (this)
            {
                mapSubscribersTod7vemSPExportManager.Add(id, d7vemExportManager);
            }

            return id;
        }


        private string created7vemSPExportManager()
        {
            return created7vemSPExportManager(null);
        }

        private d7vemSPExportManager getd7vemSPExportManager(string id, bool throwIfNotFound)
        {
            lock (this)
            {
                d7vemSPExportManager d7vemSPExportManager = null;
                // A missing id goes to ThrowSubscriberIdNotFound or falls through, which leaves
                // the result null for the non-throwing lookup used by IsValidSubsriberId.
                if (!mapSubscribersTod7vemSPExportManager.TryGetValue(id, out d7vemSPExportManager))
                {
                    if (throwIfNotFound)
                    {
                        d7vemSPException.ThrowSubscriberIdNotFound(id);
                    }
                }

                return d7vemSPExportManager;
            }
        }

        private d7vemSPExportManager getd7vemSPExportManager(string id)
        {
            return getd7vemSPExportManager(id, true);
        }

        private void deleted7vemSPExportManager(string id)
        {
            var d7vemSPExportManager = getd7vemSPExportManager(id);
            // The manager is disposed first, and its id stays in the map until the locked removal
            // that follows.
            d7vemSPExportManager.Dispose();

            lock (this)
            {
                mapSubscribersTod7vemSPExportManager.Remove(id);
            }
        }

        private string[] getSubcribersId()
        {
            lock (this)
            {
                var keys = mapSubscribersTod7vemSPExportManager.Keys;
                // Copies the keys, so callers get a snapshot that later map changes cannot alter.
                var result = keys.ToArray();
                return result;
            }
        }

        private void deleteAlld7vemSPExportManager()
        {
            // Holding the lock across the loop stops other threads from adding or removing entries
            // during the sweep; the nested locks in the called methods re-enter the same monitor.
            lock (this)
            {
                var subscribersId = getSubcribersId();
                foreach (var subscriberId in subscribersId)
                {
                    deleted7vemSPExportManager(subscriberId);
                }
            }
        }

        private void onOutputsChanged()
        {
            var vemOffice = Helpers.GetVemOffice();
            vemOffice.OnOutputsChanged();
        }

        public string Subscribe()
        {
            var id = created7vemSPExportManager();
            return id;
        }

        public IVEMExportManager Enter(string id)
        {
            var d7vemSPExportManager = getd7vemSPExportManager(id);
            return d7vemSPExportManager;
        }

        public void Delete(string id)
        {
            deleted7vemSPExportManager(id);
        }

        public string SubscribeEx(string connectionID)
        {
            var id = created7vemSPExportManager(connectionID);
            return id;
        }

        public object BrowseSubscribers()
        {
            // Returns the id snapshot array boxed as object.
            var result = getSubcribersId();
            return result;
        }

        public bool IsValidSubsriberId(string id)
        {
            return null != getd7vemSPExportManager(id, false);
        }

        public void DeleteAll()
        {
            deleteAlld7vemSPExportManager();
        }

        public void OnOutputsChanged()
        {
            onOutputsChanged();
        }
    }
}
