/*
 * Turns UI requests into changes on a configuration model. Project edits read the alias-to-path
 * map from the model, change it and assign it back, so the model's setter can announce the change.
 * Adding a project opens it through a provider and uses its name as the alias, adding a numeric
 * suffix when that alias is already taken. The flag setters only write to the model when the value
 * actually changes, and saving is passed straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using ZalviRo.TabularData;

using ZalviRo.RENRINO.Builder.Client.TabularData.Provider;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using System.IO;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
    class Controller : IController
    {
        private IModel _model;

        public Controller(IModel model)
        {
            _model = model;
        }

        #region IController Members

        public Object SaveConfig()
        {
            _model.SaveConfig();

            return null;
        }

        public Object SetProjects(IDictionary<String, String> projects)
        {
            _model.Projects = projects;

            return projects;
        }

        public Object AddProject(String projectPath, Boolean disableAutomaticImpersonationAccordingToCurrentUser)
        {
            projectPath = projectPath.Trim();

            IDictionary<String, String> projects = _model.Projects;

            // Paths are compared case-insensitively, so a path already listed under any alias is
            // not added again; the trimmed path is returned either way.
            if (!projects.Values.Contains(projectPath, StringComparer.InvariantCultureIgnoreCase))
            {
                using (IProject project = (new ProjectProvider(disableAutomaticImpersonationAccordingToCurrentUser)).GetProject(projectPath))
                {
                    String alias = project.NameOut.Trim();

                    if (String.IsNullOrWhiteSpace(alias))
                    {
                        alias = "RENRINO Project";
                    }

                    String key = alias;
                    Int32 index = 0;

                    // The suffix counts up from 1 until a key is free: with "Sales" and "Sales_1"
                    // both taken, the loop tries "Sales_1" and then settles on "Sales_2".
                    while (projects.Keys.Contains(key))
                    {
                        key = alias + "_" + (++index);
                    }

                    projects[key] = projectPath;

                    // Assigning the map back goes through the model's Projects setter, which
                    // raises the projects-changed event.
                    SetProjects(projects);
                }
            }

            return projectPath;
        }

        public Object RemoveProject(String alias)
        {
            IDictionary<String, String> projects = _model.Projects;

            projects.Remove(alias);

            _model.Projects = projects;

            return alias;
        }

        public Object ModifyAlias(String alias, String newAlias)
        {
            IDictionary<String, String> projects = _model.Projects;

            if (!projects.TryGetValue(alias, out String projectPath))
            {
                return null;
            }

            // Add runs before Remove. If newAlias is already a key, including when it equals
            // alias, Add throws and the map is left unchanged.
            projects.Add(newAlias, projectPath);

            projects.Remove(alias);

            _model.Projects = projects;

            return newAlias;
        }

        public Object ModifyProjectPath(String alias, String newProjectPath)
        {
            if (!File.Exists(newProjectPath))
            {
                throw new Exception("Project [" + newProjectPath + "] could not be open.");
            }

            // This writes through the indexer and never assigns Projects, so the model's setter
            // and its event are not invoked. An alias that is not present becomes a new entry.
            _model.Projects[alias] = newProjectPath;

            return alias;
        }

        public Object SetEnableIndexingSupport(Boolean b)
        {
            // Skipping unchanged values stops the model from raising an event when nothing
            // changed.
            if (b != _model.EnableIndexingSupport)
            {
                _model.EnableIndexingSupport = b;
            }

            return b;
        }

        public Object SetEnableSynonymsSupport(Boolean b)
        {
            if (b != _model.EnableSynonymsSupport)
            {
                _model.EnableSynonymsSupport = b;
            }

            return b;
        }

        #endregion
    }
}
