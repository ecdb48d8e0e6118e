using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Environment;
using System;
using System.Runtime.InteropServices;

namespace MidaTia {
    /// <summary>
    /// Flag values double as the option selector in SetOptions, which takes one value at a time; a
    /// combined value such as 3 falls to the default case and throws.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    [Guid("3B952785-E302-4515-A835-3CEC4956552D")]
    public enum ZalviRoResolverSetOptions
    {
        IgnoreFileNotFoundExceptions = 1
               ,
        TraceSearchedAssemblies = 2
    }

    /// <summary>
    /// Provides helper methods for a easier handling of the ZalviRoResolver
    /// </summary>
    [ComVisible(true)]
    [Guid("18549E7F-FD81-40fb-AB07-61FB6040B225")]
    [ComDefaultInterface(typeof(IZalviRoResolverHlp))]
    public class MidaTiaO : IZalviRoResolverHlp, IZalviRoResolverHlp2
    {
        /// <summary>
        /// Null until InstallZalviRoResolver runs and again after uninstall; SetOptions
        /// dereferences it, so options can only be set while a resolver is installed.
        /// </summary>
        SimpleCurrentDomainAssemblyResolver _assemblyResolver;

        /// <summary>
        /// Replaces the field without disposing a previous resolver, so call
        /// UninstallZalviRoResolver first to avoid leaving an earlier handler hooked on the
        /// domain.
        /// </summary>
        public void InstallZalviRoResolver(
            
            string path
            , string mask
            , string assemblyNameStartString
            )
        {

            // install this
            _assemblyResolver = new SimpleCurrentDomainAssemblyResolver(
                path
                , mask
                , assemblyNameStartString
                );

        }

        /// <summary>
        /// Uninstalls any previous installed AssemblyResolver.
        /// </summary>
        public void UninstallZalviRoResolver()
        {
            // Safe to call repeatedly or before any install; the null check makes a second call a
            // no-op.
            if (_assemblyResolver != null)
            {
                _assemblyResolver.Dispose();
                _assemblyResolver = null;
            }
        }


        public void Dispose()
        {
            UninstallZalviRoResolver();
        }

        /// <summary>
        /// Always returns null; the return value exists only to fit the COM interface shape.
        /// </summary>
        public object SetOptions(ZalviRoResolverSetOptions option, object value)
        {
            object retval = null;
            switch (option)
            {
                case ZalviRoResolverSetOptions.IgnoreFileNotFoundExceptions:
                    _assemblyResolver.IgnoreFileNotFoundExceptions = GetBool(option, value);
                    break;
                case ZalviRoResolverSetOptions.TraceSearchedAssemblies:
                    _assemblyResolver.TraceSearchedAssemblies = GetBool(option, value);
                    break;
                default:
                    throw new ArgumentException("Unknown (set) option [" + option.ToString() + "].");
            }
            return retval;
        }

        public object GetOptions(ZalviRoResolverGetOptions option, object extra)
        {
            object retval = null;
            // ZalviRoResolverGetOptions has no members, so every call ends in this exception.
            throw new ArgumentException("Unknown (get) option [" + option.ToString() + "].");
        }

        /// <summary>
        /// Accepts Int16 and Int32 because COM hosts often pass VARIANT_BOOL or integer flags
        /// instead of a .NET bool; any nonzero integer means true.
        /// </summary>
        static bool GetBool(ZalviRoResolverSetOptions option, object obj, bool? defaultVal = null)
        {
            bool retval;
            if (obj is System.Boolean)
            {
                retval = (bool)obj;
            }
            else if (obj is System.Int16)
            {
                retval = ((Int16)obj) != 0;
            }
            else if (obj is System.Int32)
            {
                retval = ((Int32)obj) != 0;
            }
            else
            {
                // With no default given, other types such as a string or a double are rejected
                // rather than guessed.
                if (defaultVal == null)
                {
                    throw new ArgumentException("A boolean or an integer value for [" + option.ToString() + "] was expected.");
                }
                else
                {
                    retval = (bool)defaultVal;
                }
            }
            return retval;
        }
    }
}
