/*
 * Caches digest HA1 values per user, realm, charset and browser, and lets one caller compute a
 * missing value while others see it as pending. An entry's HA1 acts as its state: an empty string
 * while a computation runs, the computed value once done, and null after a failed computation so
 * the next call recomputes. GetHA1 decides under the lock. getHA1 then calls the calculator
 * outside the lock and stores the result with an expiry. OnHA1Calculated fires for cached hits and
 * for each finished computation.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;


using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Win32;

namespace ZalviRo.Web.Protocol.Http
{
	public class HA1Cache : SynchronizedCache<HA1CacheKey, HA1CacheValue>
	{
		public event EventHandler OnHA1Calculated;

		public HA1Cache() : base(new HA1CacheKey.EqualityComparer()) { }

		protected virtual HA1CacheValue newHA1CacheValue(string ha1)
		{
			return new HA1CacheValue() { HA1 = ha1 };
		}

		internal HA1CalculatedOrNotEventArgs GetHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
		{
			lock (this)
			{
				HA1CacheKey key = new HA1CacheKey(username, realm, charset, iContextProps);
				HA1CacheValue hA1CacheValue = this[key];

				if (hA1CacheValue != null && hA1CacheValue.HA1 != null)
				{
					// An empty string marks a computation in progress; it is returned without
					// raising the event so the caller can wait and ask again.
					if (String.Empty != hA1CacheValue.HA1)
					{
						if (OnHA1Calculated != null)
						{
							OnHA1Calculated(this, new HA1CalculatedOrNotEventArgs()
							{
								HA1 = hA1CacheValue.HA1
							});
						}

						return new HA1CalculatedOrNotEventArgs()
						{
							HA1 = (hA1CacheValue.HA1)
						};
					}

					return new HA1CalculatedOrNotEventArgs()
					{
						HA1 = (hA1CacheValue.HA1)
					};
				}

				// The placeholder is stored before the lock is released, so a second caller for
				// the same key sees pending instead of starting its own calculation.
				hA1CacheValue = newHA1CacheValue(String.Empty);
				Kernel.OutputDebugString("*** new HA1CacheValue()" + Environment.NewLine);

				this[key] = hA1CacheValue;
				// by setting the caches like that, we can allow parallezing this whole code :
				// multiple threads can be calculting a HA1 for a same user at the same time
				// (see getHA1 done after releaseing the lock here)
			}

			return getHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
		}

		private HA1CalculatedOrNotEventArgs getHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
		{
			Kernel.OutputDebugString("*** internal getHA1()" + Environment.NewLine);

			HA1CalculatedOrNotEventArgs args = null;
			HA1CacheKey key = new HA1CacheKey(username, realm, charset, iContextProps);
			HA1CacheValue hA1CacheValue = this[key];
			try
			{
				// Runs without the lock, so other keys stay usable while the calculator works.
				string HA1 = iCalculateDigestHA1.GetHA1(iContextProps, username, realm, charset);
				args = new HA1CalculatedOrNotEventArgs()
				{
					HA1 = HA1
				};

				hA1CacheValue.HA1 = HA1;
				this[key] = hA1CacheValue;

				if (OnHA1Calculated != null)
				{
					OnHA1Calculated(this, args);
				}

				return args;
			}
			catch (Exception exx)
			{
				args = new HA1CalculatedOrNotEventArgs()
				{
					ex = exx
				};

				if (OnHA1Calculated != null)
				{
					OnHA1Calculated(this, args);
				}

				return args;
			}
			finally
			{
				// A failure leaves HA1 null rather than empty, so waiting callers stop and the
				// next GetHA1 recomputes. The expiry is timeoutInSeconds from now, e.g. 300 gives
				// five minutes.
				if (args.ex != null)
				{
					hA1CacheValue.HA1 = null;
				}
				else
				{
					hA1CacheValue.HA1 = args.HA1;
				}

				hA1CacheValue.ExpireDate = DateTime.Now.AddSeconds(timeoutInSeconds);
				lock (this)
				{
					this[key] = hA1CacheValue;
				}
			}
		}
	}
	



}
