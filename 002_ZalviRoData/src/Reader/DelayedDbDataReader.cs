/*
 * Wraps a command so that it runs only when data is first needed. Open is called by Read,
 * GetFieldType and the schema and value hooks. It creates the command through CreateCommand when
 * none was passed, then executes it once with the stored behavior, and later calls reuse the same
 * inner reader. Close closes that reader but keeps the reference, while Dispose disposes it and
 * drops it.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader
{
    public class DelayedDbDataReader : DbDataReaderBase
    {
        public string SourceTable { get; set; }
        private IDbCommand _cmd;
        private CommandBehavior _behavior;
        private IDataReader _reader;

        private void Open()
        {
            if (_cmd == null)
            {
                _cmd = CreateCommand();
            }
            if (_reader == null)
            {
                _reader = _cmd.ExecuteReader(_behavior);
            }
        }

        protected override DataTable doGetSchemaTable()
        {
            Open();
            return this._reader.GetSchemaTable();
        }

        protected override object doGetData(int i)
        {
            Open();
            return this._reader.GetValue(i);
        }
        
        /// <summary>
        /// The behavior stays CommandBehavior.Default here, because the field is never assigned.
        /// </summary>
        public DelayedDbDataReader(IDbCommand cmd)
        {
            this._cmd = cmd;
        }

        public DelayedDbDataReader(IDbCommand cmd, CommandBehavior behavior) : this(cmd)
        {
            this._behavior = behavior;
        }

        public DelayedDbDataReader(CommandBehavior behavior)
        {
            this._behavior = behavior;
        }

        protected virtual IDbCommand CreateCommand()
        {
            // This is reached only when no command was given, so a subclass built with the
            // behavior-only constructor must override it.
            throw new Exception("DelayedDbDataReader.CreateCommand() must be overriden because the DelayedDbDataReader(CommandBehavior behavior) ctor has been used.");
        }

        public override bool Read()
        {
            Open();
            return _reader.Read();
        }

        public override Type GetFieldType(int i)
        {
            Open();
            return this._reader.GetFieldType(i);
        }

        public override void Close()
        {
            if (_reader != null)
            {
                this._reader.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_reader != null)
            {
                this._reader.Dispose();
                this._reader = null;
            }
        }


    }
}
