using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Reflection;

/*******************************************************************************
 * CLASS:
 *
 *      SubCellsHolder
 * 
 * 		This is just a copy of the List<ZalviRo.SqlCells.Wrapper.CellHolder>.
 * 		This class is needed as a temporary trick to overcome memory leaking in 
 * 		iteration over CellHolders in DotNet code. All DotNet objects created 
 * 		within proc exposed to external applications should be created by SWIG wrappers.
 * 		Each of these objects should belong to a class derived from ZalviRo.SqlCells.Wrapper.CellHolder,
 * 		which does proper memory management for the C++ object it wraps.
 * 
 * DESCRIPTION:
 * 
 *		This class basically wraps a vector of pointers to a CellHolders (which is an
 * 		abstract class, a base for all SWIG interfaces basically).
 */
namespace ZalviRo.SqlCells.Wrapper
{
	/// <summary>
	/// Marks the inherited Item indexer as the default member, so callers that use a type's default
	/// member reach list elements by index.
	/// </summary>
	[DefaultMember("Item")]
	public class SubCellsHolder : List<CellHolder>
	{
		/// <summary>
		/// Adds no state of its own; the list starts empty, and removing an item does not dispose
		/// it.
		/// </summary>
		public SubCellsHolder() 
		{
		}
	};

};
