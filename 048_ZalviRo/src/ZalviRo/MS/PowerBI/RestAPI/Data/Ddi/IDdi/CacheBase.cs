/*
 * Gives cached values a time-based expiry: each value fixes its deadline as local time plus a
 * delay in minutes when it is built, and the generic cache base keeps that delay so subclasses can
 * stamp every new entry with it.
 */
using System;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.MS.PowerBI.Api.Rest;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
    internal class CacheValueBase : ICacheExpiration
    {
        #region Instance variables

        private DateTime _expirationDate;

        #endregion

        #region Constructor

        public CacheValueBase(int expirationDelayInMinutes)
        {
            _expirationDate = DateTime.Now.AddMinutes(expirationDelayInMinutes);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The test uses &gt;=, so a value built with a delay of 0 counts as expired at once, and a
        /// negative delay gives a value that is already expired.
        /// </summary>
        public bool HasExpired() => DateTime.Now >= _expirationDate;

        #endregion
    }

    internal class CacheBase<TKey, TValue> : Cache<TKey, TValue> where TValue : ICacheExpiration
    {

        #region Protected fields

        protected int _expirationDelayInMinutes;

        #endregion

        #region Constructor

        public CacheBase(int expirationDelayInMinutes) : base(null)
        {
            _expirationDelayInMinutes = expirationDelayInMinutes;
        }

        #endregion
    }
}
