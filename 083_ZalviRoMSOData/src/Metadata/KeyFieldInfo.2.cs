/*
 * Marks a field as a key for EDM key generation; Clone keeps the subtype, and a static switch
 * decides whether the shared non-nullable integer FakeKey is prepended to each generated entity
 * type.
 */
using DDIXLib;

namespace ZalviRo.MS.OData.Metadata
{
	public class KeyFieldInfo : FieldInfo
	{
		public static void EnableFakeKey(bool b=true)
		{
			FakeKeyEnabled=b;
		}
		/// <summary>
		/// Off until EnableFakeKey is called, and shared across the whole process.
		/// </summary>
		public static bool FakeKeyEnabled { get; private set; }

		public override bool IsKey()
		{
			return true;
		}

		public override object Clone()
		{
			return new KeyFieldInfo() { Name = Name, DdiType = DdiType, Length = Length, Scale = Scale, Nullable = Nullable };
		}

		public static readonly KeyFieldInfo FakeKey = new KeyFieldInfo()
		{
			Name = "FakeKey",
			DdiType = DDI_DataTypes.TYP_INTEGER,
			Nullable = false
		};
	}
}
