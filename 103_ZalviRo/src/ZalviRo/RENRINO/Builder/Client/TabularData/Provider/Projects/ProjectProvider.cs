/*
 * Creates opened projects for a path and passes along the client process id, thread id and
 * impersonation switch. It then applies user and password credentials to each secured data alias
 * in the loaded configuration. The ids are read at each GetProject call, so setting them after
 * construction affects only later projects.
 */
using ZalviRo.Core.Strings;
using ZalviRo.TabularData.Credentials;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
    /// <summary>D7SL Project Provider.</summary>
    public class ProjectProvider : IProjectProvider
    {
        private ICredentialsProvider _credentialsProvider;
        /// <inheritdoc/>
        public uint ClientProcessID { get; set; }

        public uint ClientThreadID { get; set; }
        // this property is in place since we've been encountering too many issue with thread / user identity

        public bool DisableAutomaticImpersonationAccordingToCurrentUser { get; set; }


        public ProjectProvider(bool disableAutomaticImpersonationAccordingToCurrentUser)
        {
            // Without a supplied credentials provider, anonymous credentials are used.
            _credentialsProvider                                = new CredentialsProvider(new AnonymousCredentials());
            DisableAutomaticImpersonationAccordingToCurrentUser = disableAutomaticImpersonationAccordingToCurrentUser;
        }

        public ProjectProvider(ICredentialsProvider credentialsProviders, bool disableAutomaticImpersonationAccordingToCurrentUser)
        {
            _credentialsProvider                                = credentialsProviders;
            DisableAutomaticImpersonationAccordingToCurrentUser = disableAutomaticImpersonationAccordingToCurrentUser;
        }

        /// <summary>Re-inherited; <inheritdoc/></summary>
        public IProject GetProject(string projectPath)
        {
            // The project is already open, with an empty login, before any credentials are
            // applied.
            var project = new Project(projectPath, ClientProcessID, ClientThreadID, DisableAutomaticImpersonationAccordingToCurrentUser);

            var credentials = _credentialsProvider.GetCredentials();

            // load user from Config file and set its login                
            if (credentials is IUserPasswordCredentials userCredentials)
            {
                var config = new ZalviRo.Data.Ddi.Common.Config();
                
                // A null password becomes an empty string, and a null external identity string
                // does too.
                string password = userCredentials.Password == null ? string.Empty : userCredentials.Password.ToNonSecureString();
                
                string externallyIdDataString = userCredentials.ExternallyIdentifiedUserString ?? string.Empty;

                try
                {
                    config.Load();
                    // Each config key is used as the alias. Only entries marked Secured get the
                    // login; the others keep the empty login set by the Project constructor.
                    foreach (var kv in config.Configs)
                    {
                        if (kv.Value.Secured)
                            project.SetLoginEx(kv.Key, userCredentials.UserID, password, externallyIdDataString);
                    }
                }
                finally
                {
                    // This runs even when loading the config or a login throws.
                    password?.Wipe();
                }
            }

            return project;
        }
    }
}
