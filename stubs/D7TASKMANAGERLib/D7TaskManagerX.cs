// Stand-in for the type library of the product's task manager service (D7TASKMANAGERLib, a COM server of
// the native engine, which is not rebuilt here): the interface of its D7TaskManagerX class with the
// member the service-profile wizard (056) calls. The wizard creates the class by its CLSID; with no COM
// server registered (always so under Mono) that creation fails and the wizard counts the step as an error.
namespace D7TASKMANAGERLib
{
    public interface D7TaskManagerX
    {
        /// <summary>Account the scheduled tasks run as by default; empty user and password for the service's own account.</summary>
        void SetAccountInformation(string user, string password);
    }
}
