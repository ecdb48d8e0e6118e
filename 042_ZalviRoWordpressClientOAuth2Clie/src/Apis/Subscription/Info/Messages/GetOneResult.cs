/*
 * Holds one subscription record as Json.NET fills it, and turns the raw payment due date into a
 * UTC DateTime each time it is set.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;
using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info.Messages
{
    public class GetOneResult : Result, IResult
    {
        static DateTime _1970 = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);

        /// <summary>
        /// Json.NET matches property names case-insensitively by default, so a JSON "id" key binds
        /// here.
        /// </summary>
        public string ID { get; set; } // id
        public string product_id { get; set; }
        public string product_name { get; set; }
        public ProductAttributes product_attributes { get; set; }
        public string user_id { get; set; }

        string _payment_due_date;
        public string payment_due_date {
            get
            {
                return _payment_due_date;
            }
            // Recomputing on every set keeps PaymentDueDateUTC in step with the string, including
            // when Json.NET assigns it during deserialization.
            set
            {
                _payment_due_date = value;
                PaymentDueDateUTC = ToDateTime(value);
            }
        }
        /// <summary>
        /// UTC
        /// </summary>
        public DateTime PaymentDueDateUTC { get; private set; }
        public string price_is_per { get; set; }
        public string price_time_option { get; set; }
        public string status { get; set; }
        
        /// <summary>
        /// A whole number is read as seconds since the Unix epoch, so "86400" gives one day after
        /// the epoch. Other text goes to DateTime.TryParse with the current culture, and null,
        /// empty or unparsable text falls back to the epoch itself. SpecifyKind only relabels a
        /// parsed value as UTC and does not convert it. A second count beyond the DateTime range
        /// makes AddSeconds throw ArgumentOutOfRangeException.
        /// </summary>
        static DateTime ToDateTime(string s)
        {
            s = s ?? string.Empty;
            DateTime d;
            long epoch;
            if (long.TryParse(s, out epoch))
            {
                d = _1970.AddSeconds(long.Parse(s));
            }
            else if (!DateTime.TryParse(s, out d))
            {
                d = _1970;
            }
            d = DateTime.SpecifyKind(d, DateTimeKind.Utc);
            return d;
        }
    }

    public class ProductAttribute
    {
        public string name { get; set; }
        public string value { get; set; }
        public string position { get; set; }
        public int is_visible { get; set; }
        public int is_variation { get; set; }
        public int is_taxonomy { get; set; }
    }
}
