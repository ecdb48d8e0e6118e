/*
 * Caches runtime-generated types, keyed by entity name and namespace, and builds each type the
 * first time it is requested. GetOrCreateDynamicType looks up the key. On a miss it has
 * EntityDynamicTypeGenerator build the type from the entity's fields, wraps the result in a
 * DynamicTypeCacheValue and stores it through the overridden Set. The generated code text is
 * passed to Kernel.OutputDebugString through the generator's OnCodeGenerated event.
 */
using Microsoft.Data.Edm.Library;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Win32;
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes
{
    public class DynamicTypeCache : SynchronizedCache<EntityNameSpaceAndName, DynamicTypeCacheValue>
    {
        /// <summary>
        /// When true, Set discards entries, so every GetOrCreateDynamicType call generates a fresh
        /// type.
        /// </summary>
        public bool DisableCaching { get; set; }

        /// <summary>
        /// Keys match on Name and NameSpace, with null treated as an empty string.
        /// </summary>
        public DynamicTypeCache()
            : base(new EntityNameSpaceAndName.EntityNameSpaceAndNameEqualityComparer())
        {

        }

        public override void Set(EntityNameSpaceAndName key, DynamicTypeCacheValue value)
        {
            if (!DisableCaching)
            {
                base.Set(key, value);
            }
        }

        public virtual DynamicTypeCacheValue GetOrCreateDynamicType(IEntityTypeInfo entityTypeInfo, string nameSpace)
        {
            // The lookup and the store run under one lock, so concurrent calls for the same key
            // generate only one type, unless DisableCaching is set.
            lock (this)
            {
                EntityNameSpaceAndName key = new EntityNameSpaceAndName { Name = entityTypeInfo.Name, NameSpace = nameSpace };
                DynamicTypeCacheValue value = base.Lookup(key);
                DynamicTypeCacheValue returnValue;

                if (value == null)
                {
                    EntityDynamicTypeGenerator typeGenerator = new EntityDynamicTypeGenerator(entityTypeInfo, nameSpace);
                    // Subscribing before GenerateDynamicType is called ensures the code text of
                    // this generation reaches the debug output.
                    typeGenerator.OnCodeGenerated += new EntityDynamicTypeGenerator.OnCodeGeneratedEventHandler(typeGenerator_OnCodeGenerated);
                    ITypeInformation typeInfo = typeGenerator.GenerateDynamicType();
                    value = new DynamicTypeCacheValue(typeInfo);
                    this.Set(key, value);
                    returnValue = value;
                }
                else
                {
                    returnValue = value;
                }

                return returnValue;
            }
        }

        void typeGenerator_OnCodeGenerated(object sender, EntityDynamicTypeGenerator.OnCodeGeneratedEventArgs args)
        {
            Kernel.OutputDebugString(args.Code);
        }
    }
}
