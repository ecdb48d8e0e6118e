/*
 * Runs TH_SHOW_USR_DETAILS for each terminal ID in turn and hands each resulting detail table to
 * onDetail, which decides whether to continue. The base class shows each table in a read-only
 * grid. FindTIDFromConversationID instead searches the tables for the connection's conversation ID
 * and stops at the first terminal that matches.
 */
using System.Linq;
using ZalviRo.dordelix.Gui.Misc;
using ERPConnect;
using System.Data;

namespace ZalviRo.Sap.Client.Data.system
{
    internal class BrowseUserDetails
    {
        private R3Connection r3Connection;

        public BrowseUserDetails(R3Connection r3Connection)
        {
            this.r3Connection = r3Connection;
        }

        public void Go(int[] terminalIds)
        {
            // The function object is created once and reused for every terminal ID.
            var function = r3Connection.CreateFunction("TH_SHOW_USR_DETAILS");
            foreach (var terminalId in terminalIds)
                try
                {
                    function.Exports["TERM_ID"].ParamValue = terminalId;
                    // Clears TECH_INFO before each call so rows from the previous terminal do not
                    // carry over into this one.
                    function.Tables["TECH_INFO"].Clear();
                    function.Execute();
                    var dt = function.Tables["TECH_INFO"].ToADOTable();
                    // A false return from onDetail ends the loop. An ERPException for one terminal
                    // is swallowed, and the loop moves on to the next.
                    if (!onDetail(terminalId, dt))
                        break;
                }
                catch (ERPException e)
                {
                }
        }

        protected virtual bool onDetail(int id, DataTable dt)
        {
            FormDataTableGridViewRO form = new(dt);
            form.Show();
            var dr = dt.Rows.Cast<DataRow>()
                .Where(data => data["FIELD"].ToString()!.Trim() == "conversation_Id").FirstOrDefault();
            return true;
        }
    }

    internal class FindTIDFromConversationID : BrowseUserDetails
    {
        private string conversationId;

        private int tid;

        public FindTIDFromConversationID(R3Connection r3Connection, string conversationId) : base(r3Connection)
        {
            this.conversationId = conversationId;
        }

        /// <exception cref="ZalviRoSapClientDataException"></exception>
        public int Go(int[] terminalIds, bool bThrow)
        {
            // The base Go calls the overridden onDetail, which sets tid. A tid of 0 afterwards
            // means no terminal matched, and that only throws when bThrow is true.
            Go(terminalIds);
            if (bThrow && 0 == tid)
                throw new ZalviRoSapClientDataException("Could not find TID");
            return tid;
        }

        protected override bool onDetail(int id, DataTable dt)
        {
            var dr = dt.Rows.Cast<DataRow>()
                .Where(data => data["FIELD"].ToString()!.Trim() == "conversation_Id").FirstOrDefault();
            // Matches the VALUE of the conversation_Id row, lower-cased, against conversationId,
            // which must already be lower case. On a match the TID is recorded and false stops the
            // loop.
            if (null != dr && conversationId == dr["VALUE"].ToString()!.ToLower())
            {
                tid = id;
                return false;
            }

            return true;
        }
    }
}
