/*
 * Maps the product attributes object onto seven ProductAttribute properties, several of whose JSON
 * keys contain hyphens. Each backing field starts as an empty ProductAttribute, so a key that is
 * missing from the JSON leaves an instance with null strings and zero flags instead of a null
 * property.
 */
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info.Messages
{
    public class ProductAttributes
    {
        /// <summary>
        /// These are created up front so readers can dereference any attribute without a null check
        /// when the JSON leaves it out.
        /// </summary>
        ProductAttribute _concurrent_users = new ProductAttribute();
        ProductAttribute _project_type = new ProductAttribute();
        ProductAttribute _project_description = new ProductAttribute();
        ProductAttribute _exec = new ProductAttribute();
        ProductAttribute _edit = new ProductAttribute();
        ProductAttribute _scheduled_task = new ProductAttribute();
        ProductAttribute _format = new ProductAttribute();

        /// <summary>
        /// JsonProperty maps "concurrent-users", which cannot be a C# identifier. The same applies
        /// to project-type, project-description and scheduled-task.
        /// </summary>
        [JsonProperty("concurrent-users")]
        public ProductAttribute concurrent_users
        {
            get
            {
                return _concurrent_users;
            }
            set
            {
                _concurrent_users = value;
            }
        }

        [JsonProperty("project-type")]
        public ProductAttribute project_type
        {
            get
            {
                return _project_type;
            }
            set
            {
                _project_type = value;
            }
        }

        [JsonProperty("project-description")]
        public ProductAttribute project_description
        {
            get
            {
                return _project_description;
            }
            set
            {
                _project_description = value;
            }
        }

        /// <summary>
        /// exec, edit and format carry no JsonProperty because their JSON keys match the property
        /// names as written.
        /// </summary>
        public ProductAttribute exec
        {
            get
            {
                return _exec;
            }
            set
            {
                _exec = value;
            }
        }

        public ProductAttribute edit
        {
            get
            {
                return _edit;
            }
            set
            {
                _edit = value;
            }
        }

        [JsonProperty("scheduled-task")]
        public ProductAttribute scheduled_task
        {
            get
            {
                return _scheduled_task;
            }
            set
            {
                _scheduled_task = value;
            }
        }

        public ProductAttribute format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }
    }
}
