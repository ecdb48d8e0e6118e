/*
 * Holds the settings of one artificial level, using auto-properties for most values and backing
 * fields for the owning list and the type. The owning list is passed in at construction. Type
 * defaults to TableTypeEnum.ArtificialLevel unless the two-argument constructor or the setter
 * replaces it.
 */
using System;
using ZalviRo;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public class LevelDefinition : ILevelDefinition
    {
		#region Constructors
		public LevelDefinition(ILevelsDefinitions containedBy)
		{
			this.containedBy = containedBy;
		}

		/// <summary>
		/// Chains to the one-argument constructor first, so containedBy is set before type
		/// overrides its default.
		/// </summary>
		public LevelDefinition(Enum type, ILevelsDefinitions containedBy) : this(containedBy)
		{
			this.type = type;
		}
		#endregion Constructors

		#region Properties

		#region Name
		public string Name
		{
			get;
			set;
		}
		#endregion Name

		#region Description
		public string Description
		{
			get;
			set;
		}
		#endregion Description

		#region SubLevelTablesBrowserFactory
		public ISubLevelTablesBrowserFactory SubLevelTablesBrowserFactory
		{
			get;
			set;
		}
		#endregion SubLevelTablesBrowserFactory

		#region SubLevelColumnsBrowserFactory
		public ISubLevelColumnsBrowserFactory SubLevelColumnsBrowserFactory
		{
			get;
			set;
		}
		#endregion SubLevelColumnsBrowserFactory

		#region ContainedBy
		private ILevelsDefinitions containedBy;

		public ILevelsDefinitions ContainedBy
		{
			get
			{
				return containedBy;
			}
			set
			{
				containedBy = value;
			}
		}
		#endregion ContainedBy

		#region Type
		/// <summary>
		/// TablesBrowserBase uses this value as the type of the synthetic table entry it builds for
		/// the level.
		/// </summary>
		private Enum type = TableTypeEnum.ArtificialLevel;

		public Enum Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		#endregion Type

		#region Hidden
		public bool Hidden
		{
			get; set;
		} 
		#endregion Hidden

		#endregion Properties

    }
}
