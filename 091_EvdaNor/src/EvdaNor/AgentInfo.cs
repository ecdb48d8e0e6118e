namespace EvdaNor
{
	public class AgentInfo
	{

		/// <summary>
		/// XSL to build parent agent children when processing xml configuration
		/// </summary>
		public string XSLHierarchy;
		/// <summary>
		/// XML Configuration containing, the Agent's configuration parameters an child agent 
		/// </summary>
		public string XMLConf;
		/// <summary>
		/// ID of the Agent
		/// </summary>
		public string ID;
		/// <summary>
		/// Name of the Agent
		/// </summary>
		public string Name;
		/// <summary>
		/// Key of the Agent
		/// </summary>
		public string Key;
		
		/// <summary>
		/// Set by MMCSnapInHTMLLinkXO_SetModifiedFlag and cleared by
		/// MMCSnapInHTMLLinkXO_UpdateXMLCE. OnShutdown sends XMLConf to the server only for agents
		/// with this flag set.
		/// </summary>
		public bool modified = false;

		/// <summary>
		/// Initializing constructor
		/// </summary>
		public AgentInfo(string X, string XC, string I, string K)
		{
			XSLHierarchy = X;
			XMLConf = XC;
			ID = I;
			Key = K;
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public AgentInfo()
		{
		}
	}
}
