/*
 * Wraps one model parameter as a named property tied to its owning Properties object. The name
 * comes from the parameter. Values are not stored here but fetched from the owner on every
 * GetValues call.
 */
using System.Diagnostics.Contracts;
using ZalviRo.Secure.ProdData.Model;
using ZalviRo.Secure.ProdData.Properties.InfraStructure;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Properties
{
    internal class Property : IProperty
    {
        #region Implementation

        IModelParameter _parameter;
        Properties _properties;
        public Property(IModelParameter parameter, Properties properties)
        {
            _parameter = parameter;
            _properties = properties;
        }

        public IProperties Properties
        {
            get
            {
                return _properties;
            }
        }

        public string Name
        {
            get
            {
                return _parameter.Name;
            }
        }
        #endregion

        public string[] GetValues()
        {
            return _properties.GetPropertyValues(this.Name);
        }

        public override string ToString() 
        {
            // Every value, including the last, is followed by a comma. For example, name "Color"
            // with values red and blue gives "Color:red,blue,".
            string s = this.Name + ":";
            foreach(string v in this.GetValues()) {
                s = s + v + ",";
            }
            return s;
        }

    }
}
