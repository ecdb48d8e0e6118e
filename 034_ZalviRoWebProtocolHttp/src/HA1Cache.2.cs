/*
 * Caches digest HA1 values per key so that one caller calculates while others wait. GetHA1 checks
 * the key under the cache lock. A non-empty value is returned at once, and an empty string means a
 * calculation is in progress. A missing or null value is replaced by an empty placeholder before
 * getHA1 calls the calculator. getHA1 stores the result, or null on failure, sets the expiry and
 * raises OnHA1Calculated for waiting helpers.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Collections.Generic;
    using ZalviRo.Core.Collections.Generic;
    using ZalviRo.Core.Win32;

    public class HA1Cache : SynchronizedCache<HA1CacheKey, HA1CacheValue>
    {
        public event EventHandler OnHA1Calculated;

        public HA1Cache()
            : base(new HA1CacheKey.EqualityComparer())
        {
        }

        #region abstract factories
        protected virtual HA1CacheValue newHA1CacheValue(string ha1)
        {
            return new HA1CacheValue { HA1 = ha1 };
        }
        #endregion

        internal HA1CalculatedOrNotEventArgs GetHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
        {
            lock (this)
            {
                HA1CacheKey key = new HA1CacheKey(username, realm, charset, iContextProps);

                HA1CacheValue HA1Value = this[key];
                if (HA1Value != null && HA1Value.HA1 != null)
                {
                    // An empty string is the in-progress placeholder; the caller gets it back
                    // without an event and has to ask again later.
                    if (string.Empty != HA1Value.HA1)
                    {
                        if (OnHA1Calculated != null)
                        {
                            OnHA1Calculated(this, new HA1CalculatedOrNotEventArgs { HA1 = HA1Value.HA1 });
                        }

                        return new HA1CalculatedOrNotEventArgs { HA1 = HA1Value.HA1 };
                    }
                    else
                    {
                        return new HA1CalculatedOrNotEventArgs { HA1 = HA1Value.HA1 };
                    }
                }

                // Reached when the key is absent or its last calculation failed (HA1 null). The
                // placeholder is stored before the lock is released, so other callers see the
                // calculation as pending instead of starting their own.
                HA1Value = newHA1CacheValue(string.Empty);
                Kernel.OutputDebugString("*** new HA1CacheValue()" + Environment.NewLine);

                this[key] = HA1Value;
            }
            // Runs outside the lock, so a slow calculator does not hold up lookups of other keys.
            return this.getHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
        }

        private HA1CalculatedOrNotEventArgs getHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
        {
            Kernel.OutputDebugString("*** internal getHA1()" + Environment.NewLine);
            HA1CalculatedOrNotEventArgs eventArgs = null;

            HA1CacheKey key = new HA1CacheKey(username, realm, charset, iContextProps);

            HA1CacheValue HA1Value = this[key];

            try
            {
                string HA1 = iCalculateDigestHA1.GetHA1(iContextProps, username, realm, charset);

                eventArgs = new HA1CalculatedOrNotEventArgs { HA1 = HA1 };
                HA1Value.HA1 = HA1;
                this[key] = HA1Value;
                if (OnHA1Calculated != null)
                {
                    OnHA1Calculated(this, eventArgs);
                }
                return eventArgs;
            }
            catch (Exception ex)
            {
                eventArgs = new HA1CalculatedOrNotEventArgs { ex = ex };
                if (OnHA1Calculated != null)
                {
                    OnHA1Calculated(this, eventArgs);
                }

                return eventArgs;
            }
            finally
            {
                // On failure HA1 goes back to null, so the next GetHA1 for this key starts a new
                // calculation. The expiry is set in both cases; for example, timeoutInSeconds 300
                // expires the entry five minutes after the calculation ends.
                if (eventArgs.ex != null)
                {
                    HA1Value.HA1 = null;
                }
                else
                {
                    HA1Value.HA1 = eventArgs.HA1;
                }
                HA1Value.ExpireDate = DateTime.Now.AddSeconds(timeoutInSeconds);
                lock (this)
                {
                    this[key] = HA1Value;
                }

            }
        }
    }
}
