/*
 * Declares the subscriber operations that the virtual pool implements; the derived interface adds
 * a notification for changed outputs.
 */
using D7VEMLib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool
{
    internal interface ISubscribers
    {
        string Subscribe();
        IVEMExportManager Enter(string id);
        void Delete(string id);
        string SubscribeEx(string connectionID);
        object BrowseSubscribers();
        void DeleteAll();
    }

    internal interface ISubscribers20130513 : ISubscribers
    {
        void OnOutputsChanged();
    }

}
