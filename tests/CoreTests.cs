using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.IO;

namespace Backend.Tests
{
    public class CoreTests
    {
        class Value : CacheExpiration<string, Value>
        {
            public Value(DateTime expirationTime) : base(expirationTime, 0) { }
        }

        [Fact]
        public void SynchronizedCacheDropsExpiredEntriesAndKeepsLiveOnes()
        {
            var cache = new SynchronizedCache<string, Value>();
            cache["old"] = new Value(DateTime.Now.AddMilliseconds(50));
            cache["new"] = new Value(DateTime.Now.AddMinutes(5));
            Thread.Sleep(120);
            Assert.Null(cache["old"]);
            Assert.NotNull(cache["new"]);
            Assert.Equal(1, cache.Count);
            Assert.Equal("made", cache.Lookup("x", k => new Value(DateTime.Now.AddMinutes(1))) != null ? "made" : "none");
        }

        class MaxCache : SynchronizedCacheWithMaxElements<int, Value2> { }
        class Value2 : CacheExpiration<int, Value2>
        {
            public Value2(DateTime expirationTime) : base(expirationTime, 0) { }
        }

        [Fact]
        public void CacheWithMaxElementsRemovesOnlyTheExcess()
        {
            var cache = new MaxCache { MaxElementsInCache = 3 };
            for (int i = 1; i <= 4; i++)
            {
                cache[i] = new Value2(DateTime.Now.AddMinutes(i));
            }
            Assert.NotNull(cache[4]);
            Assert.Equal(3, cache.Count);
            Assert.Null(cache[1]);

            var plain = new CacheWithMaxElements<int, Value2>(3);
            for (int i = 1; i <= 4; i++)
            {
                plain[i] = new Value2(DateTime.Now.AddMinutes(i));
            }
            Assert.NotNull(plain[4]);
            Assert.Equal(3, plain.Count);
        }

        [Fact]
        public void ExceptionMessageListsNoMoreLevelsThanAsked()
        {
            var ex = new Exception("first", new Exception("second", new Exception("third", new Exception("fourth"))));
            string msg = ZalviRo.Core.ExceptionBase.GetMessage(false, ex, 2);
            Assert.Contains("first", msg);
            Assert.Contains("second", msg);
            Assert.DoesNotContain("third", msg);
            Assert.Contains("fourth", ZalviRo.Core.ExceptionBase.GetMessage(false, ex, 4));
        }

        [Fact]
        public void WalkedExceptionsKeepTheLevelLimitAndListEachExceptionOnce()
        {
            var chain = new Exception("first", new Exception("second", new Exception("third")));
            var walk = new VELNERA.WalkExceptions();
            Assert.Equal(new[] { "first" }, walk.GetExceptions(chain, 1, true).Select(e => e.Message));

            var a = new Exception("a", new Exception("a inner"));
            var b = new Exception("b");
            var all = walk.GetExceptions(new AggregateException(a, b), 5, true).Select(e => e.Message).ToList();
            Assert.Equal(new[] { "a", "a inner", "b" }, all);
        }

        [Fact]
        public void NonClosingStreamLeavesTheInnerStreamOpen()
        {
            var inner = new MemoryStream();
            using (var writer = new StreamWriter(new NonClosingStream(inner)))
            {
                writer.Write("abc");
            }
            Assert.True(inner.CanRead);
            Assert.Equal(3, inner.Length);
        }

        [Fact]
        public void Md5PureGivesTheKnownDigest()
        {
            var hash = new MD5Pure().ComputeHash(System.Text.Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog"));
            Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", string.Concat(hash.Select(b => b.ToString("x2"))));
        }
    }
}
