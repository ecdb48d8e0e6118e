/*
 * Registers AutoMapper maps from the OData metadata entities to plain DTO classes, and gives
 * static helpers that read the CnDODataEntities context along a machine, namespace, entity chain.
 * Every lookup first finds the Machine row whose Name equals Environment.MachineName, so only rows
 * for the current host are returned. A missing link in the chain gives an empty array (or null
 * from GetCurrentMachine), not an exception. The helpers call the static Mapper, so the maps here
 * must be registered before any of them runs.
 */
using System;
using System.Linq;

using AutoMapper;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Data.Caching;
using System.Linq.Expressions;

namespace ZalviRo.SechlpSX.OData
{
    class Dto
    { 
        /// <summary>
        /// The Get helpers below depend on these type pairs, including the Machine[] to
        /// MachineDto[] array maps that AutoMapper derives from the element maps.
        /// </summary>
        public static void ConfigureMapper()
        {
		    Mapper.CreateMap<Machine, MachineDto>();
		    Mapper.CreateMap<NameSpace, NameSpaceDto>();
		    Mapper.CreateMap<Entity, EntityDto>();
		    // A separate Entity to EntityDto2 map is needed because Get<T> asks Mapper for
		    // Entity[] to T[], and the derived type is looked up on its own.
		    Mapper.CreateMap<Entity, EntityDto2>();
		    Mapper.CreateMap<Column, ColumnDto>();
            Mapper.CreateMap<CachingRule, CachingRuleDto>();
        }
    }
    class MachineDto
    {
        public NameSpaceDto[] NameSpaces { get; set; }

        /// <summary>
        /// Keeps every Machine row with the current machine name, while GetCurrentMachine keeps
        /// only the first; gives an empty array when none match.
        /// </summary>
        public static MachineDto[] GetAll(CnDODataEntities context)
        {
            var machines = context.Machines.Where(data => data.Name == Environment.MachineName).ToArray();
            var ret = Mapper.Map<Machine[], MachineDto[]>(machines);
            return ret;
        }

        public static MachineDto GetCurrentMachine(CnDODataEntities context)
        {
            var machines = context.Machines.Where(data => data.Name == Environment.MachineName).ToArray();
            MachineDto[] mdtos = Mapper.Map<Machine[], MachineDto[]>(machines);
            // Null when no row matches, so callers must check before reading NameSpaces.
            var ret = mdtos.FirstOrDefault();
            return ret;
        }
    }

    class NameSpaceDto
    {
        public string Name { get; set; }
        public EntityDto[] Entities { get; set; }

        /// <summary>
        /// Two queries: the machine row, then its namespaces by Machine_ID; an unregistered machine
        /// yields an empty array, not null.
        /// </summary>
        public static NameSpaceDto[] GetCurrentMachine(CnDODataEntities context)
        {
            var machine = context.Machines.Where(data => data.Name == Environment.MachineName).FirstOrDefault();
            if (null == machine)
            { 
                return new NameSpaceDto[]{};
            }
            var namespaces = context.NameSpaces.Where(data=>data.Machine_ID==machine.ID).ToArray();
            var ret = Mapper.Map<NameSpace[], NameSpaceDto[]>(namespaces);
            return ret;
        }
    }

    class EntityDto
    {
        public string Name { get; set; }
        public int Flag { get; set; }
        /// <summary>
        /// Reads and writes go through Flag, so the mapped int and the enum view always agree.
        /// </summary>
        public EntityFlags EntityFlags { get { return (EntityFlags)Flag; } set { Flag = (int)value; } }
        public ColumnDto[] Columns { get; set; }
        public CachingRuleDto CachingRule { get; set; }

        /// <summary>
        /// Generic so that EntityDto2 can reuse the same machine, then namespace by name within
        /// that machine, then entities lookup; either missing step returns an empty T array.
        /// </summary>
        public static T[] Get<T>(CnDODataEntities context,string nameSpace)
            where T : EntityDto
        {
            var machine = context.Machines.Where(data => data.Name == Environment.MachineName).FirstOrDefault();
            if (null == machine)
            {
                return new T[] { };
            }
            var ns= context.NameSpaces.Where(data => data.Machine_ID==machine.ID && data.Name==nameSpace).FirstOrDefault();
            if (null == ns)
            {
                return new T[] { };
            }
            var entities = context.Entities.Where(data => data.NameSpace_ID == ns.ID).ToArray();
            var ret = Mapper.Map<Entity[], T[]>(entities);
            return ret;
        }

        public static EntityDto[] Get(CnDODataEntities context, string nameSpace)
        {
            return Get<EntityDto>(context, nameSpace);
        }
        public override string ToString()
        {
            return Name + ",flags=" + EntityFlags.ToString();
        }

       
    }

    class EntityDto2 : EntityDto
    {
        public bool ODataEnabled { get; set; }
        public ICachingBehavior CachingBehavior { get; set; }

        /// <summary>
        /// Hides the base Get with new, so a call through EntityDto gives ODataEnabled false; this
        /// one sets it true on every returned entity.
        /// </summary>
        public new static EntityDto2[] Get(CnDODataEntities context, string nameSpace)
        {
            var ret = EntityDto.Get<EntityDto2>(context, nameSpace);
            foreach (var data in ret)
            {
                data.ODataEnabled = true;
            }
            return ret;
        }
        public override string ToString()
        {
            return base.ToString() + ",OData=" + ODataEnabled.ToString();
        }
    }

    class ColumnDto
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public int Length { get; set; }
        public int Scale { get; set; }
        public bool Nullable { get; set; }
        public int ColNo { get; set; }
        public int KeyIndex { get; set; }
        public string Description { get; set; }
    }

    class CachingRuleDto
    {
        public string Description {get;set;}
        public string Assembly {get;set;}
        public string TypeName {get;set;}
        public string Parameters {get;set;}
    }

    /// <summary>
    /// Resolves a namespace to the count of its Entities collection.
    /// </summary>
    class NumberOfEntitiesResolver : ValueResolver<NameSpace, int>
    {
        protected override int ResolveCore(NameSpace source)
        {
            return source.Entities.Count;
        }
    }
}
