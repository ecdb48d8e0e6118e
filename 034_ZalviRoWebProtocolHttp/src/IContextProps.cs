using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	/// <summary>
	/// An int key, so custom keys from FirstCustom up also fit.
	/// </summary>
	[ComVisible(true)]
	[Guid("DB7ED210-CDBE-41ce-8ED5-9917734D1342")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IContextProps {
		// use ContextPropsKeysEnum to retrieve standard values
		object GetProp(int key);
	}
}
