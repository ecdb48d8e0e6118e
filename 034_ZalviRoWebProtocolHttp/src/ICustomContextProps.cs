/*
 * Writable context properties for COM callers. Set stores a value under a raw int key, or under a
 * ContextPropsKeysEnum key for standard values.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	[ComVisible(true)]
	[Guid("5E706F59-268A-4555-BB6A-B159B82651BE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICustomContextProps : IContextProps {
		// use ContextPropsKeysEnum to set standard values
		void Set(int key, object obj);
		void Set(ContextPropsKeysEnum key, object obj);
	}
}
