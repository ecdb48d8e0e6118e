/*
 * Lets callers read a transaction entity's Single flag.
 */
namespace ZalviRo.M3.MI.TabularData.Provider.Metadata
{
	public interface ITransactionEntity
	{
		bool Single { get; }
	}
}
