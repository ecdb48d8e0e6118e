/*
 * A size-bounded cache built on CacheWithLimits that supplies only the two hooks LimitsExceeded
 * and GetNumberOfElementsToKeep, both driven by MaxElementsInCache. MaxElementsInCache comes from
 * a static default of 50 unless a constructor or the setter gives another value. A private demo
 * region builds a three-element cache of expiring values and prints its checks to the console.
 */
using System;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
    public class CacheWithMaxElements<TKey, TValue> : CacheWithLimits<TKey, TValue>
        where TValue : ICacheExpiration, ICacheExpiration2, IComparable
    {
        #region >>Demo Code<<

        private class MyCache : CacheWithMaxElements<int, MyCacheValue> { }

        private class MyCacheValue : CacheExpiration<int, MyCacheValue>
        {
            public string Data { get; set; }
            public MyCacheValue(DateTime expirationTime) : base(expirationTime, 0) { }
            /// <summary>
            /// Prints whether the value has expired or will expire each time the check runs, then
            /// returns the base result unchanged.
            /// </summary>
            public override bool HasExpired()
            {
                bool hasExpired = base.HasExpired();
                if (hasExpired)
                    Console.WriteLine(Data + " HAS expired at " + ExpirationTime.ToLongTimeString());
                else
                    Console.WriteLine(Data + " WILL expire at " + ExpirationTime.ToLongTimeString());
                return hasExpired;
            }
            public override string ToString()
            {
                return Data;
            }
        }

        /// <summary>
        /// Prints data with its expected value and puts a row of exclamation marks in front when
        /// they differ; bools compare as text, so the expected value false matches the data
        /// "False".
        /// </summary>
        private static void WriteLine(string data, object expected)
        {
            if (data != expected.ToString())
                Console.Write("!!!!!!!!!!!!!!!!!!!! ");
            Console.WriteLine(data + " (was expecting " + expected.ToString() + ")");
        }

        public static void TestDemo()
        {

            // The initializer runs after the parameterless constructor, so the default of 50 is
            // replaced by 3.
            ICache<int, MyCacheValue> cache = new MyCache() { MaxElementsInCache = 3 };
            cache.OnValueUsed += new ValueUsedHandler<int, MyCacheValue>(cache_OnValueUsed);
            cache[1] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "ONE" };
            Console.WriteLine("ExpirationTime 1: " + cache.Lookup(1, false).ExpirationTime.ToLongTimeString());
            // The one-second sleeps give entries 1, 2 and 3 expiration times one second apart.
            System.Threading.Thread.Sleep(1000);
            cache[2] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "TWO" };
            Console.WriteLine("ExpirationTime 2: " + cache.Lookup(2, false).ExpirationTime.ToLongTimeString());
            System.Threading.Thread.Sleep(1000);
            cache[3] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "THREE" };
            Console.WriteLine("ExpirationTime 3: " + cache.Lookup(3, false).ExpirationTime.ToLongTimeString());
            System.Threading.Thread.Sleep(1000);
            Console.WriteLine("---------------------------------------------------------------");
            Console.WriteLine(DateTime.Now.ToLongTimeString());
            // Entry 2 is read before the fourth insert; the checks after it expect entry 1, not
            // entry 2, to be gone and the count to stay at 3.
            WriteLine(cache[2].Data.ToString(), "TWO");
            WriteLine(cache.Count.ToString(), 3);
            Console.WriteLine("---------------------------------------------------------------");
            cache[4] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "FOUR" };
            WriteLine((cache[2] == null).ToString(), false);
            WriteLine((cache[1] == null).ToString(), true);
            WriteLine(cache.Count.ToString(), 3);
            WriteLine((cache[4] == null).ToString(), false);
        }

        static void cache_OnValueUsed(object sender, ICacheEventArgs<int, MyCacheValue> e)
        {
            Console.WriteLine("Value USED: " + e.Value.Data.ToString());
        }

        #endregion

        private static int _defaultMaxElementsInCache = 50;
        /// <summary>
        /// Changing this affects only caches built afterwards with the parameterless constructor,
        /// which copies the static value once.
        /// </summary>
        public static int DefaultMaxConnectionInCache { get { return _defaultMaxElementsInCache; } set { _defaultMaxElementsInCache = value; } }

        public int MaxElementsInCache { get; set; }

        public CacheWithMaxElements()
        {
            MaxElementsInCache = _defaultMaxElementsInCache;
        }

        public CacheWithMaxElements(int maxElements)
        {
            MaxElementsInCache = maxElements;
        }

        protected override bool LimitsExceeded()
        {
            // The test is strictly greater than: with a maximum of 3, three entries do not exceed
            // the limit, but a fourth does.
            return Count > MaxElementsInCache;
        }

        protected override int GetNumberOfElementsToKeep()
        {
            // The maximum: with 4 entries and a maximum of 3, CacheWithLimits removes 1.
            return MaxElementsInCache;
        }

    }
}
