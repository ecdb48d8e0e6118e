/*
 * Carries the kind of change that a model notification reports, held as a single settable enum
 * value.
 */
namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
    class ModelEventArgs
    {
        public enum EventTypeEnum
        {
            Zero = 0,
            ProjectsChanged,
            EnableIndexingSupportChanged,
            EnableSynonymsSupportChanged,
            DisableAutomaticImpersonationAccordingToCurrentUserChanged,

            /// <summary>
            /// The members between Zero and ConfigSaved take the values 1 through 4 implicitly,
            /// while ConfigSaved is set apart at 10000.
            /// </summary>
            ConfigSaved = 10000
        }

        public EventTypeEnum EventType { get; set; }

        public ModelEventArgs() { }

        public ModelEventArgs(EventTypeEnum eventType)
        {
            this.EventType = eventType;
        }
    }
}
