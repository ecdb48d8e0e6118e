/*
 * Runs its command only when first needed. Each read, value, field type or schema call goes
 * through Open, which builds the command if none was given and executes it once with the stored
 * CommandBehavior.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader {
	public class DelayedDbDataReader : DbDataReaderBase, IDisposable {
		private IDbCommand _cmd;
		private CommandBehavior _behavior;
		private IDataReader _reader;

		public string SourceTable { get; set; }

		/// <summary>
		/// Without a behavior argument, _behavior stays CommandBehavior.Default.
		/// </summary>
		public DelayedDbDataReader(IDbCommand cmd)
		{
			_cmd = cmd;
		}

		public DelayedDbDataReader(IDbCommand cmd, CommandBehavior behavior) : this(cmd) {
			_behavior = behavior;
		}

		/// <summary>
		/// With this constructor no command is held, so a subclass must override CreateCommand or
		/// the first Open throws.
		/// </summary>
		public DelayedDbDataReader(CommandBehavior behavior) {
			_behavior = behavior;
		}

		protected virtual IDbCommand CreateCommand() {
			throw new Exception("DelayedDbDataReader.CreateCommand() must be overriden because the DelayedDbDataReader(CommandBehavior behavior) ctor has been used.");
		}

		private void Open() {
			if(_cmd == null) {
				_cmd = CreateCommand();
			}
			if(_reader == null) {
				_reader = _cmd.ExecuteReader(_behavior);
			}
		}

		protected override DataTable doGetSchemaTable() {
			Open();
			return _reader.GetSchemaTable();
		}

		protected override object doGetData(int i) {
			Open();
			return _reader.GetValue(i);
		}

		public override bool Read() {
			Open();
			return _reader.Read();
		}

		public override Type GetFieldType(int i) {
			Open();
			return _reader.GetFieldType(i);
		}

		/// <summary>
		/// Close leaves the reader field set, so a later Read reaches the closed reader instead of
		/// running the command again.
		/// </summary>
		public override void Close() {
			if(_reader != null) {
				_reader.Close();
			}
		}

		protected override void Dispose(bool disposing) {
			if(_reader != null) {
				_reader.Dispose();
				_reader = null;
			}
		}
	}
}
