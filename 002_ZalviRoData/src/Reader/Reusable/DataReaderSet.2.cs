/*
 * Owns one DataReaderCollection, created with the set and never replaced.
 */
namespace ZalviRo.Data.Reader.Reusable {
	public class DataReaderSet {
		private DataReaderCollection readers = new DataReaderCollection();

		public DataReaderCollection Readers {
			get {
				return readers;
			}
		}
	}
}
