/*
 * Issues random OAuth state strings and keeps the data tied to each one in a synchronized expiring
 * cache, so a returning state can be matched to its request. CreateState stores the data, GetState
 * or the indexer reads it back, and ForgetState removes it once handled. An unknown state reads as
 * null.
 */
using System;
using System.Security.Cryptography;
using ZalviRo.Core.Bytes;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class StateManager
    {
        /// <summary>
        /// MapStateToObject управляет всем временем жизни ключей. 
        /// </summary>
        internal SynchronizedCache<string, StateManagerValue> MapStateToObject { get; } = new SynchronizedCache<string, StateManagerValue>();

        /// <summary>
        /// Draws 16 random bytes from a cryptographic generator and converts them with
        /// Base64ToBase64Url so the state can travel in a URL.
        /// </summary>
        private static string GenerateState()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[16];
                rng.GetBytes(buffer);

                return buffer.Base64ToBase64Url();
            }
        }

        public string CreateState(object stateData)
        {
            var state = GenerateState();
            // The entry expires one hour after creation in UTC; null data is stored as
            // EmptyObject.Instance so that a found state never reads as null.
            MapStateToObject[state] = new StateManagerValue(expirationTime: DateTime.UtcNow.AddHours(1))
            {
                StateData = stateData ?? EmptyObject.Instance,
            };
            return state;
        }

        public object this[string key]
        {
            get
            {
                return GetState(key);
            }
        }

        public object GetState(string state)
        {
            StateManagerValue value;
            if (!MapStateToObject.TryGetValue(state, out value))
            {
                return null;
            }
            return value.StateData;
        }

        public void ForgetState(string state)
        {
            MapStateToObject.Remove(state);
        }
    }

    public class StateManagerValue : Core.Collections.Generic.CacheExpiration<string, StateManagerValue>
    {
        public object StateData { get; set; }

        public StateManagerValue(DateTime expirationTime, double extraTTLInMinutesWhenUsed = 0) : base(expirationTime, extraTTLInMinutesWhenUsed)
        {
        }
    }
}
