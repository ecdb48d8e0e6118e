namespace ZalviRo.MS.OData.Metadata
{
	/// <summary>
	/// Data represents one relation between first and second entity types
	/// </summary>
	public class Relation
	{
		/// <summary>
		/// The key on the source entity type that is matched to TargetKey on the target type.
		/// </summary>
		public string SourceKey { get; set; }
		public string TargetKey { get; set; }

		/// <summary>
		/// Example: "OrderId=&gt;Id".
		/// </summary>
		public override string ToString()
		{
			string str = this.SourceKey + "=>" + this.TargetKey;

			return str;
		}
	}
}
