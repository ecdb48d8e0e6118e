/*
 * Declares the application class global_asax, which extends DVWEB.Global, and a factory that
 * builds it. The constructor sets a static flag the first time an instance is made, and Profile
 * exposes the current request's profile as DefaultProfile.
 */
namespace ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.DataVisualization.Charting;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    
    public class global_asax : DVWEB.Global {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global_asax() {
            if ((global_asax.__initialized == false)) {
                global_asax.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws InvalidCastException if Context.Profile holds a profile of
                // another type, while a null profile passes through as null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
    }
}
namespace __ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    using System.Web.UI.DataVisualization.Charting;

    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    internal class FastObjectFactory_zalviro_webportal {

        // Methods
        private FastObjectFactory_zalviro_webportal() {
        }

        /// <summary>
        /// Builds a new global_asax on each call; the private constructor keeps the factory itself
        /// from being instantiated outside the class.
        /// </summary>
        private static object Create_ASP_global_asax() {
            return new ASP.global_asax();
        }
    }
}
