namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resource1 {
		
		private static System.Resources.ResourceManager resourceMan;
		
		private static System.Globalization.CultureInfo resourceCulture;
		
		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resource1() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager {
			get {
				if ((resourceMan == null)) {
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config.Resource1", typeof(Resource1).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Close window.
		/// </summary>
		internal static string IDS_CLOSE {
			get {
				return ResourceManager.GetString("IDS_CLOSE", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Are you sure that you want to clear your local cache ?.
		/// </summary>
		internal static string IDS_CONFIRM_CLEAR_DEFINITION_CACHE {
			get {
				return ResourceManager.GetString("IDS_CONFIRM_CLEAR_DEFINITION_CACHE", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Are you sure that you want to clear the informations stored in the cache ?.
		/// </summary>
		internal static string IDS_CONFIRM_CLEAR_SAP_CACHE {
			get {
				return ResourceManager.GetString("IDS_CONFIRM_CLEAR_SAP_CACHE", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Are you sure that you want to disable all the memory caches ?.
		/// </summary>
		internal static string IDS_CONFIRM_DISABLE_ALL_MEMORY_CACHES {
			get {
				return ResourceManager.GetString("IDS_CONFIRM_DISABLE_ALL_MEMORY_CACHES", resourceCulture);
			}
		}
	}
}
