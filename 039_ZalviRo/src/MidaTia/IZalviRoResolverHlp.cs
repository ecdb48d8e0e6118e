using System.Runtime.InteropServices;

namespace MidaTia {
    /// <summary>
    /// IUnknown-only interface; its vtable order is fixed by member order, so members must not be
    /// reordered or inserted.
    /// </summary>
    [ComVisible(true)]
    [Guid("3C632E38-A570-492b-9D78-C481E9EE3C77")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IZalviRoResolverHlp {
        /// <summary>
        /// Installs the ZalviRoResolver using this path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mask"></param>
        /// <param name="assemblyNameStartString"></param>
        void InstallZalviRoResolver(string path, string mask, string assemblyNameStartString);

        /// <summary>
        /// Uninstalls any previous installed AssemblyResolver.
        /// </summary>
        void UninstallZalviRoResolver();
    }

    /// <summary>
    /// Repeats the first two members of IZalviRoResolverHlp in the same order so the vtable prefix
    /// matches, then adds options; keep that order when editing.
    /// </summary>
    [ComVisible(true)]
    [Guid("A532ECD6-4441-42C6-8E03-94AF7DBAEA87")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IZalviRoResolverHlp2 {

        /// <summary>
        /// Installs the ZalviRoResolver using this path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mask"></param>
        /// <param name="assemblyNameStartString"></param>
        void InstallZalviRoResolver(
            string path
            , string mask
            , string assemblyNameStartString
            );

        /// <summary>
        /// Uninstalls any previous installed AssemblyResolver.
        /// </summary>
        void UninstallZalviRoResolver();

        object SetOptions(ZalviRoResolverSetOptions option, object value);

        object GetOptions(ZalviRoResolverGetOptions option, object extra);

    }

    /// <summary>
    /// Empty, so GetOptions has no valid argument yet.
    /// </summary>
    public enum ZalviRoResolverGetOptions
    {
    }


}
