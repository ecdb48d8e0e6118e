/*
 * Checks Digest nonces and their nc counters against a DigestNonceHolder and registers newly
 * issued nonces in it, with optional debug traces. IsValidNonce reads nonce and nc from the parsed
 * header values, flags requests whose path maps to a physical directory, and lets the holder
 * decide. Add registers a nonce and, when lost-nc tracing is on, subscribes to the holder's merge
 * notification for it. Timeout and nonce state live in the holder, so validators built on one
 * holder share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;

using System.IO; // for testing existing directories

using System.Web;
using System.Security.Principal;

using ZalviRo.dordelix.Collections;

using ZalviRo.Core.Win32;

namespace ZalviRo.Web.Protocol.Http
{
    ///Strongly suggested hooking to the current web application
    ///object (for example the current CustomAuthenticationModule)
    public class ValidateDigestNonce : IValidateDigestNonce
    {
        #region all non static
        /// <summary>
        /// Configuration...
        /// </summary>
        /// 
        private DigestNonceHolder digestNonceHolder;

        public bool TraceNonceCreation { get; set; }

        public bool TraceNc { get; set; }
        public bool TraceLostNc { get; set; }
        /// <summary>
        /// When false, IsValidNonce tells the holder whenever the request path maps to an existing
        /// directory.
        /// </summary>
        public bool DisableIISDefaultPageHack { get; set; }

        public ValidateDigestNonce(DigestNonceHolder digestNonceHolder)
        {
            this.digestNonceHolder = digestNonceHolder;
        } // constructor(DigestNonceHolder digestNonceHolder)
        #endregion // all non static

        /// <summary>
        /// Stored in the holder, so every validator sharing it sees the same value.
        /// </summary>
        public int TimeoutInMinutes
        {
            get { return digestNonceHolder.TimeoutInMinutes; }
            set { digestNonceHolder.TimeoutInMinutes = value; }
        }

        public bool IsValidNonce(IDictionary<String, String> valsInAuthHeader)
        {
            // The indexer throws KeyNotFoundException when the header carries no nonce; a missing
            // nc is passed on as null.
            string nonce = valsInAuthHeader["nonce"];

            string nc;
            if (false == valsInAuthHeader.TryGetValue("nc", out nc))
                nc = null;

            DigestNonceHolder.NonceData nonceData;

            bool hackIISDefaultPage = false;

            if (!DisableIISDefaultPageHack)
            {
                HttpContext ctx = HttpContext.Current;

                // MapPath turns the app-relative path, e.g. "~/docs/", into a physical path;
                // Directory.Exists is true when the URL names a folder rather than a file.
                if (Directory.Exists(ctx.Server.MapPath(ctx.Request.AppRelativeCurrentExecutionFilePath)))
                    hackIISDefaultPage = true;
            }

            // The holder also hands back its stored data for the nonce, used here only in the
            // trace.
            bool result = digestNonceHolder.CheckValidNonce(nonce, nc, out nonceData, hackIISDefaultPage);

            if (TraceNc)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(new string('*', 77)); sb.Append(Environment.NewLine);
                sb.Append("IsValidNonce" + Environment.NewLine);
                sb.Append("nonce = " + nonce + Environment.NewLine);
                // Prints nc both as received and as converted by StringNC2IntNC.
                sb.Append("nc = " + nc + " = " + DigestNonceHolder.StringNC2IntNC(nc) + Environment.NewLine);
                sb.Append("=> " + result.ToString().ToUpper() + Environment.NewLine);
                sb.Append((nonceData != null ? nonceData.ToString() : "<not associated data>") + Environment.NewLine);

                Kernel.OutputDebugString(sb.ToString());
            }

            return result;
        } // IsValidNonce


        public void Add(string nonce)
        {
            // The returned data is needed to attach the lost-nc handler below.
            DigestNonceHolder.NonceData nData = digestNonceHolder.AddNonce(nonce);

            if (TraceNonceCreation)
                Kernel.OutputDebugString("*** new nonce created: " + nonce + Environment.NewLine);

            // Only nonces added while TraceLostNc is on get the handler; turning it on later
            // leaves existing nonces without it.
            if (TraceLostNc)
                nData.OnSomeNcAssumedToBeLostAndMergePerformed +=
                     new EventHandler(nonceData_OnSomeNcAssumedToBeLostAndMergePerformed);
        } // Add(string nonce)

        /// <summary>
        /// Dumps the original, removed and final interval lists; if the args have another type,
        /// only the header line is written, and a sender of another type is shown as "unspecified
        /// nonce".
        /// </summary>
        private void nonceData_OnSomeNcAssumedToBeLostAndMergePerformed(object sender, EventArgs e)
        {
            SomeNcAssumedToBeLostAndMergePerformedEvengArgs _e =
                e as SomeNcAssumedToBeLostAndMergePerformedEvengArgs;

            DigestNonceHolder.NonceData nData = sender as DigestNonceHolder.NonceData;

            StringBuilder sb = new StringBuilder();
            sb.Append(new string('*', 77)); sb.Append(Environment.NewLine);
            sb.Append("SomeNcAssumedToBeLost for " + (nData == null ? "unspecified nonce" : nData.Nonce));
            sb.Append(Environment.NewLine);
            if (_e != null)
            {
                sb.Append("ORIGINAL: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> i in _e.OriginalList)
                    sb.Append(i.ToString() + Environment.NewLine);

                sb.Append("REMOVED: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> i in _e.ToRemove)
                    sb.Append(i.ToString() + Environment.NewLine);

                sb.Append("FINAL: "); sb.Append(Environment.NewLine);
                foreach (IInterval<int, IntIntervalElement> i in _e.FinalList)
                    sb.Append(i.ToString() + Environment.NewLine);
            }

            Kernel.OutputDebugString(sb.ToString());
        } //nonceData_OnSomeNcAssumedToBeLostAndMergePerformed

        /// <summary>
        /// Same generator and argument the module uses when it has no validator.
        /// </summary>
        public string GenerateNonce()
        {
            return CalculateDigestResponse.GenerateNonce(17);        
        }

    } //------------------------------ class ValidateDigestNonce    
}
