/*
 * Base for row sources tied to one entity and its parameter values. Prepare does its work once: it
 * clears the cancel flag, lets the subclass reset parameters, rejects entities without data, and
 * builds an empty DataTable from the entity's fields. That table serves as the schema for readers,
 * while the rows themselves come from the subclass's AsEnumerable. AsDataTable fills a copy of
 * that schema through a TabularDataReader. Cancel sets an instance flag that CheckCanceled tests
 * together with the thread-local flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using ZalviRo.TabularData.Metadata;
using Params = ZalviRo.D7Sql.Arguments;
using ZalviRo.TabularData.Common;

namespace ZalviRo.TabularData.Data
{
    public abstract class RowsProvider : IRowsProvider, ICancelableRowsProvider
    {
        protected IParametersEntityValues _parametersValues;
        protected DataTable _dt;

        protected abstract void ResetParameters();
        public abstract IEnumerable<DataRow> AsEnumerable();

        public RowsProvider(IEntity entity, IParametersEntityValues parametersValues)
        {
            this.Entity = entity;
            _parametersValues = parametersValues;
            
        }



        internal DataTable GetDataTable()
        {
            Prepare();
            return _dt;
        }

        protected bool _prepared = false;
        protected bool _canceled = false;
        /// <summary>
        /// Only the first call does work; later calls return at once, so they neither clear
        /// _canceled nor rebuild the table.
        /// </summary>
        public virtual void Prepare()
        {
            if (!_prepared)
            {
                _canceled = false;
                ResetParameters();

                if (!Entity.ContainsData)
                {
                    string message = "The [" + Entity.Path + "] is does not have to contain data (e.g: \"some_entity\".\"Parameters\", but its data was requested.";
                    throw new Exception(message);
                }

                _dt = Entity.Fields.CreateDataTable();
                _prepared = true;
            }
        }

        protected void CheckCanceled()
        {
            if (_canceled || TabularDataThreadLocalData.GetCancelFlag())
                throw new OperationCanceledException("Operation on [" + (Entity != null ? Entity.Path : "") + "] was canceled by user.");
        }

        public IEntity Entity { get; set; }




        public DataTable AsDataTable()
        {
            // Clone copies columns only, not rows. The reader is not told to dispose this
            // provider, so the provider stays usable afterwards.
            DataTable dt = this.GetDataTable().Clone();
            dt.Load(this.AsDbDataReader(false));
            return dt;
        }

        public DbDataReader AsDbDataReader(bool disposeRowsProviderAtDispose = false)
        {
            return new Infrastructure.TabularDataReader(this, disposeRowsProviderAtDispose);
        }


        /// <summary>
        /// Sets only the instance flag; enumeration code stops only where it checks this flag.
        /// </summary>
        public virtual void Cancel()
        {
            _canceled = true;
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

    }
}
