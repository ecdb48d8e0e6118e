/*
 * Holds one property definition as plain get/set fields and is exposed to COM, so unmanaged
 * callers can create it and read it. No member checks or changes its input, so values pass through
 * exactly as given. Callers either create it empty and assign each property, or use the
 * seven-argument constructor.
 */
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{

    [ComVisible(true)]
    [Guid("8B5AEAA6-D5A6-4325-98F1-9BAF059D0A35")]
    public class ZalviRoProperty : IZalviRoProperty
    {
        #region Properties

        private int _PropertyID;

        public int PropertyID
        {
            get { return _PropertyID; }
            set { _PropertyID = value; }
        }
        
        private string _PropertyCompany;
        
        public string PropertyCompany
        {
            get { return _PropertyCompany; }
            set { _PropertyCompany = value; }
        }

        private string _PropertyName;

        public string PropertyName
        {
            get { return _PropertyName; }
            set { _PropertyName = value; }
        }

        private int _PropertyType;

        public int PropertyType
        {
            get { return _PropertyType; }
            set { _PropertyType = value; }
        }

        private string _PropertyADAttr;

        public string PropertyADAttr
        {
            get { return _PropertyADAttr; }
            set { _PropertyADAttr = value; }
        }

        private string _PropertyModel;
        public string PropertyModel
        {
            get { return _PropertyModel; }
            set { _PropertyModel = value; }
        }

        private string _PropertyDesc;
        public string PropertyDesc
        {
            get { return _PropertyDesc; }
            set { _PropertyDesc = value; }
        }

        private string _PropertyValue;
        public string PropertyValue
        {
            get { return _PropertyValue; }
            set { _PropertyValue = value; }
        }
        #endregion

        /// <summary>
        /// Assigns each value through its property. PropertyADAttr is not a parameter, so it stays
        /// null unless it is set afterwards. The model argument comes last, after propValue.
        /// </summary>
        public ZalviRoProperty(int propID, string propCompany, string propName, int propType, string propDesc, string propValue, string model)
        {
            this.PropertyID = propID;
            this.PropertyCompany = propCompany;
            this.PropertyName = propName;
            this.PropertyType = propType;
            this.PropertyDesc = propDesc;
            this.PropertyValue = propValue;
            this.PropertyModel = model;
        }

        /// <summary>
        /// Leaves every string null and both ints at zero. COM creation needs this public
        /// parameterless constructor.
        /// </summary>
        public ZalviRoProperty()
        {

        }
    }
}
