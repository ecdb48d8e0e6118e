/*
 * Implements a virtual set of subscribers. Subscribe and SubscribeEx create a d7vemSPExportManager
 * under a new id and store it in a lock-guarded map; Enter, Delete and BrowseSubscribers look up,
 * dispose or list those managers. Ids combine the process id with a number from a static
 * IdManager, so two instances in one process never hand out the same id. OnOutputsChanged forwards
 * to a newly created office.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ZalviRo.Data;
using D7VEMLib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool
{
    #region interfaces
    interface ISubscribers
    {
        String Subscribe();
        IVEMExportManager Enter(String id);
        void Delete(String id);
        String SubscribeEx(String connectionID);
        Object BrowseSubscribers();
        void DeleteAll();
    };

    interface ISubscribers20130513 : ISubscribers
    {
        void OnOutputsChanged();
    };
    #endregion


    class Subscribers : ISubscribers, ISubscribers20130513
    {
        //
        // static
        //

        #region static
        static private IdManager idManager = new IdManager();
        /// <summary>
        /// Guards the static idManager across all instances.
        /// </summary>
        static private object nextIDSyncObj = new object();
        /// <summary>
        /// Computed once, when the class is first used.
        /// </summary>
        static private string processId = Process.GetCurrentProcess().Id.ToString();
        #endregion


        //
        // members
        //

        #region members
        Dictionary<string, d7vemSPExportManager> mapSubscribersTod7vemSPExportManager = new Dictionary<string, d7vemSPExportManager>();
        #endregion


        //
        // internals
        //

        #region internals
        public d7vemSPExportManager Getd7vemSPExportManagerFromExportId(string id)
        {
            // The argument is looked up as a key of the subscriber map; an unknown key throws.
            return getd7vemSPExportManager(id);
        }
        #endregion


        //
        // privates
        //

        #region privates
        private static int getNextId()
        {
            lock (nextIDSyncObj)
            {
                return idManager.NextId();
            }
        }

        /// <summary>
        /// Example: process 4242 and next number 17 give "subscriber_4242_17".
        /// </summary>
        private static string generateSubscriberId()
        {
            Int64 nextId = getNextId();
            return "subscriber_" + processId + "_" + nextId.ToString();
        }

        /// <summary>
        /// The manager is built outside the lock; Dictionary.Add throws on an existing key, which
        /// the unique id avoids.
        /// </summary>
        private string created7vemSPExportManager(String connectionId)
        {
            string id = generateSubscriberId();
            d7vemSPExportManager exportManager = new d7vemSPExportManager(id, connectionId);
            lock (this)
            {
                mapSubscribersTod7vemSPExportManager.Add(id, exportManager);
            }
            return id;
        }

        private string created7vemSPExportManager()
        {
            return created7vemSPExportManager(null);
        }

        private d7vemSPExportManager getd7vemSPExportManager(string id, bool throwIfNotFound)
        {
            d7vemSPExportManager exportManager = null;
            lock (this)
            {
                // With throwIfNotFound false, an unknown id returns null; IsValidSubsriberId
                // relies on this.
                if (!mapSubscribersTod7vemSPExportManager.TryGetValue(id, out exportManager) && throwIfNotFound)
                    d7vemSPException.ThrowSubscriberIdNotFound(id);
            }
            return exportManager;
        }

        private d7vemSPExportManager getd7vemSPExportManager(string id)
        {
            return getd7vemSPExportManager(id, true);
        }

        /// <summary>
        /// An unknown id throws before anything is disposed. The manager is disposed before its
        /// entry is removed, so if Dispose throws, the entry stays.
        /// </summary>
        private void deleted7vemSPExportManager(string id)
        {
            d7vemSPExportManager exportManager = getd7vemSPExportManager(id);
            exportManager.Dispose();
            lock (this)
            {
                mapSubscribersTod7vemSPExportManager.Remove(id);
            }
        }

        private string[] getSubcribersId()
        {
            lock (this)
            {
                return mapSubscribersTod7vemSPExportManager.Keys.ToArray();
            }
        }

        private void deleteAlld7vemSPExportManager()
        {
            lock (this)
            {
                // Loops over a copy of the keys, so removing entries during the loop is allowed;
                // the first failure stops the remaining deletions.
                foreach (string id in getSubcribersId())
                    deleted7vemSPExportManager(id);
            }
        }

        /// <summary>
        /// Creates a new office through Helpers on every call, so it throws once the pool is
        /// disposed.
        /// </summary>
        private void onOutputsChanged()
        {
            Helpers.GetVemOffice().OnOutputsChanged();
        }
        #endregion


        //
        // interface methods
        //

        #region interface methods
        public string Subscribe()
        {
            return created7vemSPExportManager();
        }

        /// <summary>
        /// Returns the stored manager itself as IVEMExportManager; an unknown id throws.
        /// </summary>
        public IVEMExportManager Enter(string id)
        {
            return getd7vemSPExportManager(id);
        }

        public void Delete(string id)
        {
            deleted7vemSPExportManager(id);
        }

        public string SubscribeEx(String connectionID)
        {
            return created7vemSPExportManager(connectionID);
        }

        /// <summary>
        /// Returns a snapshot array of the ids taken under the lock, typed as object.
        /// </summary>
        public object BrowseSubscribers()
        {
            return getSubcribersId();
        }

        public Boolean IsValidSubsriberId(String id)
        {
            return getd7vemSPExportManager(id, false) != null;
        }

        public void DeleteAll()
        {
            deleteAlld7vemSPExportManager();
        }
        #endregion

        #region ISubscribers20130513 implementations

        public void OnOutputsChanged()
        {
            onOutputsChanged();
        }
        #endregion
    }
}
