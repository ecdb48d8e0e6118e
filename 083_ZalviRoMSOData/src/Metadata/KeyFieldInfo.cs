/*
 * A field that always reports itself as a key, plus a process-wide switch and a shared
 * non-nullable integer FakeKey instance that EnableFakeKey turns on or off.
 */
using System;

namespace ZalviRo.MS.OData.Metadata
{
    public class KeyFieldInfo : FieldInfo
    {
        public static readonly KeyFieldInfo FakeKey = new KeyFieldInfo() { Name = "FakeKey", DdiType = DDIXLib.DDI_DataTypes.TYP_INTEGER, Nullable = false };
        public static void EnableFakeKey( bool b= true) 
        { FakeKeyEnabled = b; }
        public static bool FakeKeyEnabled { get; private set; }


        public override bool IsKey()
        {
            return true;
        }

        public override object Clone()
        {
            // Overridden so clones stay KeyFieldInfo and keep IsKey returning true.
            return new KeyFieldInfo() { Name = this.Name, DdiType = this.DdiType, Length = this.Length, Scale = this.Scale, Nullable = this.Nullable };
        }
    }
}
