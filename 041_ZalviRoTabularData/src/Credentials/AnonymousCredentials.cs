/*
 * Credentials that carry only an externally identified user string and no secret.
 */
namespace ZalviRo.TabularData.Credentials
{
    public class AnonymousCredentials : ICredentials
    {
        public string ExternallyIdentifiedUserString { get; set; }
    }
}
