/*
 * Declares COM contracts for password providers and internal requests, plus an interface whose
 * methods mirror the calls Menu and Menus make on sechlpSXHelpers. The local GCCollectionMode
 * copies the numbers of System.GCCollectionMode. Because it is declared in this namespace, it
 * takes precedence over the System type imported by using, so IProdDataInternal.Collect refers to
 * this one.
 */
using ZalviRo.Secure.ProdData.ZalviRoUserPasswordCallbackWS;
using SECHLPSXLib;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;

using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData
{
    [ComVisible(true)]
    [Guid("B4D44BBA-0B1E-4AF4-9A67-87C79374FD0E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IProvidePassword
    {
        string GetPassword(string user, int flags, object extra);

        /// <summary>
        /// Makes the same request as GetPassword but returns the result as a SecureString instead
        /// of a plain string.
        /// </summary>
        SecureString GetSecurePassword(string user, int flags, object extra);
    }

    [ComVisible(true)]
    [Guid("C7C01F09-021E-427B-8EF4-1D8F23E7D40C")]
    public enum InternalInformationIndex
    {
        Zero,
        ZalviRoUserPassword,
    }

    [ComVisible(true)]
    [Guid("E0F99C24-9A15-45FB-9C2C-8040DA718992")]
    public interface IProdDataInternal
    {
        void Collect(int maxGeneration, GCCollectionMode mode);

        object RequestInternalInformation(InternalInformationIndex internalInformationIndex, string requestId, string secret, object inputData, object helperObj, int flags, object extra);
    }

    [Serializable]
    [ComVisible(true)]
    [Guid("4C96E453-DF87-457A-9177-A147906997AA")]
    public enum GCCollectionMode
    {
        Default = 0,
        Forced = 1,
        Optimized = 2,
    }

    public interface IsechlpSXHelpers
    {
        void GetParameters(string User, string ModelFile, out object Names, out object Values);

        object GetUserGroups(string User);

        IGenericPropertiesStore GetUserProperties(string User);

        object GetSecureUserMenusEx(string UID, int Type, bool bManagePermissions);

        /// <summary>
        /// The default type of 1 matches the value Menu passes explicitly.
        /// </summary>
        object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type = 1);

        void SetSessionUserGroups(string User, object tab);

        void SetData(string key, object data);

        object GetData(string key);
    }
}
