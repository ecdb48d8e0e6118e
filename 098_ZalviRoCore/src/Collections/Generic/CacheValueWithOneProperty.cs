namespace ZalviRo.Core.Collections.Generic
{
    /// <summary>
    /// A cache value holding one object (Property), alive ttlInMinutes and lengthened by
    /// extraTTLInMinutesWhenUsed each time it is used.
    /// </summary>
    public class CacheValueWithOneProperty<TKey, TProperty> : CacheExpiration<TKey, CacheValueWithOneProperty<TKey, TProperty>>
    {
        public TProperty Property { get; set; }

        public CacheValueWithOneProperty(double ttlInMinutes, double extraTTLInMinutesWhenUsed = 0)
            : base(ttlInMinutes, extraTTLInMinutesWhenUsed)
        {
        }
    }
}
