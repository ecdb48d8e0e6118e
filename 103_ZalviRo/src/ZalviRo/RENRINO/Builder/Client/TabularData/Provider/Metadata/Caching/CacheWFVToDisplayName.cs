/*
 * Caches the display name of each project file, keyed by path without regard to case, so listing
 * the same .wfv files again does not reopen each project. A miss opens the project through the
 * given provider, reads its NameOut and stores it with a 15-minute expiry and the project's
 * modification time. An entry counts as expired once that time passes or the project file has
 * changed since it was read.
 */
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Core.Collections.Generic;
using System;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata.Caching
{
    internal class CacheWFVToDisplayName : Cache<string, CacheWFVToDisplayNameValue>
    {
        public CacheWFVToDisplayName()
          : base(StringComparer.InvariantCultureIgnoreCase)
        {
        }

        public string GetProjectDisplayName(IProjectProvider projectProvider, string projectPath)
        {
            // A null result from Lookup is treated as a miss. Because of the comparer set in the
            // constructor, "C:\P\a.wfv" and "c:\p\A.WFV" share one entry.
            var cachedValues = Lookup(projectPath);
            if
            (
                    cachedValues == null
            )
            {
                using (var project = projectProvider.GetProject(projectPath))
                {
                    // The project stays open only long enough to copy its modification time and
                    // name. For example, an entry made at 10:00 local time expires at 10:15.
                    cachedValues = new CacheWFVToDisplayNameValue(projectPath, project.LastModificationTimeUTC, project.NameOut, DateTime.Now.AddMinutes(15));
                }

                this[projectPath] = cachedValues;
            }
            return cachedValues.DisplayName;
        }
    }

    internal class CacheWFVToDisplayNameValue : CacheExpiration<string, CacheWFVToDisplayNameValue>
    {
        private string _projectPath;
        private DateTime _lastKnownModificationTimeUTC;
        public string DisplayName { get; set; }

        #region Constructors

        public CacheWFVToDisplayNameValue(string projectPath,
                                     DateTime lastKnownModificationTimeUTC,
                                     string displayName,
                                     DateTime expirationTime,
                                     double extraTTLInMinutesWhenUsed = 0)
                                     : base(expirationTime: expirationTime,
                                            extraTTLInMinutesWhenUsed: extraTTLInMinutesWhenUsed)
        {
            _projectPath = projectPath;
            _lastKnownModificationTimeUTC = lastKnownModificationTimeUTC;

            DisplayName = displayName;
        }

        #endregion

        public override bool HasExpired()
        {
            // This uses | rather than ||, so the project-changed check still runs when the time
            // limit has already passed.
            return base.HasExpired()
                     | Projects.Project.ProjectHasChanged(projectPath: _projectPath,
                                                 lastKnownModificationTimeUTC: _lastKnownModificationTimeUTC);
        }
    }
}
