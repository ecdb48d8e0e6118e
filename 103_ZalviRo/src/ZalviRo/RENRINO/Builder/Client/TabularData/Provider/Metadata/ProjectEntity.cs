/*
 * Represents one project as a non-final entity without data, so EntitiesProvider lists its queries
 * beneath it. It keeps the project path and the modification time read when it was built. It
 * reports itself dirty once the project has changed since then, or when the base entity is dirty.
 */
using System;
using System.Linq;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class ProjectEntity : Entity,
                                               IProjectEntity
    {

        public string ProjectPath { get; private set; }
        private DateTime _lastKnownModificationTimeUTC;

        public ProjectEntity(ZalviRo.TabularData.Provider.IProvider provider,
                                         string projectPath,
                                         DateTime lastKnownModificationTimeUTC) : base(provider)
        {
            ProjectPath = projectPath;
            _lastKnownModificationTimeUTC = lastKnownModificationTimeUTC;
        }

        #region Properties from IEntity

        public override bool ContainsData => false;

        public override bool IsFinal => false;
        public override string ParametersPath => null;

        #endregion

        #region Methods from IEntity

        /// <summary>
        /// Uses | so that the base check still runs even after a project change is found.
        /// </summary>
        public override bool IsDirty()
        {
            return Projects.Project.ProjectHasChanged(ProjectPath, _lastKnownModificationTimeUTC)
                | base.IsDirty();
        }

        #endregion
    }
}
