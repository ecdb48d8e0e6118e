/*
 * Checks that a level definition is this namespace's LevelDefinition. When a caller passed the
 * base catalog type instead, the exception says which type to use; callers run this check before
 * casting.
 */
using System;

using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel
	{
	public static class Helper
		{
		public static void CheckItemIsLevelDefinition(Object item)
			{
			if (item is LevelDefinition == false)
				{
				// Checked only after the first test fails, because the derived type is also a
				// catalog LevelDefinition. A null item fails both tests and gets the generic
				// message.
				if (item is ZalviRo.Data.Catalog.Generic.ArtificialLevel.LevelDefinition)
					{
					throw new Exception("The item is a [ZalviRo.Data.Catalog.Generic.ArtificialLevel.LevelDefinition]" + Environment.NewLine + "Use a [ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition] instead.");
					}

				throw new Exception("The item must be be a [ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition]");
				}
			}
		}
	}
