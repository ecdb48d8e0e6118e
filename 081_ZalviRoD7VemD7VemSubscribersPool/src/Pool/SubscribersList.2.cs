/*
 * Keeps a lock-protected stack of idle real subscriber ids in a linked list. Ids are pushed and
 * popped at the front, so the most recently returned id is handed out next. It also records the
 * largest count ever reached. It can delete every idle subscriber from D7VEM and empty the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using ZalviRo.ggotools;
using D7VEMLib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    class SubscribersList : ISubscribersList
    {
        private LinkedList<string> _subscribersList = new LinkedList<string>();
        /// <summary>
        /// A high-water mark that never decreases. Example: insert three ids, take two, insert one;
        /// the available count is 2 and the known count stays 3.
        /// </summary>
        private int _subscribersKnownMaxCount;

        public SubscribersList()
        {
        }

        #region Private
        private string first()
        {
            return _subscribersList.First();
        }

        private void removeFirst()
        {
            _subscribersList.RemoveFirst();
        }

        private LinkedListNode<string> addFirst(string id)
        {
            return _subscribersList.AddFirst(id);
        }
        #endregion Private

        #region Public
        public string GetAndRemoveFirst()
        {            
            lock (this)
            {
                // An empty list returns null instead of throwing.
                if (_subscribersList.Count == 0)
                    return null;
                string ret = first();
                removeFirst();
                return ret;
            }
        }

        public void InsertFirst(string id)
        {
            lock (this)
            {
                addFirst(id);
                int count = _subscribersList.Count;
                if (count > _subscribersKnownMaxCount)
                    _subscribersKnownMaxCount = count;
            }
        }

        public int GetAvailableSubscribersCount()
        {
            lock (this)
            {
                return _subscribersList.Count;
            }
        }

        public int GetKnownSubscribersCount()
        {
            lock (this)
            {
                return _subscribersKnownMaxCount;
            }
        }

        /// <summary>
        /// Deletes each idle id through the office and ignores failures for single ids. The list is
        /// cleared even if some deletions failed. If the office itself cannot be obtained, for
        /// example after the pool is disposed, everything is swallowed and the list is left as it
        /// was. The known maximum is not reset.
        /// </summary>
        public void DeleteAllAvailableSubscribers()
        {
            try
            {
                lock (this)
                {
                    using (ggotools.InteropServices.AutoReleaseComObjects ACO = new ggotools.InteropServices.AutoReleaseComObjects())
                    {
                        IVEMOffice vemOffice = Helpers.GetVemOffice();
                        ACO.Insert(0, vemOffice);

                        // This is the same list object, not a copy, so the Clear below empties the
                        // stored list.
                        LinkedList<string> allIds = _subscribersList;
                        foreach (string id in allIds)
                        {
                            try
                            {
                                vemOffice.Delete(id);
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        allIds.Clear();
                    }
                }
            }
            catch (d7vemSPException) { }
            catch (Exception) { }
        }
        #endregion Public
    }
}
