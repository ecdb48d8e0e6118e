namespace ZalviRo.Driver.Interop.Secure
    {
        using System;
        using System.Runtime.InteropServices;

        /// <summary>
        /// The COM identity must stay fixed, because the desktop applications that use this class
        /// bind to this GUID.
        /// </summary>
        [Guid("8B5AEAA6-D5A6-4325-98F1-9BAF059D0A35")]
        [ComVisible(true)]
        public class ZalviRoProperty : IZalviRoProperty
        {
            /// <summary>
            /// Plain backing fields with no validation. Unset strings stay null and unset numbers
            /// stay 0.
            /// </summary>
            private int _PropertyID;
            private string _PropertyCompany;
            private string _PropertyName;
            private int _PropertyType;
            private string _PropertyADAttr;
            private string _PropertyModel;
            private string _PropertyDesc;
            private string _PropertyValue;

            /// <summary>
            /// Creates a new IZalviRoProperty interface
            /// </summary>
            public ZalviRoProperty(int propID, string propCompany, string propName, int propType, string propDesc, string propValue, string model)
            {
                // The values go through the public setters, so setter logic added later also
                // applies during construction.
                PropertyID = propID;
                PropertyCompany = propCompany;
                PropertyName = propName;
                PropertyType = propType;
                PropertyDesc = propDesc;
                PropertyValue = propValue;
                // PropertyADAttr has no constructor parameter and stays null unless it is set
                // afterwards.
                PropertyModel = model;
            }

            /// <summary>
            /// Creates an empty IZalviRoProperty interface
            /// </summary>
            public ZalviRoProperty()
            {
            }

            /// <summary>
            /// PropertyID exposed by IZalviRoProperty interface.
            /// </summary>
            public int PropertyID
            {
                get
                { return _PropertyID; }
                set
                { _PropertyID = value; }
            }
            /// <summary>
            /// PropertyCompany exposed by IZalviRoProperty interface.
            /// </summary>
            public string PropertyCompany
            {
                get
                { return _PropertyCompany; }
                set
                { _PropertyCompany = value; }
            }
            /// <summary>
            /// PropertyName exposed by IZalviRoProperty interface.
            /// </summary>
            public string PropertyName
            {
                get
                { return _PropertyName; }
                set
                { _PropertyName = value; }
            }
            /// <summary>
            /// PropertyType exposed by IZalviRoProperty interface.
            /// </summary>
            public int PropertyType
            {
                get
                { return _PropertyType; }
                set
                { _PropertyType = value; }
            }
            /// <summary>
            /// PropertyADAttr exposed by IZalviRoProperty interface.
            /// When defined, the property is linked to a user AD property
            /// </summary>
            public string PropertyADAttr
            {
                get
                { return _PropertyADAttr; }
                set
                { _PropertyADAttr = value; }
            }
            /// <summary>
            /// PropertyModel exposed by IZalviRoProperty interface.
            /// </summary>
            public string PropertyModel
            {
                get
                { return _PropertyModel; }
                set
                { _PropertyModel = value; }
            }
            /// <summary>
            /// PropertyDesc exposed by IZalviRoProperty interface.
            /// </summary>
            public string PropertyDesc
            {
                get
                { return _PropertyDesc; }
                set
                { _PropertyDesc = value; }
            }
            /// <summary>
            /// PropertyValue exposed by IZalviRoProperty interface.
            /// </summary>
            public string PropertyValue
            {
                get
                { return _PropertyValue; }
                set
                { _PropertyValue = value; }
            }
        }
    }
