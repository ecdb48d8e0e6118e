/*
 * Extra reader metadata: a source comment plus per-column comments and maximum lengths, looked up
 * by ordinal.
 */
namespace ZalviRo.Data.Reader
{
    public interface IDataReaderExtensions
    {
		string SourceObjectComment { get; }
		string GetComment(int i);
		int GetMaxLength(int i);
	}
}
