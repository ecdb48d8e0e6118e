/*
 * Rows provider contract that adds a single parameterless Cancel operation.
 */
namespace ZalviRo.TabularData.Data
{
    public interface ICancelableRowsProvider
    {
        void Cancel();
    }
}
