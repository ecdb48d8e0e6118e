/*
 * Keeps a lock-guarded stack of idle real subscriber ids and the highest number that has ever been
 * idle at once. InsertFirst and GetAndRemoveFirst both work at the front, so the most recently
 * returned subscriber is the next one reused. DeleteAllAvailableSubscribers deletes each idle id
 * through the office and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D7VEMLib;
using ZalviRo.dordelix.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    public interface ISubscribersList
    {
        String GetAndRemoveFirst();
        void InsertFirst(String id);
        int GetAvailableSubscribersCount();
        int GetKnownSubscribersCount();
        void DeleteAllAvailableSubscribers();
    }

    internal class SubscribersList : ISubscribersList
    {
        LinkedList<string> _subscribersList = new LinkedList<string>();
        /// <summary>
        /// Peak count that never decreases, even after the list is cleared. Example: push three,
        /// pop two, push one: two are available, and the known count stays 3.
        /// </summary>
        int _subscribersKnownMaxCount;

        private string first()
        {
            return _subscribersList.First<string>();
        }

        private void removeFirst()
        {
            _subscribersList.RemoveFirst();
        }

        private LinkedListNode<string> addFirst(string id)
        {
            return _subscribersList.AddFirst(id);
        }

        public string GetAndRemoveFirst()
        {
            lock (this)
            {
                // An empty list yields null, which SubscribersPoolAccess takes as the signal to
                // subscribe a new one.
                if (_subscribersList.Count == 0)
                    return null;
                string id = first();
                removeFirst();
                return id;
            }
        }

        public void InsertFirst(string id)
        {
            lock (this)
            {
                // Ids are not checked for duplicates, so inserting the same id twice makes it
                // available twice.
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
        /// Every exception is swallowed, including the one GetVemOffice throws after the pool is
        /// disposed; in that case the list is left as it was. A failure on a single id is ignored,
        /// and the list is cleared after the loop.
        /// </summary>
        public void DeleteAllAvailableSubscribers()
        {
            try
            {
                lock (this)
                {
                    using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
                    {
                        IVEMOffice office = Helpers.GetVemOffice();
                        autoRelease.Insert(0, office);
                        foreach (string id in _subscribersList)
                        {
                            try
                            {
                                office.Delete(id);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        _subscribersList.Clear();
                    }
                }
            }
            catch (d7vemSPException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
