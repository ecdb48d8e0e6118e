/*
 * Base for metadata entities identified by a path. Fields and Parameters are loaded lazily from
 * the owning provider on first read and then kept. SetProvider can change the provider later, but
 * values already loaded stay as they are.
 */
using System.Linq;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Data;

using Params = ZalviRo.D7Sql.Arguments;
using ZalviRo.TabularData.Provider;

namespace ZalviRo.TabularData.Metadata
{
    public abstract class Entity : IEntity, ICacheableEntity
    {
        public const string ParametersName = "parameters";
        private IFieldInfo[] _fields = null;
        private IEntity _parameters = null;

        public IProvider Provider { get; private set; }

        public Entity(IProvider provider)
        {
            this.Provider = provider;
        }

        public string Path { get; set; }

        public IFieldInfo[] Fields
        {
            get
            {
                // The first read asks the provider's field provider. An assigned array, even an
                // empty one, is kept as is, while assigning null makes the next read load again.
                if (_fields == null)
                    _fields = this.Provider.FieldsProvider.InternalGetFields(this).ToArray();
                return _fields;
            }
            set
            {
                _fields = value;
            }
        }
        public string Name { get; set; }
        public string Comment { get; set; }

        public abstract bool ContainsData { get; }
        public abstract bool IsFinal { get; }

        public abstract string ParametersPath { get; }
        public virtual IEntity Parameters
        {
            get
            {
                // With no parameters path, the result is null and nothing is looked up or cached.
                if (ParametersPath == null)
                    return null;

                if (_parameters == null)
                    _parameters = this.Provider.EntitiesProvider.FromPath(ParametersPath);
                return _parameters;
            }

        }

        public virtual string[] Split()
        {
            return ZalviRo.Data.Helper.SplitPath(Path);
        }

        /// <summary>
        /// The base entity always reports itself as not dirty.
        /// </summary>
        public virtual bool IsDirty()
        {
            return false;
        }

        public override string ToString()
        {
            return Path;
        }

        public void SetProvider(IProvider provider)
        {
            this.Provider = provider;
        }




    }
}
