/*
 * Finds the terminal ID (TID) of a user's SAP session from its conversation ID. A
 * GetTIDThreadQueueItem captures the client, the lower-cased user name and the lower-cased
 * conversation ID from the user's connection. DoAction then uses a separate admin connection to
 * list connected users and filter them by client and user name. It passes the candidate TIDs to
 * FindTIDFromConversationID. Waiters block on Event, which is set whether or not a TID was found.
 * GetTIDThread holds a conversation-to-TID map and a queue of such items.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using ERPConnect;
using System.Data;
using ZalviRo.Sap.ERPconnect.Unsafe;

namespace ZalviRo.Sap.Client.Data.system;

public class GetTIDThread
{
    private MapConversationId2TID mapConversationId2TID = new();
    private GetTIDThreadQueue queue;

    public GetTIDThread()
    {
        queue = new();
    }

    public GetTIDThread(GetTIDThreadQueue queue)
    {
        this.queue = queue;
    }

    public void Run()
    {
    }
}

public class GetTIDThreadQueue
{
    private List<GetTIDThreadQueueItem> queue = new();
}

public class GetTIDThreadQueueItem : IDisposable
{
    private IR3connectionProvider r3ConnectionProvider;
    private bool closeAdminConnectionAfterJobIsDone;
    private string client;
    private string conversationId;
    /// <summary>
    /// Manual-reset event: once set it stays signaled, so every waiter is released, including
    /// waiters that start waiting later.
    /// </summary>
    private System.Threading.EventWaitHandle _event = new(false,
        System.Threading.EventResetMode.ManualReset);
    private string userName;

    public GetTIDThreadQueueItem(
        IR3connectionProvider r3connectionProviderUser,
        IR3connectionProvider r3connectionProviderADMIN,
        bool closeAdminConnectionAfterJobIsDone)
    {
        // Only the admin provider is kept. The user connection is read only here in the
        // constructor, to capture its identity.
        r3ConnectionProvider = r3connectionProviderADMIN;
        this.closeAdminConnectionAfterJobIsDone = closeAdminConnectionAfterJobIsDone;
        var r3ConnectionUser = r3connectionProviderUser.GetR3connection();
        client = r3ConnectionUser.Client;
        userName = r3ConnectionUser.UserName.ToLower();
        // The conversation ID is read from the RFC statistic of the user connection's handle and
        // decoded as ASCII.
        var statistic = ZalviRo.Sap.ERPconnect.Unsafe.Helper.GetStatistic(r3ConnectionUser.RFCHandle);
        //for some strange reason, we need a ToLower here
        conversationId =
            System.Text.Encoding.ASCII.GetString(statistic.conversation_id).ToLower();
    }

    public IR3connectionProvider R3ConnectionProvider => r3ConnectionProvider;
    public System.Threading.EventWaitHandle Event => _event;
    public int TID { get; set; }

    /// <summary>
    /// Leaves TID at 0 when no session matches or when anything throws, because all exceptions are
    /// swallowed.
    /// </summary>
    public void DoAction()
    {
        R3connection? r3ConnectionAdmin = null;
        try
        {
            r3ConnectionAdmin = r3ConnectionProvider.GetR3connection();
            // Filters the THUSRINFO rows by client (MANDT) and lower-cased user name (BNAME), then
            // parses each TID. int.Parse throws on a non-numeric TID, which the catch absorbs.
            var tidsEnum = Helper.GetConnectedUsers(r3ConnectionAdmin)
                .Rows
                .Cast<DataRow>()
                .Where(data => client == data["MANDT"].ToString()
                               && userName == data["BNAME"].ToString()!.ToLower())
                .Select(data => int.Parse(data["TID"].ToString()))
                ;
            if (null != tidsEnum)
            {
                FindTIDFromConversationID finder = new(r3ConnectionAdmin, conversationId);
                // Passing false means a miss returns 0 instead of throwing.
                TID = finder.Go(tidsEnum.ToArray(), false);
            }
        }
        catch (Exception e)
        {
            //ignored
        }
        finally
        {
            // The event is set whether or not the lookup succeeded, so waiters are always
            // released; then the admin connection is closed if that was requested.
            Event.Set();
            try
            {
                // The admin connection is closed only if the item was created with
                // closeAdminConnectionAfterJobIsDone and the connection was obtained. A failure
                // while closing is ignored.
                if (closeAdminConnectionAfterJobIsDone && null != r3ConnectionAdmin)
                    r3ConnectionAdmin.Close();
            }
            catch (Exception e)
            {
                //ignored
            }
        }
    }

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion
}
