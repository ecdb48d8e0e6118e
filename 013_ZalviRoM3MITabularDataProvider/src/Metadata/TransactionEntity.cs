/*
 * Defines the two lower levels of the entity tree: a transaction, which holds data and points to
 * its parameters entity, and that parameters entity, which is final and has no children.
 */
using ZalviRo.Data;
using client = ZalviRo.M3.MI.Client;
using client_data = ZalviRo.M3.MI.Client.Data;
using client_metadata = ZalviRo.M3.MI.Client.Data.Metadata;
using query_metadata = ZalviRo.TabularData.Metadata;

namespace ZalviRo.M3.MI.TabularData.Provider.Metadata
{
    internal class TransactionEntity : Entity, ITransactionEntity
    {
        /// <summary>
        /// Null means the single or multiple kind is unknown, and reading Single then throws.
        /// </summary>
        private bool? _single;
        public bool Single
        {
            get
            {
                if (false == this._single.HasValue)
                {
                    throw new System.Exception("Don't know if transaction is multiple or single; can't go on.");
                }

                return this._single.Value;
            }
            set
            {
                this._single = value;
            }
        }

        public TransactionEntity(ZalviRo.TabularData.Provider.IProvider provider, bool? single)
            : base(provider)
        {
            this._single = single;
        }

        /// <summary>
        /// Path is built by Helper.BuildPath from MINM and TRNM, and Name is TRNM with delimiters
        /// added.
        /// </summary>
        public TransactionEntity(ZalviRo.TabularData.Provider.IProvider provider, bool? single, string MINM, string TRNM): this(provider, single)
        {
            this.Path = Helper.BuildPath(true, new string[] { MINM, TRNM });
            this.Name = TRNM.AddDelimiter();
        }

        public override bool ContainsData => true;

        public override bool IsFinal => false;

        /// <summary>
        /// Appends the quoted parameters segment; Entity.FromPath turns this three-component path
        /// back into a ParametersEntity.
        /// </summary>
        public override string ParametersPath => this.Path + ".\"parameters\"";
    }

    internal class ParametersEntity : Entity, query_metadata.IParametersEntity
    {
        public ParametersEntity(ZalviRo.TabularData.Provider.IProvider provider) : base(provider)
        {
        }

        public override bool ContainsData => false;

        public override bool IsFinal => true;

        public override string ParametersPath => null;
    }
}
