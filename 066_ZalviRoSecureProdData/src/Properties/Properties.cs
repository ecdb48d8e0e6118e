/*
 * Presents a user's properties as a view over a ModelParameters object loaded with the model path
 * "##". The property filter is adapted into a parameter filter for that load. All property data
 * comes from this single ModelParameters built in the constructor. GetProperties wraps each kept
 * parameter in a Property, and each Property reads its values back through this object by name.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.ProdData.Model;
using ZalviRo.Secure.ProdData.Properties.InfraStructure;

namespace ZalviRo.Secure.ProdData.Properties
{
    public class Properties : IProperties
    {
        IsechlpSXHelpers __isechlpSXHelpers;
        private ModelParameters _parameters;
        /// <summary>
        /// Null is replaced by a new sechlpSXHelpers, matching the behaviour in ModelParameters.
        /// </summary>
        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get { return __isechlpSXHelpers; }
            set 
            { 
                if(value == null)
                {
                    __isechlpSXHelpers = new sechlpSXHelpers(); 
                }
                else
                {
                    __isechlpSXHelpers = value;
                }
            }
        }

        public static Properties GetProperties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null)
        {
            return new Properties(userOrExternallyAuthenticatedString, filter);
        }

        public Properties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
        {
            _isechlpSXHelpers = isechlpSXHelpers;
            // With no filter given, every property is kept.
            if (filter == null)
            {
                filter = new GetAllPropertiesFilter();
            }

            // The check tests the argument, not the field. With no helper given, ModelParameters
            // builds its own. With one given, that same helper is passed on.
            if (isechlpSXHelpers == null)
            { 
                _parameters = ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, "##", new GetModelParametersFilterwithGetPropertiesFilter(filter));
            }
            else
            {
                _parameters = new ModelParameters(userOrExternallyAuthenticatedString, "##", new GetModelParametersFilterwithGetPropertiesFilter(filter), _isechlpSXHelpers);
            }
        }

        public string User
        {
            get
            {
                return _parameters.User;
            }
        }

        /// <summary>
        /// Creates new Property wrappers on each call, one per kept parameter.
        /// </summary>
        public IProperty[] GetProperties()
        {
            IModelParameter[] modelParameterCollection = _parameters.GetParameters();
            IList<IProperty> propertyCollection = new List<IProperty>();
            foreach (IModelParameter modelParameter in modelParameterCollection)
            {
                propertyCollection.Add(new Property(modelParameter, this));
            }
            return propertyCollection.ToArray();
        }
        
        /// <summary>
        /// An unknown name gives an empty array.
        /// </summary>
        internal string[] GetPropertyValues(string propertyName)
        {
            return _parameters.GetParameterValues(propertyName);
        }


    }
}
