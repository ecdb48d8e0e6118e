namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using ZalviRo.dordelix.Collections;

    /// <summary>
    /// <p>Used to track liveness nonce, nonce counter plus ease scheduled nonce removal.
    /// This is more for convenience, no actual algorithm is kept here, </p>
    /// <p>Maintain a list of valid nonces. The keys are the nonces. You can get the last time
    /// it was used (as a read only property) and the last nonce counter associated to the
    /// nonce. When checking the validity of a nonce don't forget to also check the nc</p>
    /// <p>When you want to clear old nonces you call CheckValidNonce().</p>
    /// </summary>
    public class DigestNonceHolder
    {
        /// <summary>
        /// A nonce unused for 20 minutes is dropped by the next validity check.
        /// </summary>
        public const int DefaultValidityDelayInMinutes = 20;
        public int TimeoutInMinutes { get; set; }

        private Dictionary<string, NonceData> validNonces = new Dictionary<string, NonceData>();

        private object lockObject = new object();

        public DigestNonceHolder()
        {
            this.TimeoutInMinutes = DefaultValidityDelayInMinutes;
        }

        /// <summary>
        /// Registers a new nonce or refreshes its last-used time. Adding an existing nonce keeps
        /// its nc history.
        /// </summary>
        public NonceData AddNonce(string s)
        {
            lock (lockObject)
            {
                NonceData data;

                if (this.validNonces.TryGetValue(s, out data))
                {
                    data.LastTimeUsed = DateTime.Now;
                }
                else
                {
                    var tmp = new NonceData(s) { LastTimeUsed = DateTime.Now };
                    this.validNonces.Add(s, tmp);
                    data = tmp;
                }

                return data;
            }
        }

        public void RemoveNonce(string s)
        {
            lock (lockObject)
            {
                this.validNonces.Remove(s);
            }
        }

        /// <summary>
        /// Validates a nonce with the holder's TimeoutInMinutes. See the overload that takes a
        /// delay.
        /// </summary>
        public bool CheckValidNonce(string nonce, string nc, out NonceData data, bool dontRememberNCWasUsed)
        {
            return CheckValidNonce(nonce, nc, this.TimeoutInMinutes, out data, dontRememberNCWasUsed);
        }

        /// <summary>
        /// Returns false for an unknown or expired nonce, or for an nc already seen. A null or
        /// empty nc skips the replay check but still refreshes nothing.
        /// </summary>
        public bool CheckValidNonce(string nonce, string nc, int validityDelayInMinutes, out NonceData data, bool dontRememberNCWasUsed)
        {
            data = null;
            int intnc;
            lock (lockObject)
            {
                // Expired nonces are purged first, so a stale nonce fails the lookup below.
                this.removeOld(validityDelayInMinutes);
                if (!this.validNonces.TryGetValue(nonce, out data))
                {
                    return false;
                }

                if (!(string.IsNullOrEmpty(nc)))
                {
                    // nc is hex, as in the digest header. For example, "0000000a" is 10. Non-hex
                    // text throws FormatException.
                    intnc = DigestNonceHolder.StringNC2IntNC(nc);

                    if (data.ContainsNC(intnc))
                    {
                        return false;
                    }
                    else
                    {
                        // With dontRememberNCWasUsed set, the nc is only noted as the last one
                        // used and is not recorded. The same nc then passes again.
                        data.UpdateLastUsedNCAndSetLastTimeUsed(intnc);
                        if (!dontRememberNCWasUsed)
                        {
                            data.AddUsedNC(intnc);
                        }
                    }
                }

                return true;
            }
        }

        private void removeOld(int validityDelayInMinutes)
        {
            // A delay of zero or less disables expiry.
            if (validityDelayInMinutes <= 0)
            {
                return;
            }

            // Keys are collected first because a Dictionary cannot be modified while it is
            // enumerated.
            List<string> toRemove = new List<string>();

            foreach (var kv in this.validNonces)
            {
                TimeSpan timeSpan = DateTime.Now - kv.Value.LastTimeUsed;
                if (timeSpan.TotalSeconds > validityDelayInMinutes * 60)
                {
                    toRemove.Add(kv.Key);
                }
            }

            foreach (string ns in toRemove)
            {
                this.validNonces.Remove(ns);
            }
        }

        public static int StringNC2IntNC(string nc)
        {
            return Int32.Parse(nc, NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Per-nonce state: the last nc, the last use time, and the used nc values kept as merged
        /// intervals.
        /// </summary>
        public class NonceData
        {
            public event EventHandler OnSomeNcAssumedToBeLostAndMergePerformed;

            private string nonce;
            public string Nonce { get { return this.nonce; } }
            public DateTime LastTimeUsed { get; set; }
            public int nc { get; internal set; }
            /// <summary>
            /// How far an unused nc may lag behind the highest used one before it is treated as
            /// lost and closed as used.
            /// </summary>
            public int DiffWithLastNCBeforeAssumingNCIsLost { get; set; }

            private Intervals<int, IntIntervalElement> alreadyUsedNc = new Intervals<int, IntIntervalElement>();

            public NonceData(string nonce)
            {
                this.nonce = nonce;
                DiffWithLastNCBeforeAssumingNCIsLost = 100;
            }

            internal void UpdateLastUsedNCAndSetLastTimeUsed(int nc)
            {
                this.nc = nc;
                this.LastTimeUsed = DateTime.Now;
            }

            internal bool ContainsNC(int nc)
            {
                return this.alreadyUsedNc.ContainsKey(nc);
            }

            /// <summary>
            /// Add a nonce counter to the list of possibly used ones for the nonce. A merge
            /// of possible contiguous nc will be performed.
            /// </summary>
            /// <param name="nc"></param>
            internal void AddUsedNC(int nc)
            {
                this.AddUsedNC(nc, true, true);
            }

            internal void AddUsedNC(int nc, bool merge, bool checkLost)
            {
                this.alreadyUsedNc.Add(nc, merge);
                if (checkLost)
                {
                    this.checkForLostNc();
                }
            }

            internal void Merge()
            {
                this.alreadyUsedNc.Merge();
            }

            internal void CheckForLostNc()
            {
                this.checkForLostNc();
            }

            internal int Count
            {
                get
                {
                    return this.alreadyUsedNc.Count;
                }
            }

            public override string ToString()
            {
                StringBuilder sv = new StringBuilder();
                sv.Append("NonceData:");
                sv.Append(Environment.NewLine);
                sv.Append("last used nc = ");
                sv.Append(this.nc.ToString());
                sv.Append(Environment.NewLine);
                sv.Append("LastTimeUsed = ");
                sv.Append(this.LastTimeUsed.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sv.Append(Environment.NewLine);
                sv.Append("already Used = ");
                sv.Append(Environment.NewLine);
                sv.Append(this.alreadyUsedNc.ToString());
                // More than one interval means there are gaps, that is, nc values never received.
                if (this.alreadyUsedNc.Count > 1)
                {
                    sv.Append(" *** SOME nc not used ***");
                }
                return sv.ToString();
            }

            /// <summary>
            /// This is called each time a new Nc is used/added to notice lost nc.
            /// Call this only as needed to avoid overload. In particular don't call
            /// when we loop in the intervals.
            /// <para>How it works : </para>
            /// <para>Compare the high bound of the higher interval with the last possible original
            /// nc used with nonce delta removal/preventing removal of Nc already used
            /// later, keeping it.</para>
            /// <para>ErrorZone : to removed wave differences are problematic, keep DiffWithLastNCBeforeAssumingNCIsLost high enough</para>
            /// </summary>
            private void checkForLostNc()
            {
                // Gaps that lie far enough below the highest used nc are filled as if used. For
                // example, with intervals [1-5] and [50-200] and a diff of 100, stableNcValue is
                // 100. [1-5] is removed and [50-200] becomes [1-200]. Any nc of 100 or below then
                // counts as replayed.
                if (this.alreadyUsedNc.Count == 0)
                {
                    return;
                }

                var originalList = this.alreadyUsedNc.GetSortedIntervalsList();
                IList<IInterval<int, IntIntervalElement>> toRemove = null;
                if (OnSomeNcAssumedToBeLostAndMergePerformed != null)
                {
                    // A snapshot of the intervals is copied before they are mutated. Listeners
                    // then receive the original state, and the copy is made only when there is a
                    // listener.
                    toRemove = originalList.Select(
                        (data =>
                        {
                            var low = new IntIntervalElement() { Data = data.Low.Data };
                            var high = new IntIntervalElement() { Data = data.High.Data };
                            return (IInterval<int, IntIntervalElement>)new Interval<int, IntIntervalElement>(low, high);
                        })).ToList();
                }

                var last = originalList.Last();

                if (last == null)
                {
                    return;
                }

                List<IInterval<int, IntIntervalElement>> intervalsToRemove = new List<IInterval<int, IntIntervalElement>>();
                int stableNcValue = last.High.Data - this.DiffWithLastNCBeforeAssumingNCIsLost;
                // When the highest nc is within the diff of 1, no gap is old enough to close.
                if (stableNcValue < 1)
                {
                    return;
                }
                var mergeDone = false;
                foreach (var intervalToTest in originalList)
                {
                    // Intervals that end wholly below the threshold are removed. The first
                    // interval that reaches the threshold is extended down to cover them.
                    if (intervalToTest.High.Data < stableNcValue)
                    {
                        intervalsToRemove.Add(intervalToTest);
                        mergeDone = true;
                    }
                    else
                    {
                        if (intervalToTest.IsInInterval(stableNcValue))
                        {
                            // An interval that already starts at 1 has no gap below it.
                            if (intervalToTest.Low.Data == 1)
                            {
                                break;
                            }
                            intervalToTest.Low.Data = 1;
                            mergeDone = true;
                            break;
                        }
                        else
                        {
                            // The interval starts above the threshold (one holding it is handled
                            // above), so it is extended down to 1 over the removed ones.
                            if (intervalToTest.Low.Data == stableNcValue)
                            {
                                // already at the beginning of a merged interval (from lower than
                                // its low bound new code to this one) : break
                                break;
                            }
                            intervalToTest.Low.Data = 1;
                            mergeDone = true;
                            break;
                        }
                    }
                }

                this.alreadyUsedNc.RemoveIntervals(intervalsToRemove);
                // Merging after the removal joins intervals that have become contiguous.
                this.alreadyUsedNc.Merge();

                if (mergeDone && OnSomeNcAssumedToBeLostAndMergePerformed != null)
                {
                    OnSomeNcAssumedToBeLostAndMergePerformed(this,
                        new SomeNcAssumedToBeLostAndMergePerformedEvengArgs(toRemove,
                            intervalsToRemove,
                            this.alreadyUsedNc.GetSortedIntervalsList()));
                }
            }
        }
    }
    public class SomeNcAssumedToBeLostAndMergePerformedEvengArgs : EventArgs
    {
        private IList<IInterval<int, IntIntervalElement>> originalList;
        public IList<IInterval<int, IntIntervalElement>> OriginalList { get { return this.originalList; } }

        private IList<IInterval<int, IntIntervalElement>> toRemove;
        public IList<IInterval<int, IntIntervalElement>> ToRemove { get { return this.toRemove; } }

        private IList<IInterval<int, IntIntervalElement>> finalList;
        public IList<IInterval<int, IntIntervalElement>> FinalList { get { return this.finalList; } }

        public SomeNcAssumedToBeLostAndMergePerformedEvengArgs(
            IList<IInterval<int, IntIntervalElement>> originalList,
            IList<IInterval<int, IntIntervalElement>> toRemove,
            IList<IInterval<int, IntIntervalElement>> finalList)
        {
            this.originalList = originalList;
            this.toRemove = toRemove;
            this.finalList = finalList;
        }
    }
}
