/*
 * Caps a cache by element count: LimitsExceeded reports when Count passes MaxElementsInCache, and
 * GetNumberOfElementsToKeep returns that same cap to the SynchronizedCacheWithLimits base. The cap
 * comes from a constructor argument or else from a static default read during construction. A
 * nested demo, built on a separate CacheWithMaxElements of console-logging values, inserts four
 * entries a second apart into a three-element cache and prints each result beside the expected
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZalviRo.Core.Collections.Generic
{
    public class SynchronizedCacheWithMaxElements<TKey, TValue> : SynchronizedCacheWithLimits<TKey, TValue>, IDisposable where TValue : ICacheExpiration, ICacheExpiration2, IComparable
    {
        private class MyCache : CacheWithMaxElements<int, MyCacheValue>
        {
        }

        private class MyCacheValue : CacheExpiration<int, MyCacheValue>
        {
            public string Data { get; set; }

            public MyCacheValue(DateTime expirationTime) : base(expirationTime, 0)
            {                
            }

            /// <summary>
            /// Keeps the base result and only adds a console line, so every expiry check the cache
            /// makes shows in the output.
            /// </summary>
            public override bool HasExpired()
            {
                bool expired = base.HasExpired();

                if (expired)
                {
                    Console.WriteLine(Data + " HAS expired at " + ExpirationTime.ToLongTimeString());
                }
                else
                {
                    Console.WriteLine(Data + " WILL expire at " + ExpirationTime.ToLongTimeString());
                }

                return expired;
            }

            public override string ToString()
            {
                return Data;
            }
        }

        /// <summary>
        /// Compares the text of both sides, so a bool prints and matches as True or False; a
        /// mismatch is prefixed with exclamation marks.
        /// </summary>
        private static void WriteLine(string data, object expected)
        {
            if (data != expected.ToString())
            {
                Console.Write("!!!!!!!!!!!!!!!!!!!! ");
            }
            Console.WriteLine(data + " (was expecting " + expected.ToString() + ")");
        }

        /// <summary>
        /// Values expire five seconds after insertion and inserts are a second apart, so at the
        /// check block about three seconds have passed and nothing has expired yet.
        /// </summary>
        public static void TestDemo()
        {
            var cache = new MyCache { MaxElementsInCache = 3 };

            cache.OnValueUsed += cache_OnValueUsed;

            cache[1] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "ONE" };

            Console.WriteLine("ExpirationTime 1: " + cache.Lookup(1, false).ExpirationTime.ToLongTimeString());
            Thread.Sleep(1000);

            cache[2] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "TWO" };

            Console.WriteLine("ExpirationTime 2: " + cache.Lookup(2, false).ExpirationTime.ToLongTimeString());
            Thread.Sleep(1000);

            cache[3] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "THREE" };
            
            Console.WriteLine("ExpirationTime 3: " + cache.Lookup(3, false).ExpirationTime.ToLongTimeString());
            Thread.Sleep(1000);

            Console.WriteLine("---------------------------------------------------------------");            
            Console.WriteLine(DateTime.Now.ToLongTimeString());
            // Reads key 2 before the fourth insert; the later checks expect key 2 kept and key 1
            // gone, a difference that lines up with this read.
            WriteLine(cache[2].Data.ToString(), "TWO");            
            WriteLine(cache.Count.ToString(), 3);
            Console.WriteLine("---------------------------------------------------------------");

            cache[4] = new MyCacheValue(DateTime.Now.AddSeconds(5)) { Data = "FOUR" };

            // Result should be FALSE
            WriteLine((cache[2] == null).ToString(), false);

            // Result should be TRUE
            WriteLine((cache[1] == null).ToString(), true);
            WriteLine(cache.Count.ToString(), 3);

            // Result should be FALSE
            WriteLine((cache[4] == null).ToString(), false);
        }

        private static void cache_OnValueUsed(object sender, ICacheEventArgs<int, MyCacheValue> e)
        {
            Console.WriteLine("Value USED: " + e.Value.Data.ToString());
        }

        /// <summary>
        /// A static field in a generic class exists once per closed type, so each TKey/TValue
        /// pairing has its own default; the constructors without a count copy it, so later changes
        /// leave existing caches alone.
        /// </summary>
        private static int _defaultMaxElementsInCache = 50;
        public static int DefaultMaxConnectionInCache { 
            get { return _defaultMaxElementsInCache; } 
            set { _defaultMaxElementsInCache = value; }
        }

        public int MaxElementsInCache { get; set; }
        
        public SynchronizedCacheWithMaxElements()
        {
            MaxElementsInCache = _defaultMaxElementsInCache;
        }
        
        public SynchronizedCacheWithMaxElements(IEqualityComparer<TKey> equalityComparer) : base(equalityComparer)
        {
            MaxElementsInCache = _defaultMaxElementsInCache;
        }

        /// <summary>
        /// maxElements is not checked: with 0 any entry exceeds the cap, and with a negative value
        /// even an empty cache does.
        /// </summary>
        public SynchronizedCacheWithMaxElements(int maxElements)
        {
            MaxElementsInCache = maxElements;
        }
        
        public SynchronizedCacheWithMaxElements(IEqualityComparer<TKey> equalityComparer, int maxElements) : base(equalityComparer)
        {
            MaxElementsInCache = maxElements;
        }


        /// <summary>
        /// Strictly greater: with a cap of 50, 50 entries are within limits and the 51st exceeds
        /// it.
        /// </summary>
        protected override bool LimitsExceeded()
        {
            return Count > MaxElementsInCache;
        }
        
        /// <summary>
        /// Returns the maximum. For example, with Count 53 and MaxElementsInCache 50 the base
        /// removes 3.
        /// </summary>
        protected override int GetNumberOfElementsToKeep()
        {
            return MaxElementsInCache;
        }
    }
}
