/*
 * Represents one query of a project: it holds data, is not final, and its parameters live at a
 * child path. Its modification time is internal so that Entity.FromPath can pass it on to the
 * parameters entity. The entity becomes dirty once the project changes after that time.
 */
using System;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class QueryEntity : Entity,
                                              IQueryEntity
    {
        public string ProjectPath { get; private set; }
        internal DateTime LastKnownModificationTimeUTC { get; private set; }

        public QueryEntity(ZalviRo.TabularData.Provider.IProvider provider,
                                       string projectPath,
                                       DateTime lastKnownModificationTimeUTC) : base(provider)
        {
            ProjectPath = projectPath;
            LastKnownModificationTimeUTC = lastKnownModificationTimeUTC;
        }

        #region Properties from IEntity

        public override bool ContainsData => true;

        public override bool IsFinal => false;

        /// <summary>
        /// Appends the quoted "parameters" component. For a Path of "Sales"."Q1" this gives
        /// "Sales"."Q1"."parameters", the three-part form that Entity.FromPath accepts.
        /// </summary>
        public override string ParametersPath => Path + ".\"parameters\"";

        #endregion

        #region Methods from IEntity

        public override bool IsDirty()
        {
            return Projects.Project.ProjectHasChanged(ProjectPath, LastKnownModificationTimeUTC)
                | base.IsDirty();
        }

        #endregion
    }
}
