/*
 * Holds an absolute expiration time in both local and UTC form and decides expiry against UTC. It
 * can push the expiration later when a value is used, and it orders instances by expiration time,
 * which CacheWithLimits relies on to pick entries to drop. The nested private cache and value
 * types, together with TestDemo, run a console demonstration. There, three entries due in five
 * seconds lose two, and one survives because reading it through the indexer extends its life.
 */
using System;

namespace ZalviRo.Core.Collections.Generic
{
    public class CacheExpiration<TKey, TValue> : ICacheExpiration, ICacheExpiration2, IComparable, IComparable<CacheExpiration<TKey, TValue>> where TValue : ICacheExpiration
    {
        #region Data

        /// <summary>
        /// Set only by the constructors and by the TTLInMinutes setter. NotifyValueUsed and
        /// ExpireNow leave it unchanged.
        /// </summary>
        private double _ttlInMinutes;
        /// <summary>
        /// Zero or negative disables the extension on use.
        /// </summary>
        private double _extraTTLInMinutesWhenUsed;
        #endregion Data

        #region Contruction

        public CacheExpiration(DateTime expirationTime, double extraTTLInMinutesWhenUsed = 0)
        {
            ExpirationTime = expirationTime;
            // An expiration 90 seconds ahead gives 1.5. The field is set directly so that the
            // given time is kept instead of being recomputed from now.
            _ttlInMinutes = ExpirationTime.Subtract(DateTime.Now).TotalMinutes;
            _extraTTLInMinutesWhenUsed = extraTTLInMinutesWhenUsed;
        }

        public CacheExpiration(double ttlInMinutes, double extraTTLInMinutesWhenUsed = 0)
        {
            // Goes through the setter, so the expiration becomes now plus the ttl: 30 at 10:00
            // gives 10:30.
            TTLInMinutes = ttlInMinutes;
            _extraTTLInMinutesWhenUsed = extraTTLInMinutesWhenUsed;
        }

        /// <summary>
        /// A mismatch with the text form of the expected value gets a marker prefix.
        /// </summary>
        private static void WriteLine(string data, object expected)
        {
            if(data != expected.ToString())
            {
                Console.Write("!!!!!!!!!!!!!!!!!!!! ");
            }
            Console.WriteLine(data + " (was expecting " + expected.ToString() + ")");
        }


        private class MyCache : Cache<int, MyCacheValue>
        {
            public MyCache()
                : base(null)
            {
            }
        }

        private class MyCacheValue : CacheExpiration<int, MyCacheValue>
        {
            public string Data { get; set; }

            public MyCacheValue(DateTime expirationTime)
                : base(expirationTime, 10)
            {
            }

            /// <summary>
            /// Logs on each check, and every purge checks every entry.
            /// </summary>
            public override bool HasExpired()
            {
                bool hasExpired = base.HasExpired();
                if(hasExpired)
                {
                    Console.WriteLine(Data + " HAS expired at " + ExpirationTime.ToLongTimeString());
                    return hasExpired;
                }

                Console.WriteLine(Data + " WILL expire at " + ExpirationTime.ToLongTimeString());
                return hasExpired;
            }


            public override string ToString()
            {
                return Data;
            }

        }


        /// <summary>
        /// Values 1 to 3 expire in 5 s. Lookup(key, false) reads them without extending them. At 3
        /// s, cache[2] moves value 2 to now plus 10 minutes, and Count is still 3. At 6 s, 1 and 3
        /// are past due: the purge removes them, cache[3] is null and Count is 1.
        /// </summary>
        public static void TestDemo()
        {
            ICache<int, MyCacheValue> cache = new MyCache();

            cache.OnValueUsed += new ValueUsedHandler<int, MyCacheValue>(cache_OnValueUsed);

            cache[1] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "ONE" };
            Console.WriteLine("ExpirationTime 1: " + cache.Lookup(1, false).ExpirationTime.ToLongTimeString());

            cache[2] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "TWO" };
            Console.WriteLine("ExpirationTime 2: " + cache.Lookup(2, false).ExpirationTime.ToLongTimeString());

            cache[3] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "THREE" };
            Console.WriteLine("ExpirationTime 3: " + cache.Lookup(3, false).ExpirationTime.ToLongTimeString());


            Console.WriteLine(DateTime.Now.ToLongTimeString());

            Console.WriteLine("sleep 3000");            
            System.Threading.Thread.Sleep(3000);
            Console.WriteLine("---------------------------------------------------------------");

            Console.WriteLine(DateTime.Now.ToLongTimeString());            
            WriteLine(cache[2].Data.ToString(), "TWO");
            WriteLine(cache.Count.ToString(), 3);            

            Console.WriteLine("sleep 3000");
            System.Threading.Thread.Sleep(3000);
            Console.WriteLine("---------------------------------------------------------------");

            Console.WriteLine(DateTime.Now.ToLongTimeString());
            WriteLine((cache[2] == null).ToString(), false);
            WriteLine((cache[3] == null).ToString(), true);            
            WriteLine(cache.Count.ToString(), 1);            
        }


        private static void cache_OnValueUsed(object sender, ICacheEventArgs<int, MyCacheValue> e)
        {
            Console.WriteLine("Value USED: " + e.Value.Data.ToString());
        }

        #endregion Contruction

        #region Properties

        /// <summary>
        /// The getter returns the stored span, not the remaining time (ExpiresIn gives that). The
        /// setter restarts the clock from now.
        /// </summary>
        public double TTLInMinutes
        {
            get
            {
                return _ttlInMinutes;
            }
            set
            {
                _ttlInMinutes = value;
                ExpirationTime = DateTime.Now.AddMinutes(_ttlInMinutes);
            }
        }

        public DateTime ExpirationTime
        {
            get
            {
                return _expirationTime;
            }
            set
            {
                // Each setter updates the other form, so both name the same instant.
                _expirationTime = value;
                _expirationTimeUTC = value.ToUniversalTime();
            }
        }

        public DateTime ExpirationTimeUTC
        {
            get
            {
                return _expirationTimeUTC;
            }
            set
            {
                _expirationTimeUTC = value;
                _expirationTime = value.ToLocalTime();
            }
        }

        private DateTime _expirationTime;
        private DateTime _expirationTimeUTC;

        /// <summary>
        /// Negative once the expiration has passed.
        /// </summary>
        public TimeSpan ExpiresIn
        {
            get
            {
                return _expirationTime.Subtract(DateTime.Now);
            }
        }

        #endregion Properties

        #region Methods

        public virtual bool HasExpired()
        {
            // Comparing in UTC keeps local clock shifts, such as daylight saving changes, from
            // moving the result.
            return DateTime.UtcNow >= ExpirationTimeUTC;
        }

        public void NotifyValueUsed()
        {
            // The expiration only ever moves later. With 10 extra minutes and 3 minutes left, it
            // moves to now plus 10. With 15 minutes left, nothing changes.
            if(_extraTTLInMinutesWhenUsed > 0)
            {
                DateTime newExpiration = DateTime.Now.AddMinutes(_extraTTLInMinutesWhenUsed);
                if(newExpiration > ExpirationTime)
                {
                    ExpirationTime = newExpiration;
                }
            }
        }

        public void ExpireNow()
        {
            // Because HasExpired uses >=, the value counts as expired from here on and goes at the
            // next purge.
            ExpirationTime = DateTime.Now;
        }

        public virtual int CompareTo(object obj)
        {
            // An object that isn't a CacheExpiration becomes null and falls into the null case.
            var other = obj as CacheExpiration<TKey, TValue>;
            return CompareTo(other);
        }

        public int CompareTo(CacheExpiration<TKey, TValue> other)
        {
            if(ReferenceEquals(this, other))
            {
                return 0;
            }

            if(other == null)
            {
                // A negative result sorts this instance before null.
                return Int32.MinValue;
            }

            // The earlier expiration sorts first.
            return ExpirationTime.CompareTo(other.ExpirationTime);
        }

        #endregion Methods
    }
}
