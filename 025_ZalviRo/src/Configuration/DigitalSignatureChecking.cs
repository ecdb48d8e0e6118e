/*
 * Decides whether code running in this process is accepted, by looking for a file signed with one
 * particular code-signing certificate. CheckCallerIsSignedByZalviRo first reads an ini switch. It
 * then tries the process executable, then each distinct assembly on the managed stack, and accepts
 * on the first file that passes. A file passes when its embedded CMS signature names the expected
 * issuer and serial number, and, unless a registry DWORD turns verification off,
 * Signature.CheckSignature also returns 0. Per-file verdicts go into a static synchronized cache
 * keyed by path and stamped with the file's last write time.
 */
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Security.Cryptography.Pkcs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.Pkcs;

namespace ZalviRo.Configuration
{
    internal static class DigitalSignatureChecking
    {
        #region Additional tools

        internal class SignedAssemblyCache : SynchronizedCache<string, CacheData>
        {
            public SignedAssemblyCache() : base() {}
        }

        /// <summary>
        /// A cache entry that pairs a verdict with the last write time of the file when the verdict
        /// was made.
        /// </summary>
        internal class CacheData : ZalviRo.Core.Collections.Generic.ICacheExpiration
        {
            private string filePath;
            private DateTime lastWriteTimeUTC;
            internal bool SignedByZalviRo { get; set; }

            public bool HasExpired()
            {
                // Reports expiry as soon as the file on disk has a different last write time, so a
                // replaced or rebuilt file can be checked again.
                return new FileInfo(filePath).LastWriteTimeUtc != lastWriteTimeUTC;
            }

            internal static CacheData CreateNew(string filePath, bool signedByZalviro)
            {
                return new CacheData()
                {
                    filePath = filePath,
                    lastWriteTimeUTC = new FileInfo(filePath).LastWriteTimeUtc,
                    SignedByZalviRo = signedByZalviro
                };
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Shared by every caller and thread for the life of the process. Only CheckOneFile adds
        /// entries.
        /// </summary>
        private static SignedAssemblyCache Cache = new SignedAssemblyCache();

        /// <summary>
        /// Defaults to true, and only the static constructor can turn it off. When it is false, a
        /// file still needs the expected issuer and serial number but skips
        /// Signature.CheckSignature.
        /// </summary>
        private static bool VerifySignature = true;

        private static string DisableSignatureVerificationKey = "DisableSignatureVerification";
        #endregion

        static DigitalSignatureChecking()
        {
            // The key is opened read-only. If the key is missing, or reading the value fails for
            // any reason (for example the value does not exist), the exception is swallowed and
            // verification stays on.
            RegistryKey key = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DataSet\General\Configuration", false);
            if (key != null) {
                try
                {
                    if (key.GetValueKind(DisableSignatureVerificationKey) == RegistryValueKind.DWord)
                    {
                        int dwordVal = (int)key.GetValue(DisableSignatureVerificationKey);
                        // Only bit 0 counts. A value of 1 or 3 turns verification off, while 2
                        // leaves it on.
                        if ((dwordVal & 1) == 1)
                        {
                            VerifySignature = false;
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Check the Digital signature of the calling program.
        /// If something goes wrong :
        /// - returns false if throwOnError is false
        /// - throws a System.Security.SecurityException if throwOnError is true
        /// </summary>
        /// <param name="throwOnError">returns false is throwOnError is false, else throw the exception</param>
        /// <param name="forceCheck">check even when the checking is not enabled in the configuration</param>
        /// <returns>true if the caller is accepted, false if throwOnError is false and the caller is refused</returns>
        internal static bool CheckCallerIsSignedByZalviRo(bool throwOnError = true, bool forceCheck = false)
        {
            if (!forceCheck)
            {
                Ini ini = new Ini();
                Settings settings = new Settings();
                // Unless forceCheck is set, an ini value of 0 accepts every caller without
                // checking any file. That is also the result when the entry is absent, since 0 is
                // the default. Any non-zero value enables the checks below.
                int enableDigitalSignatureChecking = ini.GetProfileInt("general", "enableDigitalSignatureChecking", 0, settings.GetProperty("zalviro.data.ddi.aliases.filepath"));
                if (enableDigitalSignatureChecking == 0)
                {
                    return true;
                }
            }

            // The checks run one after another, and the first one that passes returns true. Only
            // when all of them fail does throwOnError decide between throwing and returning false.
            if (CheckExecutable())
            {
                return true;
            }

            if (CheckManagedCallStack())
            {
                return true;
            }

            if (CheckNativeCallStack())
            {
                return true;
            }

            if (throwOnError)
            {
                throw new SecurityException("The calling assembly is not allowed to access to the requested information.");
            }

            return false;
        }

        private static bool CheckExecutable()
        {
            try
            {
                // MainModule.FileName is the executable that started the process, which may differ
                // from the assembly making the call.
                return CheckOneFile(Process.GetCurrentProcess().MainModule.FileName);
            }
            catch (Exception)
            {
                // When loaded by a unit test execution, no exception thrown on Windows 10, but GetCurrentProcess and Modules are not accessible on Linux (https://stackoverflow.com/questions/21485179/workaround-for-using-process-modules-in-net)
                // Need to catch something to let the managed code to continue
                return false;
            }
        }

        /// <summary>
        /// Walks the current managed stack and accepts if any assembly on it, other than this one,
        /// passes CheckOneFile. One accepted file anywhere down the chain is therefore enough.
        /// </summary>
        private static bool CheckManagedCallStack()
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            var currentAssemblyFileName = currentAssembly.Location;

            var callStack = new StackTrace();
            var stackFrames = callStack.GetFrames();

            // To prevent from checking the same file several times
            var stackFilePathList = new HashSet<string>();
            foreach (StackFrame frame in stackFrames)
            {
                // Frames with no method or no reflected type give no assembly and are skipped.
                var stackAssembly = frame.GetMethod()?.ReflectedType?.Assembly;
                if (stackAssembly == null)
                {
                    continue;
                }

                var stackAssemblyFilePath = default(string);
                try
                {
                    stackAssemblyFilePath = stackAssembly.Location;
                }
                catch (Exception)
                {
                    // When pulling in certain managed libraries (.e.g System.Data) Location might throw
                }
                if (stackAssemblyFilePath != null)
                {
                    // Skips this library itself, whether matched by reference or by path. It also
                    // skips a path already tried, so each file is checked at most once per walk.
                    if (stackAssembly != currentAssembly
                        && stackAssemblyFilePath != currentAssemblyFileName
                        && !stackFilePathList.Contains(stackAssemblyFilePath))
                    {
                        stackFilePathList.Add(stackAssemblyFilePath);

                        // Here manage full callstack, not only current stack frame
                        try
                        {
                            // An exception while checking one file only skips that file, and the
                            // walk moves on to the next frame.
                            if (CheckOneFile(stackAssemblyFilePath))
                            {
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return false;
        }

        private static bool CheckNativeCallStack()
        {
            return false;
        }

        /// <summary>
        /// Returns the cached verdict when there is one. Otherwise it computes the verdict and
        /// stores it, so the effect of the registry switch is recorded in the stored verdict.
        /// </summary>
        private static bool CheckOneFile(string filePath)
        {
            var lookupData = Cache.Lookup(filePath);
            if (lookupData != null)
            {
                return lookupData.SignedByZalviRo;
            }

            // Protect against repeating checks on different thread
            bool signedByZalviRo = false;
            try
            {
                if (CheckZalviRoSignature(filePath))
                {
                    // With VerifySignature false, the issuer and serial number match alone is
                    // enough. Otherwise CheckSignature must return 0, which this code treats as a
                    // valid signature.
                    if (VerifySignature == false || Signature.CheckSignature(filePath, false) == 0)
                    {
                        // signedByZalviRo true if VerifySignature == false
                        signedByZalviRo = true;
                    }
                }
            }
            catch (Exception e)
            {
                // capture for debugging if need be
                throw e;
            }
            finally
            {
                // Runs even when the check throws, so a file whose check failed is cached as not
                // signed before the exception propagates.
                Cache.Set(filePath, CacheData.CreateNew(filePath, signedByZalviRo));
            }

            return signedByZalviRo;
        }

        /// <summary>
        /// Reads the embedded CMS signature and looks for a signer identified by issuer and serial
        /// number. A missing signature or a missing signer list gives false.
        /// </summary>
        private static bool CheckZalviRoSignature(string filePath)
        {
            var signedCms = Signature.GetSignatureInfos(filePath);
            if (signedCms == null)
            {
                return false;
            }

            if (signedCms.SignerInfos == null)
            {
                return false;
            }

            foreach (SignerInfo si in signedCms.SignerInfos)
            {
                // Signers identified any other way, such as by subject key identifier, are
                // ignored.
                if (si.SignerIdentifier.Type == SubjectIdentifierType.IssuerAndSerialNumber)
                {
                    var subjectIdentifier = si.SignerIdentifier;
                    if (subjectIdentifier != null && subjectIdentifier.Value != null && subjectIdentifier.Value is System.Security.Cryptography.Xml.X509IssuerSerial)
                    {
                        var x509IssuerSerial = subjectIdentifier.Value as System.Security.Cryptography.Xml.X509IssuerSerial?;
                        if (x509IssuerSerial != null && x509IssuerSerial.HasValue)
                        {
                            // The issuer distinguished name and the serial number are both
                            // compared as exact, case-sensitive strings, so any difference in
                            // spelling or formatting fails the match.
                            if (x509IssuerSerial.Value.IssuerName == "CN=thawte SHA256 Code Signing CA, O=\"thawte, Inc.\", C=US")
                            {
                                if (x509IssuerSerial.Value.SerialNumber == "234BE25D043CCBC683F41035E1A05394")
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
