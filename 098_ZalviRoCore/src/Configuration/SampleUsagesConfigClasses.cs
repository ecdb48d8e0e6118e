/*
 * Declares sample configuration sections and nested elements for System.Configuration. Each
 * property maps to a named attribute or child element through ConfigurationProperty and reads and
 * writes through the base indexer with that same name. MyConfig and MYCONF derive from
 * CustomConfigSection over their own type and nest the element classes defined here. Default
 * values are written as strings, and each must convert to its property's type.
 */
using System;
using System.Configuration;
using System.Resources;

namespace ZalviRo.Core.Configuration
{
    public class SampleUsagesConfigClasses
    {
        public class MySubConfig : ConfigurationElement
        {
            /// <summary>
            /// The name in ConfigurationProperty must match the indexer key used in the accessors.
            /// A mismatch makes the property read an entry other than the declared one.
            /// </summary>
            [ConfigurationProperty( "MyInt" )]
            public int MyInt { get { return (int)this[ "MyInt" ]; } set { this[ "MyInt" ] = value; } }
        }

        public class MyConfig : CustomConfigSection<MyConfig>
        {
            [ConfigurationProperty( "MyString" )]
            public string MyString { get { return (string)this[ "MyString" ]; } set { this[ "MyString" ] = value; } }
            [ConfigurationProperty( "SubConfig" )]
            public MySubConfig SubConfig { get { return (MySubConfig)this[ "SubConfig" ]; } set { this[ "SubConfig" ] = value; } }
        }

        public class MYCONF : CustomConfigSection<MYCONF>
        {
            [ConfigurationProperty( "SomeInt" )]
            public int SomeInt { get { return (int)this[ "SomeInt" ]; } set { this[ "SomeInt" ] = value; } }
            /// <summary>
            /// The attribute name Sector differs from the property name SectorConfig. The indexer
            /// key, not the property name, decides which entry is read.
            /// </summary>
            [ConfigurationProperty( "Sector" )]
            public SectorSettings SectorConfig { get { return (SectorSettings)this[ "Sector" ]; } set { this[ "Sector" ] = value; } }
            [ConfigurationProperty( "UnitShapes" )]
            public ShapeSettings UnitShapeConfig { get { return (ShapeSettings)this[ "UnitShapes" ]; } set { this[ "UnitShapes" ] = value; } }
        }

        public class SectorSettings : ConfigurationElement
        {
            /// <summary>
            /// Code outside SectorSettings cannot construct it, since its only constructor is
            /// private.
            /// </summary>
            private SectorSettings() { }
            [ConfigurationProperty( "TextSize", IsRequired = false, DefaultValue = "8.5" )]
            public float TextSize { get { return (float)this[ "TextSize" ]; } set { this[ "TextSize" ] = value; } }
            /// <summary>
            /// The default "40" must convert to a byte, so configured values outside 0 to 255
            /// cannot be read as FillOpacity.
            /// </summary>
            [ConfigurationProperty( "FillOpacity", IsRequired = false, DefaultValue = "40" )]
            public byte FillOpacity { get { return (byte)this[ "FillOpacity" ]; } set { this[ "FillOpacity" ] = value; } }
        }

        public class ShapeSettings : ConfigurationElement
        {
            [ConfigurationProperty( "SizeMultiple", IsRequired = false, DefaultValue = "20" )]
            public int SizeMultiple { get { return (int)this[ "SizeMultiple" ]; } set { this[ "SizeMultiple" ] = value; } }
            [ConfigurationProperty( "Enable", IsRequired = false, DefaultValue = "Yes" )]
            private string pEnable { get { return this[ "Enable" ].ToString(); } set { this[ "Enable" ] = value; } }
            /// <summary>
            /// Any stored text other than yes in some letter case reads as false. For example, Yes
            /// and YES read as true, while True and 1 read as false. Setting the property writes
            /// Yes or No.
            /// </summary>
            public bool Enable { get { return pEnable.ToLower() == "yes"; } set { pEnable = value ? "Yes" : "No"; } }
            /// <summary>
            /// DevA and DevB have no setter. Callers change them through the Shape and Size
            /// properties of the returned element.
            /// </summary>
            [ConfigurationProperty( "DevA" )]
            public AShapeSetting DevA { get { return (AShapeSetting)this[ "DevA" ]; } }
            [ConfigurationProperty( "DevB" )]
            public AShapeSetting DevB { get { return (AShapeSetting)this[ "DevB" ]; } }
        }

        public class AShapeSetting : ConfigurationElement
        {
            /// <summary>
            /// An element with neither attribute present reads as Shape Circle and Size 12 from
            /// these defaults.
            /// </summary>
            [ConfigurationProperty( "Shape", IsRequired = false, DefaultValue = "Circle" )]
            public string Shape { get { return (string)this[ "Shape" ]; } set { this[ "Shape" ] = value; } }
            [ConfigurationProperty( "Size", IsRequired = false, DefaultValue = "12" )]
            public int Size { get { return (int)this[ "Size" ]; } set { this[ "Size" ] = value; } }
        }
    }
}
