/*
 * Tracks issued digest nonces and, for each one, the nonce-count values already accepted, so a
 * request that reuses a nonce with a spent count is rejected. AddNonce registers or refreshes a
 * nonce. CheckValidNonce first purges nonces left idle past the timeout, then checks and records
 * the count. RemoveNonce drops a nonce. All access to the nonce dictionary goes through one lock
 * object. Each NonceData keeps accepted counts as merged integer intervals. Once the highest count
 * moves far enough ahead, it folds older gaps away and raises an event with the interval lists
 * from before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;

using ZalviRo.Core.Collections.Generic;
using System.Globalization;

namespace ZalviRo.Web.Protocol.Http
{
	public class DigestNonceHolder
	{
		/// <summary>
		/// Minutes a nonce may stay unused before removeOld drops it; 20 gives 1200 seconds.
		/// </summary>
		public const int DefaultValidityDelayInMinutes = 20;

		public int TimeoutInMinutes { get; set; }

		public DigestNonceHolder()
		{
			this.TimeoutInMinutes = DefaultValidityDelayInMinutes;
		}

		#region nonce
		/// <summary>
		/// Keyed by the nonce string, and read or written only inside lock (lockObject).
		/// </summary>
		Dictionary<string, NonceData> validNonces = new Dictionary<string, NonceData>();
		object lockObject = new object();

		public class NonceData
		{
			string nonce;

			public event EventHandler OnSomeNcAssumedToBeLostAndMergePerformed;

			public NonceData(string nonce)
			{
				this.nonce = nonce;
				// With the default of 100, gaps in the used counts stay open only while they lie
				// within 100 of the highest recorded count.
				this.DiffWithLastNCBeforeAssumingNCIsLost = 100;
			}

			public string Nonce { get { return this.nonce; } }

			public DateTime LastTimeUsed { get; set; }
			public int nc { get; internal set; }
			public int DiffWithLastNCBeforeAssumingNCIsLost { get; set; }

			/// <summary>
			/// Accepted counts are stored as intervals, so a run such as 1,2,3,4 is one entry; a
			/// Count above 1 means holes remain.
			/// </summary>
			Intervals<int, IntIntervalElement> alreadyUsedNc = new Intervals<int, IntIntervalElement>();

			/// <summary>
			/// Records the latest count and the time without adding the count to the used set;
			/// AddUsedNC does that.
			/// </summary>
			internal void UpdateLastUsedNCAndSetLastTimeUsed(int nc)
			{
				this.nc = nc;
				this.LastTimeUsed = DateTime.Now;
			}

			internal bool ContainsNC(int nc)
			{
				return alreadyUsedNc.ContainsKey(nc);
			}

			internal void AddUsedNC(int nc)
			{
				AddUsedNC(nc, true, true);
			}

			/// <summary>
			/// merge is passed to the interval set's Add, and checkLost runs the gap folding right
			/// after the insert.
			/// </summary>
			internal void AddUsedNC(int nc, bool merge, bool checkLost)
			{
				alreadyUsedNc.Add(nc, merge);

				if (checkLost)
				{
					checkForLostNc();
				}
			}

			internal void Merge()
			{
				alreadyUsedNc.Merge();
			}

			internal void CheckForLostNc()
			{
				checkForLostNc();
			}

			internal int Count
			{
				get
				{
					return alreadyUsedNc.Count;
				}
			}

			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.Append("NonceData:");
				sb.Append(Environment.NewLine);
				sb.Append("last used nc = ");
				sb.Append(this.nc.ToString());
				sb.Append(Environment.NewLine);
				sb.Append("LastTimeUsed = ");
				sb.Append(this.LastTimeUsed.ToString("yyyy-MM-dd HH:mm:ss.fff"));
				sb.Append(Environment.NewLine);
				sb.Append("already Used = ");
				sb.Append(Environment.NewLine);
				sb.Append(alreadyUsedNc.ToString());

				// More than one interval means some counts between them were never received.
				if (alreadyUsedNc.Count > 1)
				{
					sb.Append(" *** SOME nc not used ***");
				}

				return sb.ToString();
			}

			/// <summary>
			/// Treats counts more than DiffWithLastNCBeforeAssumingNCIsLost below the highest one
			/// as used. Example with the default of 100: intervals [1-5] and [8-130] give limit 30.
			/// [1-5] ends below 30 and is removed. [8-130] contains 30, so its low end becomes 1.
			/// After Merge only [1-130] remains, so a late count of 6 or 7 is now refused.
			/// </summary>
			private void checkForLostNc()
			{
				if (alreadyUsedNc.Count == 0) { return; }

				#region copy list and convertion for finalyl remove the right items from the list
				var originalList = alreadyUsedNc.GetSortedIntervalsList();

				IList<IInterval<int, IntIntervalElement>> originalListForEvent = null;

				// Copies each bound into new elements because the loop below edits Low in place,
				// and the event must report the list as it was before.
				if (OnSomeNcAssumedToBeLostAndMergePerformed != null)
				{
					originalListForEvent = originalList.Select(data =>
					{
						return (IInterval<int, IntIntervalElement>)new Interval<int, IntIntervalElement>(new IntIntervalElement() { Data = data.Low.Data }, new IntIntervalElement() { Data = data.High.Data });
					}).ToList();
				}
				#endregion

				IInterval<int, IntIntervalElement> lastIntervalInList = originalList.Last();

				if (lastIntervalInList == null) { return; }

				List<IInterval<int, IntIntervalElement>> toRemove = new List<IInterval<int, IntIntervalElement>>();

				int limit = lastIntervalInList.High.Data - DiffWithLastNCBeforeAssumingNCIsLost;

				// Nothing is folded until the highest count exceeds the gap; with the default of
				// 100, a highest count of 100 gives limit 0 and returns.
				if (limit < 1) { return; }

				bool performedMerge = false;

				// Walks upward: whole intervals ending below limit are queued for removal, and the
				// first interval reaching limit is extended down, which ends the loop.
				foreach (var interv in originalList) // from lowest
				{
					if (interv.High.Data < limit)
					{
						toRemove.Add(interv);
						performedMerge = true;
					}
					else
					{
						if (interv.IsInInterval(limit))
						{
							if (interv.Low.Data == 1) { break; } // we can not merge more than this interval ! ex nc goes from 1 to 70 => you can not merge => get out

							interv.Low.Data = 1;
							performedMerge = true;
							break;
						}

						if (interv.Low.Data == limit) { break; } // we can not merge more than this interval! ex nc goes from 10 to 70 and limit is 10 => we merge nothing

						// The interval starts above limit, e.g. [40-130] with limit 30 after [1-5]
						// was queued: its low end moves down to 30.
						interv.Low.Data = limit; // there is some potential hole
						performedMerge = true;
						break;
					}
				}

				alreadyUsedNc.RemoveIntervals(toRemove);
				alreadyUsedNc.Merge();

				// Raised only when an interval was removed or widened.
				if (performedMerge && OnSomeNcAssumedToBeLostAndMergePerformed != null)
				{
					OnSomeNcAssumedToBeLostAndMergePerformed(this, new SomeNcAssumedToBeLostAndMergePerformedEvengArgs(originalListForEvent, toRemove, alreadyUsedNc.GetSortedIntervalsList()));
				}
			}
		}

		/// <summary>
		/// A known nonce only gets its LastTimeUsed refreshed and keeps its count history; a new
		/// one starts with no used counts.
		/// </summary>
		public NonceData AddNonce(string s)
		{
			lock (lockObject)
			{
				NonceData nonceData;
				if (validNonces.TryGetValue(s, out nonceData))
				{
					nonceData.LastTimeUsed = DateTime.Now;
					return nonceData;
				}
				var data = new NonceData(s) { LastTimeUsed = DateTime.Now };
				validNonces.Add(s, data);

				return data;
			}
		}

		public void RemoveNonce(string s)
		{
			lock (lockObject)
			{
				validNonces.Remove(s);
			}
		}

		public bool CheckValidNonce(string nonce, string nc, out NonceData data, bool dontRememberNCWasUsed)
		{
			return CheckValidNonce(nonce, nc, TimeoutInMinutes, out data, dontRememberNCWasUsed);
		}

		/// <summary>
		/// Returns false for an unknown or expired nonce, or for a count already recorded. A null
		/// or empty nc passes with no count check and does not refresh LastTimeUsed. With
		/// dontRememberNCWasUsed set, the count is accepted and becomes nc but is not stored, so
		/// the same count passes again.
		/// </summary>
		public bool CheckValidNonce(string nonce, string nc, int validityDelayInMinutes, out NonceData data, bool dontRememberNCWasUsed)
		{
			data = null;

			lock (lockObject)
			{
				// Expiry runs first, so a nonce idle past the delay fails as unknown.
				removeOld(validityDelayInMinutes);

				if (!validNonces.TryGetValue(nonce, out data))
				{
					return false;
				}

				if (!String.IsNullOrEmpty(nc))
				{
					var iNc = StringNC2IntNC(nc);

					if (data.ContainsNC(iNc)) { return false; }

					// ok valid, lastsest nc used, and store nc for future try with an other ws server
					data.UpdateLastUsedNCAndSetLastTimeUsed(iNc);

					if (!dontRememberNCWasUsed)
					{
						data.AddUsedNC(iNc);
					}
				}

				return true;
			}
		}

		/// <summary>
		/// A delay of zero or less disables expiry. Keys are gathered first because removing
		/// entries while enumerating a Dictionary throws.
		/// </summary>
		private void removeOld(int validityDelayInMinutes)
		{
			if (validityDelayInMinutes <= 0) { return; }

			var l = new List<string>();

			foreach (var kvp in validNonces)
			{
				// in seconds
				if ((DateTime.Now - kvp.Value.LastTimeUsed).TotalSeconds > validityDelayInMinutes * 60)
				{
					l.Add(kvp.Key);
				}
			}

			foreach (var nonce in l)
			{
				validNonces.Remove(nonce);
			}
		}

		/// <summary>
		/// The count is hexadecimal text, e.g. "0000000a" gives 10. Non-hex text makes Int32.Parse
		/// throw FormatException, and "ffffffff" parses to -1.
		/// </summary>
		public static int StringNC2IntNC(string nc)
		{
			return Int32.Parse(nc, NumberStyles.AllowHexSpecifier);
		}
		#endregion
	}

	/// <summary>
	/// Carries the interval lists from one gap folding: the copy taken before, the intervals
	/// removed, and the list after Merge.
	/// </summary>
	public class SomeNcAssumedToBeLostAndMergePerformedEvengArgs : EventArgs
	{
		IList<IInterval<int, IntIntervalElement>> originalList;
		IList<IInterval<int, IntIntervalElement>> toRemove;
		IList<IInterval<int, IntIntervalElement>> finalList;

		public IList<IInterval<int, IntIntervalElement>> OriginalList
		{
			get { return this.originalList; }
		}

		public IList<IInterval<int, IntIntervalElement>> ToRemove
		{
			get { return this.toRemove; }
		}

		public IList<IInterval<int, IntIntervalElement>> FinalList
		{
			get { return this.finalList; }
		}

		public SomeNcAssumedToBeLostAndMergePerformedEvengArgs(IList<IInterval<int, IntIntervalElement>> originalList, IList<IInterval<int, IntIntervalElement>> toRemove, IList<IInterval<int, IntIntervalElement>> finalList)
		{
			this.originalList = originalList;
			this.toRemove = toRemove;
			this.finalList = finalList;
		}
	}
}
