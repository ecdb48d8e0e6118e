/*
 * Row source over a sequence of DataRows that is handed in ready-made. Resetting parameters does
 * nothing. Enumeration yields each row, checking the instance cancel flag and the thread-local
 * flag before each one. Cancel also sets the base flag, so a running enumeration stops at its next
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using ZalviRo.TabularData.Data.Infrastructure;
using ZalviRo.TabularData.Metadata;
using Params = ZalviRo.D7Sql.Arguments;
using ZalviRo.TabularData.Common;

namespace ZalviRo.TabularData.Data
{
    class RowsProviderWithEnumerable : RowsProvider, IRowsProvider
    {
        IEnumerable<DataRow> _rows;
        bool _cancel = false;
        public RowsProviderWithEnumerable(IEntity entity, IParametersEntityValues parametersValues, IEnumerable<DataRow> rows)
            : base(entity, parametersValues)
        {
            _rows = rows;
        }

        protected override void ResetParameters()
        {
            
        }
        

        public override IEnumerable<DataRow> AsEnumerable()
        {
            foreach (DataRow row in _rows)
            {
                if (_canceled || TabularDataThreadLocalData.GetCancelFlag())
                    throw new OperationCanceledException();
                yield return row;
            }

        }



        /// <summary>
        /// A call through IDisposable lands here and forwards to the base Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        public override void Cancel()
        {
            base.Cancel();
            _cancel = true;
        }
    }
}
