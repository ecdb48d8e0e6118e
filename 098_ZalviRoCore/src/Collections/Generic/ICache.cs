/*
 * Contracts for a keyed cache whose values report their own expiry. ICache stores values under
 * keys, raises events when values are added, removed or used, and offers Lookup overloads that can
 * build a missing value through a factory. IVerifyCacheValue lets a caller judge a found entry by
 * its key and value, either per call through LookupAndVerifyValue or through
 * DefaultVerifyCacheValue.
 */
using System;

namespace ZalviRo.Core.Collections.Generic
{
    public interface ICacheEventArgs<TKey, TValue>
    {
        TKey Key { get; }
        TValue Value { get; }
    }

    public interface ICacheExpiration
    {
        bool HasExpired();
    }

    /// <summary>
    /// Adds hooks on top of the expiry check: one records a use of the value, the other forces it
    /// to expire at once.
    /// </summary>
    public interface ICacheExpiration2 : ICacheExpiration
    {
        void NotifyValueUsed();
        void ExpireNow();
    }

    public interface IVerifyCacheValue<TKey, TValue>
    {
        bool HasExpired(TKey key, TValue val);
    }

    public delegate void ValueAddedHandler<TKey, TValue>(object sender, ICacheEventArgs<TKey, TValue> e) where TValue : ICacheExpiration;
    public delegate void ValueRemovedHandler<TKey, TValue>(object sender, ICacheEventArgs<TKey, TValue> e) where TValue : ICacheExpiration;
    public delegate void ValueUsedHandler<TKey, TValue>(object sender, ICacheEventArgs<TKey, TValue> e) where TValue : ICacheExpiration;

    public interface ICache<TKey, TValue> where TValue : ICacheExpiration
    {
        event ValueAddedHandler<TKey, TValue> OnValueAdded;
        event ValueRemovedHandler<TKey, TValue> OnValueRemoved;
        event ValueUsedHandler<TKey, TValue> OnValueUsed;

        IVerifyCacheValue<TKey, TValue> DefaultVerifyCacheValue { get; set; }

        void Set(TKey key, TValue value);
        void Remove(TKey key);
        TValue Lookup(TKey key, bool notifyValueUsedIfFound, Func<TKey, TValue> valueFactory);
        TValue Lookup(TKey key, Func<TKey, TValue> valueFactory);
        TValue Lookup(TKey key, bool notifyValueUsedIfFound);
        TValue Lookup(TKey key);
        TValue this[TKey key] { get; set; }
        int Count { get; }
        void Clear();
        TValue LookupAndVerifyValue(TKey key, IVerifyCacheValue<TKey, TValue> verifyValue);
    }
}
