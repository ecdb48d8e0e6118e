/*
 * Exposes a user's properties by loading model parameters for the fixed path "##" and wrapping
 * each one as a Property. The given properties filter is adapted into a model parameter filter, so
 * selection happens while the parameters load. Property objects receive this instance, and
 * GetPropertyValues forwards name lookups to the loaded ModelParameters, so all values come from
 * one map built at construction.
 */
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Secure.ProdData.Model;

namespace ZalviRo.Secure.ProdData.Properties
{
    public class Properties : IProperties
    {
        #region IProperties Members

        /// <summary>
        /// Assigning null falls back to a new sechlpSXHelpers.
        /// </summary>
        private LinqToSecurity.SentryOne.IsechlpSXHelpers _isechlpSXHelpers
        {
            get
            {
                return __isechlpSXHelpers;
            }
            set
            {
                if (null == value)
                {
                    __isechlpSXHelpers = new LinqToSecurity.SentryOne.sechlpSXHelpers();
                }
                else
                {
                    __isechlpSXHelpers = value;
                }

            }
        }
        private LinqToSecurity.SentryOne.IsechlpSXHelpers __isechlpSXHelpers;
        private ZalviRo.Secure.ProdData.Model.ModelParameters _parameters;

        public static Properties GetProperties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null)
        {
            return new Properties(userOrExternallyAuthenticatedString, filter);
        }

        public Properties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null, LinqToSecurity.SentryOne.IsechlpSXHelpers isechlpSXHelpers = null)
        {
            _isechlpSXHelpers = isechlpSXHelpers;

            if (filter == null)
            {
                filter = new InfraStructure.GetAllPropertiesFilter();
            }

            // Without a helper from the caller, the factory path is taken and ModelParameters
            // chooses its own default helper; otherwise the given helper is passed through.
            if (null == isechlpSXHelpers)
            {
                _parameters = ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, "##",
                    new InfraStructure.GetModelParametersFilterwithGetPropertiesFilter(filter));
            }
            else
            {
                _parameters = new ModelParameters(userOrExternallyAuthenticatedString, "##",
                     new InfraStructure.GetModelParametersFilterwithGetPropertiesFilter(filter), _isechlpSXHelpers);

            }
        }

        public string User
        {
            get
            {
                return _parameters.User;
            }
        }

        public IProperty[] GetProperties()
        {
            IModelParameter[] parameters;
            // Builds a new Property wrapper for each parameter on every call.
            parameters = _parameters.GetParameters();
            IList<IProperty> properties = new List<IProperty>();

            foreach (IModelParameter parameter in parameters)
            {
                properties.Add(new Property(parameter, this));
            }

            return properties.ToArray<IProperty>();
        }

        internal string[] GetPropertyValues(string propertyName)
        {
            // The lookup ignores case, and an unknown name gives an empty array.
            return _parameters.GetParameterValues(propertyName);
        }


        #endregion
    }

}
