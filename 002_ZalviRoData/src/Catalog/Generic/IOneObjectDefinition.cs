/*
 * Shared base of catalog tables and columns: a read-only dotted path.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    public interface IOneObjectDefinition
    {
		string Path
		{

			get;

		}


	}
}
