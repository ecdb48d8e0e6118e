/*
 * Describes how long cached entity data stays valid, as a Mode (no caching, no expiration, or a
 * count of seconds, minutes, hours or days) plus a Value. GetExpirationDate computes the
 * expiration moment from a start time, and ShouldCache checks whether that moment is still ahead
 * of the current UTC time. Behaviours round-trip as XML: GetConfiguration serializes an instance,
 * and FromAssemblyAndTypeName loads a named type and deserializes such XML into any
 * ICachingBehavior.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Reflection;

namespace ZalviRo.MS.OData.Data.Caching
{
    public class CachingBehavior : ICachingBehavior, ICloneable
    {
        /// <summary>
        /// One hour, which GetExpirationDate counts from the start of the current hour.
        /// </summary>
        public static readonly CachingBehavior DefaultCachingBehavior = new CachingBehavior { Mode = CachingBehaviorMode.Hours, Value = 1 };

        private static MemoryStream GenerateStreamFromString(string value)
        {
            // The string is encoded as UTF-16 bytes; a null configuration becomes an empty string
            // first.
            return new MemoryStream(Encoding.Unicode.GetBytes(value ?? ""));
        }

        public static ICachingBehavior FromAssemblyAndTypeName(string assemblyName, string typeName, string configuration)
        {
            Assembly assembly;

            // A blank or whitespace assembly name means the type is looked up in this assembly.
            if (!string.IsNullOrWhiteSpace(assemblyName))
            {
                assembly = Assembly.Load(assemblyName);
            }
            else
            {
                assembly = Assembly.GetExecutingAssembly();
            }

            // The true argument makes a missing type throw instead of returning null.
            Type type = assembly.GetType(typeName, true);
            XmlSerializer xmlDeserializer = new XmlSerializer(type);
            using (MemoryStream stream = CachingBehavior.GenerateStreamFromString(configuration))
            {
                object o = xmlDeserializer.Deserialize(stream);
                ICachingBehavior cachingBehavior = o as ICachingBehavior;

                // The deserialized object must implement ICachingBehavior; if it does not, the
                // exception names the type and its assembly.
                if (cachingBehavior == null)
                {
                    throw new Exception("[" + typeName + "] in [" + assembly.FullName + "] could not be converted to an ICachedDataBehavior");
                }

                return cachingBehavior;
            }
        }

        public CachingBehaviorMode Mode { get; set; }
        public int Value { get; set; }

        public bool ShouldCache(EntityRequestInfo info)
        {
            if (this.Mode == CachingBehaviorMode.NoCaching)
            {
                return false;
            }

            // For example, NoExpiration always returns true, while Seconds with Value 0 truncates
            // the start to the whole second, which is not after the current time, so it returns
            // false.
            return this.GetExpirationDate(info) > DateTime.UtcNow;
        }

        /// <summary>
        /// info is replaced by an empty instance when null, and it plays no part in the
        /// calculation.
        /// </summary>
        public DateTime GetExpirationDate(EntityRequestInfo info = default(EntityRequestInfo), DateTime? from = null)
        {
            if (info == null)
            {
                info = new EntityRequestInfo();
            }

            DateTime expirationDate;
            DateTime utcNow;

            // Without from, the start is the local DateTime.Now.
            if (!from.HasValue)
            {
                utcNow = DateTime.Now;
            }
            else
            {
                utcNow = from.Value;
            }
            
            switch(this.Mode)
            {
                case CachingBehaviorMode.NoCaching:
                    // The year-1 date is always in the past and the year-9999 date lies beyond any
                    // realistic clock, which fixes what ShouldCache returns in these modes.
                    expirationDate = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    break;
                case CachingBehaviorMode.NoExpiration:
                    expirationDate = new DateTime(9999, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    break;
                case CachingBehaviorMode.Seconds:
                    expirationDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, utcNow.Minute, utcNow.Second).AddSeconds(this.Value);
                    expirationDate = expirationDate.ToUniversalTime();
                    break;
                case CachingBehaviorMode.Minutes:
                    expirationDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, utcNow.Minute, 0).AddMinutes(this.Value);
                    expirationDate = expirationDate.ToUniversalTime();
                    break;
                case CachingBehaviorMode.Hours:
                    // Example: a start of 14:37:20 is truncated to 14:00:00 and Value 1 adds an
                    // hour to give 15:00:00. The new DateTime has no Kind, so ToUniversalTime
                    // treats it as local time when converting.
                    expirationDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, 0, 0).AddHours(this.Value);
                    expirationDate = expirationDate.ToUniversalTime();
                    break;
                case CachingBehaviorMode.Days:
                    // Days counts from midnight of the start day.
                    expirationDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, 0, 0, 0).AddDays(this.Value);
                    expirationDate = expirationDate.ToUniversalTime();
                    break;
                // Any Mode value outside the named cases throws.
                default:
                    throw new Exception("Unknown mode [" + this.Mode.ToString() + "].");
            }

            return expirationDate;
        }

        /// <summary>
        /// Hides object.GetType with a method that always returns CachingBehavior; GetConfiguration
        /// uses it to build the serializer.
        /// </summary>
        public Type GetType()
        {
            return typeof(CachingBehavior);
        }

        /// <summary>
        /// The XML carries Mode and Value, the public read/write properties, which
        /// FromAssemblyAndTypeName can read back.
        /// </summary>
        public string GetConfiguration()
        {
            Type type = this.GetType();
            XmlSerializer xmlSerializer = new XmlSerializer(type);

            StringWriter stringWriter = new StringWriter();
            xmlSerializer.Serialize(stringWriter, this);

            string config = stringWriter.ToString();
            return config;
        }

        public override string ToString()
        {
            string s;

            switch (this.Mode)
            {
                case CachingBehaviorMode.NoCaching:
                    s = "No caching";
                    break;
                case CachingBehaviorMode.NoExpiration:
                    s = "No expiration";
                    break;
                case CachingBehaviorMode.Seconds:
                    // The plural "s" is added only when Value is above 1, so 0 gives "0 second"
                    // and 2 gives "2 seconds".
                    s = this.Value + " second";
                    if (this.Value > 1)
                    {
                        s += "s";
                    }
                    break;
                case CachingBehaviorMode.Minutes:
                    s = this.Value + " minute";
                    if (this.Value > 1)
                    {
                        s += "s";
                    }
                    break;
                case CachingBehaviorMode.Hours:
                    s = this.Value + " hour";
                    if (this.Value > 1)
                    {
                        s += "s";
                    }
                    break;
                case CachingBehaviorMode.Days:
                    s = this.Value + " day";
                    if (this.Value > 1)
                    {
                        s += "s";
                    }
                    break;
                default:
                    throw new Exception("Unknown mode [" + this.Mode.ToString() + "].");
            }

            return s;
        }

        /// <summary>
        /// Copies the two settings into a new instance, so changing the clone does not affect the
        /// original.
        /// </summary>
        public object Clone()
        {
            CachingBehavior clone = new CachingBehavior
            {
                Mode = this.Mode,
                Value = this.Value,
            };

            return clone;
        }
    }
}
