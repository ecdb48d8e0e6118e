/*
 * A named property that wraps one model parameter and its owning Properties. The name comes from
 * the parameter, while the values are fetched on each call through Properties by that name.
 */
using ZalviRo.Secure.ProdData.Model;

namespace ZalviRo.Secure.ProdData.Properties
{
    class Property : IProperty
    {
        private IModelParameter _parameter;
        private Properties _properties;
        
        public Property(IModelParameter parameter, Properties properties)
        {
            this._parameter = parameter;
            this._properties = properties;
        }

        public IProperties Properties
        {
            get { return _properties; }
        }

        public string Name
        {
            get { return _parameter.Name; }
        }

        public string[] GetValues()
        {
            return _properties.GetPropertyValues(Name);
        }

        public override string ToString()
        {
            // Uses the same format as ModelParameter: "name:v1,v2,", with a comma after every
            // value.
            string str = Name + ":";
            foreach (string v in GetValues())
            {
                str += v + ",";
            }
            return str;
        }

    }
}
