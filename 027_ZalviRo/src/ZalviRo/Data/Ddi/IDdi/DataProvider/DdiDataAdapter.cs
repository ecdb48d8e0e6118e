/*
 * Builds a data adapter whose row-update events carry Ddi-typed event arguments. The adapter
 * creates its own argument subclasses before and after each row update. It raises RowUpdating and
 * RowUpdated only for arguments of those types, looking up the handlers by private key objects in
 * the inherited component event list.
 */
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{

    public class DdiDataAdapter : DbDataAdapter, IDbDataAdapter
    {

    

      

        /// <summary>
        /// Keys that identify each event's handlers in the inherited Events list; a single instance
        /// per event is shared by all adapters.
        /// </summary>
        private static readonly object EventRowUpdated = new object();
        private static readonly object EventRowUpdating = new object();

        public DdiDataAdapter()
        {
        }

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
        {
           
            return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
        {
            
            return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value)
        {
            // A handler is called only when the args are the subclass made by
            // CreateRowUpdatingEvent; args of any other type reach no handler.
            TemplateRowUpdatingEventHandler handler = (TemplateRowUpdatingEventHandler)Events[EventRowUpdating];
           
            if ((null != handler) && (value is TemplateRowUpdatingEventArgs))
            {
                handler(this, (TemplateRowUpdatingEventArgs)value);
            }
        }

        protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value)
        {
            TemplateRowUpdatedEventHandler handler = (TemplateRowUpdatedEventHandler)Events[EventRowUpdated];
           
             if ((null != handler) && (value is TemplateRowUpdatedEventArgs))
            {
                handler(this, (TemplateRowUpdatedEventArgs)value);
            }
        }

        public event TemplateRowUpdatingEventHandler RowUpdating
        {
            add { Events.AddHandler(EventRowUpdating, value); }
            remove { Events.RemoveHandler(EventRowUpdating, value); }
        }

        public event TemplateRowUpdatedEventHandler RowUpdated
        {
            add { Events.AddHandler(EventRowUpdated, value); }
            remove { Events.RemoveHandler(EventRowUpdated, value); }
        }

    }

    public class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public TemplateRowUpdatingEventArgs(DataRow row,
            IDbCommand command,
                              StatementType statementType,
            System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping)
        {
        }

        /// <summary>
        /// Hides the base Command with a typed view. The getter throws InvalidCastException when
        /// the row's command is not a DdiCommand.
        /// </summary>
        new public DdiCommand Command
        {
            get { return (DdiCommand)base.Command; }
            set { base.Command = value; }
        }
    }


    public class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public TemplateRowUpdatedEventArgs(DataRow row,
             IDbCommand command,
                              StatementType statementType,
             System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping)
        {
        }

        /// <summary>
        /// Read-only typed view of the base Command, using the same cast as the updating args.
        /// </summary>
        new public DdiCommand Command
        {
            get { return (DdiCommand)base.Command; }
        }
    }
}
