using System.IO;
using Microsoft.ManagementConsole;

namespace MMCCNDNSI {
	public partial class EvdaNorNode : Microsoft.ManagementConsole.ScopeNode {
		/// <summary>
		/// URL after provider substitution.
		/// </summary>
		public string aURL;
		/// <summary>
		/// "-1" outside any server.
		/// </summary>
		public string aConcentratorKey; // id of the Concentrator
		public string aAgentKey;        // id the Agent
		public string aType;            // type of the node
		public string aDisplayName;
		public string aPath;	        // Path of this Node in Tree
		public string aParentPath;      // Path of the Parent of this Node
		public string akey;				// Key for the MMC (must be unique)
		/// <summary>
		/// Name without the "*" modified marker.
		/// </summary>
		public string displayname;		// Name in the MMC
	}

}
