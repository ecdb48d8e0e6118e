/*
 * Presents M3 metadata as a three-level entity tree addressed by dotted paths of double-quoted
 * names: program, transaction, and the transaction's parameters. EntitiesProvider lists the
 * children of a path, and Entity.FromPath parses a path into the matching entity type. Program and
 * transaction lists come from the owning Provider's MetadataCache, so Provider must be set before
 * either is used.
 */
using ZalviRo.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.M3.MI.TabularData.Provider.Metadata
{
    internal class EntitiesProvider : ZalviRo.TabularData.Metadata.EntitiesProvider
    {
        /// <summary>
        /// Back-reference set by Provider's constructor; all metadata lookups go through its
        /// MetadataCache.
        /// </summary>
        public Provider Provider { get; internal set; }

        public EntitiesProvider()
        {
        }

        public EntitiesProvider(Provider provider)
        {
            this.Provider = provider;
        }

        ~EntitiesProvider()
        {
            this.Dispose();
        }

        public override ZalviRo.TabularData.Metadata.IEntity FromPath(string path)
        {
            return Entity.FromPath(this.Provider, path);
        }

        /// <summary>
        /// Children by level: an empty or whitespace path yields every program, a program path its
        /// transactions, a transaction path its single parameters entity, and a parameters path
        /// nothing, because it is final.
        /// </summary>
        public override IEnumerable<ZalviRo.TabularData.Metadata.IEntity> GetEntities(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                Client.Data.Metadata.ProgramsDataTable programs = this.Provider.MetadataCache.GetPrograms();
                foreach (System.Data.DataRow programRow in programs.Rows)
                {
                    ZalviRo.TabularData.Metadata.IEntity entity = Entity.FromProgramsDataTableRow(this.Provider, programRow);
                    yield return entity;
                }
            }
            else
            {
                // Only the first component, the unquoted program name, is needed to list
                // transactions.
                string[] pathComponents = path.SplitPath().RemoveDelimiter();

                ZalviRo.TabularData.Metadata.IEntity parentEntity = this.FromPath(path);
                if (false == parentEntity.IsFinal)
                {
                    if (parentEntity is ProgramEntity)
                    {
                        Client.Data.Metadata.TransactionsDataTable transactions = this.Provider.MetadataCache.GetTransactions(pathComponents[0]);
                        foreach (System.Data.DataRow transactionRow in transactions.Rows)
                        {
                            ZalviRo.TabularData.Metadata.IEntity entity = Entity.FromTransationDataTableRow(this.Provider, transactionRow);
                            yield return entity;
                        }
                    }
                    else if (parentEntity is TransactionEntity)
                    {
                        // The parameters entity has no metadata row of its own; it is built from
                        // the transaction path plus the quoted segment.
                        ZalviRo.TabularData.Metadata.IEntity entity = Entity.FromPath(this.Provider, path + ".\"parameters\"");
                        yield return entity;
                    }
                }
            }
        }

        public override int MinLevel => 2;

        public override int MaxLevel => 3;

        private bool _disposed = false;
        /// <summary>
        /// Only sets the flag, then defers to the base class.
        /// </summary>
        public override void Dispose()
        {
            if (false == this._disposed)
            {
                this._disposed = true;
            }

            base.Dispose();
        }
    }

    /// <summary>
    /// Subclasses fix the per-level answers for ContainsData, IsFinal and ParametersPath; the
    /// static factories build them from metadata rows or from paths.
    /// </summary>
    internal abstract class Entity : ZalviRo.TabularData.Metadata.Entity
    {
        public abstract override bool ContainsData { get; }

        public abstract override bool IsFinal { get; }

        public abstract override string ParametersPath { get; }

        public Entity(ZalviRo.TabularData.Provider.IProvider provider) : base(provider)
        {
        }

        public static Entity FromProgramsDataTableRow(ZalviRo.TabularData.Provider.IProvider provider, System.Data.DataRow row)
        {
            // Path and Name are both the quoted MINM value, and the comment joins OBNM and MIDS as
            // "OBNM / MIDS".
            return new ProgramEntity(provider)
            {
                Path = row["MINM"].ToString().AddDelimiter(),
                Name = row["MINM"].ToString().AddDelimiter(),
                Comment = row["OBNM"].ToString() + " / " + row["MIDS"].ToString()
            };
        }

        public static Entity FromTransationDataTableRow(ZalviRo.TabularData.Provider.IProvider provider, System.Data.DataRow row)
        {
            // SIMU "S" marks a single transaction and anything else multiple; e.g. TRDS "Get item"
            // with SIMU "S" gives the comment "Get item (Single)".
            return new TransactionEntity(provider, row["SIMU"].ToString() == "S", row["MINM"].ToString(), row["TRNM"].ToString())
            {
                Comment = row["TRDS"].ToString() + " (" + ((row["SIMU"] ?? string.Empty).ToString() == "S" ? "Single" : "Multiple") + ")",
            };
        }

        public static Entity FromPath(ZalviRo.TabularData.Provider.IProvider provider, string path)
        {
            // The quoted components are kept for the comment text; the unquoted copy drives the
            // level check and the lookups.
            string[] pathComponents = path.SplitPath('.', '"');
            string[] componentsWithoutDelimiters = pathComponents.RemoveDelimiter();

            Entity entity;

            // The component count decides the level: 1 is a program, 2 a transaction, 3
            // parameters; any other count throws.
            switch (componentsWithoutDelimiters.Length)
            {
                case 3:
                    {
                        // For "PGM"."TRN"."parameters" the last component must be exactly
                        // parameters, otherwise the path is rejected.
                        if ("parameters" != componentsWithoutDelimiters[componentsWithoutDelimiters.Length - 1])
                        {
                            throw new Exception("Invalid path [" + path + "]");
                        }

                        entity = new ParametersEntity(provider)
                        {
                            Path = Helper.BuildPath(true, componentsWithoutDelimiters),
                            Name = "parameters".AddDelimiter(),
                            Comment = "Input Fields for Transaction " + pathComponents.BuildPath(0, pathComponents.Length - 1),
                        };
                    }
                    break;
                case 2:
                    // The transaction is looked up among the program's listed transactions by
                    // exact unquoted name, so its Single flag comes from metadata; this calls back
                    // into GetEntities with the bare program name.
                    ZalviRo.TabularData.Metadata.IEntity entity_ = provider.EntitiesProvider.GetEntities(componentsWithoutDelimiters[0]).Where(data => data.Name.RemoveDelimiterIfNeeded('"') == componentsWithoutDelimiters[1]).FirstOrDefault();
                    if (entity_ is null)
                    {
                        throw new Exception("Transaction [" + componentsWithoutDelimiters[1] + "] was not found in Program [" + componentsWithoutDelimiters[0] + "]");
                    }
                    entity = entity_ as TransactionEntity;
                    break;
                case 1:
                    // A program entity is built straight from the path without a metadata lookup,
                    // and Path keeps the caller's text as given.
                    entity = new ProgramEntity(provider)
                    {
                        Path = path,
                        Name = componentsWithoutDelimiters[componentsWithoutDelimiters.Length - 1],
                    };
                    break;
                default:
                    throw new Exception("Invalid path [" + path + "]");
            };

            return entity;
        }
    }

    /// <summary>
    /// Top level of the tree: it holds no rows and has no parameters path, but it has child
    /// transactions.
    /// </summary>
    internal class ProgramEntity : Entity
    {
        public ProgramEntity(ZalviRo.TabularData.Provider.IProvider provider) : base(provider)
        {
        }

        public override bool ContainsData => false;

        public override bool IsFinal => false;

        public override string ParametersPath => null;
    }
}
