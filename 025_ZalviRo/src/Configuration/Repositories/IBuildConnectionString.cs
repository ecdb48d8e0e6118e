using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Configuration.Repositories
{

    /// <summary>
    /// This interface exposes a method to build a connection string 
    /// based on a ConnectionParameters object.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E75EB80-79A6-4DC7-9403-0894E45AEF3C")]
    public interface IBuildConnectionString
    {
        /// <summary>
        /// Three forms of the same operation. The ref overload and the SecureString overload give
        /// COM clients a way to get the result without relying on return-value string marshalling.
        /// </summary>
        string BuildConnectionString(IRepositoryParameters parameters);
        void BuildConnectionString(IRepositoryParameters parameters, ref string ret);
        SecureString BuildConnectionSecureString(IRepositoryParameters parameters);
    }
} // namespace ZalviRo.Configuration.Repositories
