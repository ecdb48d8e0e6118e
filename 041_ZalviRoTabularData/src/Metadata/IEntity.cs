using System;
using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Config;

namespace ZalviRo.TabularData.Metadata
{
    /// <summary>
    /// A data structure named by convention a table or entity in database speak, a view, a file ...
    /// It is up to the connector to decide what should be considered as data. We don't make any suposition about
    /// the content of the entity. This interface provides access to metadata for a given entity, asics fields informations
    /// such as column Name and Type. The behavior of an entity may be modified by the value of several parameters.
    /// See <see cref="IDataReaderProvider"/> how an entity can be use to access data via a .Net interface standard.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// May still be null before SetProvider has been called.
        /// </summary>
        IProvider Provider { get; } // set by the provider, possibile change when provider cloned. Can't be null after SetProvider

        /// <summary>
        /// Goes into cache keys, so it must stay the same for the entity's whole lifetime.
        /// </summary>
        string Path { get; } // == ToString(). Entity is immutable. Argument values cannot change after creation.
        /// <summary>
        /// The table or view name.
        /// </summary>
        string Name { get; } // for example table/view name
        /// <summary>
        /// Free text describing the entity.
        /// </summary>
        string Comment { get; } // comment/description associated with the "entity"

        /// <summary>
        /// List of fields defined on this entity. Fields are also known as columns, attributes, properties...
        /// </summary>
        IFieldInfo[] Fields { get; }

        /// <summary>
        /// False means the entity describes structure only and holds no rows.
        /// </summary>
        bool ContainsData { get; } // where cannot be specified ... trivially true. FALSE for example with information_schema.xyz tables.

        /// <summary>
        /// Determine if instatiation is on going.
        /// In that case calls toString (which during this period is not meaningfull) are safe.
        /// </summary>
        bool IsFinal { get; }

        /// <summary>
        /// Same as Path but not the 'parameters' part. ie Results of ToString minus [parameter-part]
        /// </summary>
        string ParametersPath { get; }
        /// <summary>
        /// If a provider supports entity parameters then the value behind Parameters reflect how the entity was
        /// constructed. Entity Path does not include the parameters part.
        /// </summary>
        IEntity Parameters { get; }

        /// <summary>
        /// Creates an array of entities so that the last element coresponds to the entity with all
        /// parameters set and the first one has none.
        /// </summary>
        /// <returns>The Entity.</returns>
        string[] Split();

        /// <summary>
        /// Determine whether the entity is dirty, meaning that the Path property cannot be trusted
        /// in order to determine whether the entity has been modified and that an other provider
        /// should be instantiate in order to access data.
        /// </summary>
        /// <returns>True if the entity is dirty, False otherwise.</returns>
        bool IsDirty();

        /// <summary>
        /// Returns the same text as Path.
        /// </summary>
        string ToString(); // = Path.
    }

    /// <summary>
    /// Flags describing an entity.
    /// </summary>
    [System.Flags]
    public enum __TO_REMOVE_EntityFlags
    {
        Zero        = 0x0,
        Arguments   = 0x1,
    }
}
