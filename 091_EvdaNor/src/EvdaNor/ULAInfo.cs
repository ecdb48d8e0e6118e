/*
 * Three public strings, which neither constructor sets.
 */
namespace EvdaNor
{
	public class ULAInfo
	{
		public string _XSLHierarchy;
		public string _XMLConf;
		public string _ULAKey;

		public ULAInfo(string source)
		{
		}
		public ULAInfo()
		{
		}
	}
}
