/*
 * Adds a keyed connection string builder to the password handling of the base class and writes the
 * user id into it as a UID entry. Each subclass creates its concrete builder in its constructor.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;
using ZalviRo.Core.Runtime.Interop;
using ZalviRo.Core.Strings;

namespace ZalviRo.Configuration.Repositories
{
    public class BuildConnectStringWithBuilder : BuildConnectString
    {
        #region Protected & Private members

        /// <summary>
        /// Set by each subclass constructor and cleared at the start of every build. It must
        /// already be set when AddUID runs.
        /// </summary>
        protected DbConnectionStringBuilder builder;

        /// <summary>
        /// Uses the same source order as GetPassword. Only the final fallback reads
        /// parameters.UserID, and a COM object that is not IDispatch yields null.
        /// </summary>
        private string GetUserId(IRepositoryParameters parameters)
        {
            string userId = null;
            if (Extra is IProvideCredentials)
            {
                userId = (Extra as IProvideCredentials).GetUserId();
            }
            else if (Extra is IProvideSecureCredentials)
            {
                userId = (Extra as IProvideSecureCredentials).GetUserId();
            }
            else if ((Options & GetConnectionStringExOptions.EnableScriptGetConnectInfo) != 0
                && Extra != null && Marshal.IsComObject(Extra))
            {
                if (Extra is IDispatch)
                {
                    object _Extra = Extra;

                    // GetConnectInfo returns a BSTR and not a Variant
                    // Microsoft.CSharp.RuntimeBinder.Binder allows only a final cast to String only if the method result is declared as dynamic
                    // hence the `as` cast below
                    userId = (_Extra as dynamic).GetConnectInfo(false);
                }
            }
            else
            {
                userId = parameters.UserID;
            }

            return userId;
        }

        protected void AddUID(IRepositoryParameters parameters)
        {
            string userId = GetUserId(parameters);
            // A null user id adds no UID key at all.
            if (userId != null)
            {
                builder.Add("UID", userId);
            }
        }
        #endregion
    }
}
