/*
 * Declares the contracts and keys for HTTP authentication: password checks and MD5 hashing,
 * integer-keyed context property bags, password providers, digest HA1 and response calculators,
 * and authenticators. The digest types nest by property: an ICalculateDigestResponse holds an
 * ICalculateDigestHA1, which in turn holds an IProvidePassword. Context, header and password
 * provider are handed together to Authenticate and CalculateResponse. Most of these types carry
 * fixed GUIDs and dual interface attributes, so COM clients can bind to them.
 */
namespace ZalviRo.Web.Protocol.Http {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Integer keys for IContextProps.GetProp; the built-in keys are 1 and 2, and custom keys start
    /// at FirstCustom (10000), far above them, so they cannot clash.
    /// </summary>
    [ComVisible(true), Guid("5F07B8E9-358D-4d67-B7CA-7BE70A2F5866")]
    public enum ContextPropsKeysEnum {
        Browser = 1,
        HttpMethod = 2,
        FirstCustom = 10000
    }

    public interface IAuthenticateTools {
        bool CheckUserPassword(string username, string password);
        /// <summary>
        /// The flags and extra overloads pass extra options through; the shorter overloads have no
        /// such arguments.
        /// </summary>
        bool CheckUserPassword(string username, string password, int flags, object extra);
        bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword);
        bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra);
        string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags);
        string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);

        /// <summary>
        /// The format overloads combine username and password with a format string before hashing;
        /// the hashFlags value selects the text encoding from AuthenticateToolsHashFlagsEnum.
        /// </summary>
        string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags);
        string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);
        string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags);
        string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);
        /// <summary>
        /// This overload carries a second flags and extra pair that match
        /// IProvidePassword.GetPassword(user, flags, extra), kept apart from the hashing flags.
        /// </summary>
        string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra, int iProvidePassordFlags, object iProvidePassordExtra);
    }

    #region new interface for CSharp

    [ComVisible(true),
    Guid("DB7ED210-CDBE-41ce-8ED5-9917734D1342"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IContextProps {
        /// <summary>
        /// Takes a plain int, so both ContextPropsKeysEnum values and caller-defined keys from
        /// FirstCustom up can be looked up.
        /// </summary>
        object GetProp(int key);
    }

    [ComVisible(true),
        Guid("090DF23E-34B9-4658-835B-8C027938E152"),
        InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IProvidePassword {
        string GetPassword(string user, int flags, object extra);
    }

    [ComVisible(true),
    Guid("9F40328F-AF19-469e-910A-1BEB67C393AF"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface ICalculateDigestHA1 {
        IProvidePassword PasswordProvider { get; set; }
        /// <summary>
        /// HA1 depends on username, realm and charset, and PasswordProvider supplies the password
        /// behind it; the HA1 property exposes the value separately from this call.
        /// </summary>
        string GetHA1(IContextProps iContextProps, string username, string realm, string charset);
        string HA1 { get; }
    }

    public interface ICalculateDigestResponse {
        ICalculateDigestHA1 CalculateDigestHA1 { get; set; }
        string CalculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword);
        string HA1 { get; }
    }

    [ComVisible(true),
    Guid("3D8EC0D5-6843-45fe-A279-CDB65101A247"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IZalviRoWebProtocollHttpAuthenticate {
        string UserName { get; }
        string Password { get; }
        bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword);
    }

    [ComVisible(true),
        Guid("5E706F59-268A-4555-BB6A-B159B82651BE"),
        InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface ICustomContextProps : IContextProps {
        /// <summary>
        /// Both Set overloads address one key space, because an enum value casts to the same int
        /// key.
        /// </summary>
        void Set(int key, object obj);
        void Set(ContextPropsKeysEnum key, object obj);
    }

    [ComVisible(true),
        Guid("6884C236-8F91-422a-BDEF-97CD29616DFB"),
        InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IDigestAuthenticate : IAuthenticate, IZalviRoWebProtocollHttpAuthenticate {
        bool AuthRequired { get; set; }
        string HA1 { get; }
    }

    public interface IValidateUsernamePassword {
        bool Validate(string username, string password);
    }

    #endregion
}
