/*
 * Checks digest-authentication nonces through a DigestNonceHolder passed to the constructor and
 * can write trace text with OutputDebugString. IsValidNonce takes nonce and the optional nc from
 * the parsed header. It also flags whether the request path maps to a directory on disk, then asks
 * the holder. Add registers a nonce with the holder. If TraceLostNc is set at that moment, Add
 * also hooks a logging handler to that nonce's merge event. Trace flags are read on each call, so
 * changing them affects only later calls.
 */
namespace ZalviRo.Web.Protocol.Http {
    using System;
    using System.Collections.Generic;
    using Win32 = ZalviRo.Core.Win32;
    using System.Web;
    using ZalviRo.Core.Collections.Generic;
    using System.IO;
    public enum AuthenticateExceptionEnum {
        Zero,
        Generic,
        QopEqualAuthExpected,
        InvalidHashFlagForMD5,
        NoIValidateDigestOnce,
        FirstCustom = 1000
    }

    public class ValidateDigestNonce: IValidateDigestNonce {
        /// <summary>
        /// The caller supplies the holder, and several wrappers may share it, as
        /// ValidateDigestNonceStatic does.
        /// </summary>
        DigestNonceHolder digestNonceHolder;
        public bool TraceNonceCreation { get; set; }
        public bool TraceNc { get; set; }
        public bool TraceLostNc { get; set; }
        public bool DisableIISDefaultPageHack { get; set; }

        public ValidateDigestNonce(DigestNonceHolder digestNonceHolder) {
            this.digestNonceHolder = digestNonceHolder;
        }

        #region IValidateDigestNonce Members

        /// <summary>
        /// Forwards to the holder, so setting it changes the timeout for every user of the same
        /// holder.
        /// </summary>
        public int TimeoutInMinutes {
            get {
                return digestNonceHolder.TimeoutInMinutes;
            }
            set {
                digestNonceHolder.TimeoutInMinutes = value;
            }
        }

        public bool IsValidNonce(IDictionary<string, string> valsInAuthHeader) {
            DigestNonceHolder.NonceData nonceData;
            // The indexer throws when the header has no nonce, while nc is optional and stays null
            // if absent.
            string nonce = valsInAuthHeader["nonce"];
            string nc;
            if(!valsInAuthHeader.TryGetValue("nc", out nc)) {
                nc = null;
            }
            bool iisDefaultPageHack = false;
            // When the hack is enabled, this must run inside an ASP.NET request, because
            // HttpContext.Current is used without a null check.
            if (!DisableIISDefaultPageHack) {
                var context = System.Web.HttpContext.Current;
                // Maps the app-relative path to a physical path; a request for "~/docs/" that
                // resolves to an existing folder sets the flag passed to the holder.
                var fullFileName = context.Server.MapPath(context.Request.AppRelativeCurrentExecutionFilePath);
                if (System.IO.Directory.Exists(fullFileName)) {
                    iisDefaultPageHack = true;
                }
            }
            // nonceData can come back null, which the trace below shows as no associated data.
            bool valid = digestNonceHolder.CheckValidNonce(nonce, nc, out nonceData, iisDefaultPageHack);
            if (TraceNc) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(new string('*', 77)); sb.Append(Environment.NewLine);
                sb.Append("IsValidNonce"); sb.Append(Environment.NewLine);
                sb.Append("nonce = " + nonce); sb.Append(Environment.NewLine);
                sb.Append("nc = " + nc + " = " + DigestNonceHolder.StringNC2IntNC(nc).ToString()); sb.Append(Environment.NewLine);
                sb.Append("=> " + valid.ToString().ToUpper()); sb.Append(Environment.NewLine);
                sb.Append(nonceData != null ? nonceData.ToString() : "<not associated data>"); sb.Append(Environment.NewLine);
                // OutputDebugString text is only visible to an attached debugger or a debug-output
                // viewer.
                Win32.Kernel.OutputDebugString(sb.ToString());
            }
            return valid;
        }

        public void Add(string nonce) {
            DigestNonceHolder.NonceData nonceData = digestNonceHolder.AddNonce(nonce);
            if (TraceNonceCreation) {
                Win32.Kernel.OutputDebugString("*** new nonce created: " + nonce + Environment.NewLine);
            }
            if (TraceLostNc) {
                // Only nonces added while TraceLostNc is true get the handler, and the handler is
                // never removed.
                nonceData.OnSomeNcAssumedToBeLostAndMergePerformed += new EventHandler(nonceData_OnSomeNcAssumedToBeLostAndMergePerformed);
            }
        }

        void nonceData_OnSomeNcAssumedToBeLostAndMergePerformed(object sender, EventArgs e) {
            // Both "as" casts tolerate other types: a null sender prints a generic label, and null
            // args skip the three interval lists.
            SomeNcAssumedToBeLostAndMergePerformedEvengArgs args = e as SomeNcAssumedToBeLostAndMergePerformedEvengArgs;
            DigestNonceHolder.NonceData nonceData = sender as DigestNonceHolder.NonceData;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(new string('*', 77)); sb.Append(Environment.NewLine);
            sb.Append("SomeNcAssumedToBeLost for " + (nonceData == null ? "unspecified nonce" : nonceData.Nonce)); sb.Append(Environment.NewLine);
            if (args != null) {
                sb.Append("ORIGINAL: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> interval in args.OriginalList) {
                    sb.Append(interval.ToString() + Environment.NewLine);
                }
                sb.Append("REMOVED: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> interval in args.ToRemove) {
                    sb.Append(interval.ToString() + Environment.NewLine);
                }
                sb.Append("FINAL: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> interval in args.FinalList) {
                    sb.Append(interval.ToString() + Environment.NewLine);
                }
            }
            Win32.Kernel.OutputDebugString(sb.ToString());
        }

        public string GenerateNonce() {
            // The nonce is only generated here and is not passed to Add, so the caller must
            // register it for it to be known to the holder.
            string nonce = CalculateDigestResponse.GenerateNonce(17);
            return nonce;
        }

        #endregion
    }
}
