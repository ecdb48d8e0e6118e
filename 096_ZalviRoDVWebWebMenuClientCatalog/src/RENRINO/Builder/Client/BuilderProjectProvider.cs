using System;
using System.Collections.Generic;
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client
{
    /// <summary>
    /// Opens each project file once through the report engine and keeps it until disposed.
    /// </summary>
    public class BuilderProjectProvider : IBuilderProjectProvider, IDisposable
    {
        private Dictionary<string, BuilderProject> projects = new Dictionary<string, BuilderProject>(StringComparer.OrdinalIgnoreCase);

        public IBuilderProject GetProject(string filename)
        {
            BuilderProject project;
            if (!projects.TryGetValue(filename, out project))
            {
                IZalviRoProject prj = new CnDvnrtEXO().GetProject();
                prj.Open(Environment.ExpandEnvironmentVariables(filename));
                project = new BuilderProject(prj);
                projects[filename] = project;
            }
            return project;
        }

        public void Dispose()
        {
            foreach (var project in projects.Values)
                project.Project.Close();
            projects.Clear();
        }

        private class BuilderProject : IBuilderProject
        {
            public readonly IZalviRoProject Project;

            public BuilderProject(IZalviRoProject project)
            {
                Project = project;
            }

            public object GetQuery(string queryName)
            {
                return Project.Queries[queryName];
            }

            public string GetQueryDetails(object query)
            {
                return ((IZalviRoPrjItemQueryBase)query).Details;
            }

            public void SaveXML(object query, string fileName)
            {
                ((IZalviRoPrjItemQueryBase)query).SaveXML(fileName);
            }
        }
    }
}
