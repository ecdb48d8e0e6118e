/*
 * Represents the parameter list of one query as a final entity that has no data and no parameters
 * path of its own, tied to the project file it came from. It becomes dirty once that project file
 * changes after the recorded modification time, or whenever the base entity reports it dirty.
 */
using System;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class ParametersEntity : Entity,
                                                  IParametersEntity
    {
        public string ProjectPath { get; private set; }

        private DateTime _lastKnownModificationTimeUTC;

        public ParametersEntity(ZalviRo.TabularData.Provider.IProvider provider,
                                            string projectPath,
                                            DateTime lastKnownModificationTimeUTC) : base(provider)
        {
            ProjectPath = projectPath;
            _lastKnownModificationTimeUTC = lastKnownModificationTimeUTC;
        }

        #region Properties from IEntity

        public override bool ContainsData => false;

        public override bool IsFinal => true;

        public override string ParametersPath => null;
        #endregion

        #region Methods from IEntity

        /// <summary>
        /// Both checks always run, because | does not short-circuit.
        /// </summary>
        public override bool IsDirty()
        {
            return Projects.Project.ProjectHasChanged(ProjectPath, _lastKnownModificationTimeUTC)
                | base.IsDirty();
        }

        #endregion
    }
}
