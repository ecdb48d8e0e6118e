/*
 * Loads a model file's parameters for one user in the constructor, through the helper wrapper, and
 * then serves all later reads from memory. The helper returns names and values as two parallel
 * arrays. A filter decides which names are kept, and every name is kept when no filter is given.
 * Kept values are grouped into a case-insensitive map from name to value list. GetParameters wraps
 * each distinct name in a ModelParameter that points back to this object, and GetParameterValues
 * returns a copy of one name's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SECHLPSXLib;
using ZalviRo.Secure.ProdData.Model.InfraStructure;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Model
{
    public class ModelParameters : IModelParameters
    {
        IsechlpSXHelpers __isechlpSXHelpers;
        /// <summary>
        /// Assigning null stores a new sechlpSXHelpers instead, so after the constructor's
        /// assignment the helper is never null.
        /// </summary>
        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get { return __isechlpSXHelpers; }
            set
            {
                if (value == null)
                {
                    __isechlpSXHelpers = new sechlpSXHelpers();
                }
                else
                {
                    __isechlpSXHelpers = value;
                }
            }
        }


        public static ModelParameters GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null)
        {
            return new ModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }

        public ModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
        {
            // Must come before the GetParameters call below, which uses the helper.
            _isechlpSXHelpers = isechlpSXHelpers;

            // Only the parsed user is stored. The raw string is what is passed on to the helper
            // below.
            UserAndAuthenticationMode userAndAuthenticationMode = UserAndAuthenticationMode.FromString(userOrExternallyAuthenticatedString, true);

            _user = userAndAuthenticationMode.User;
            _modelFilePath = modelFilePath;

            if (filter == null)
            {
                filter = new GetAllModelParametersFilter();
            }

            object ModelParametersNames, ModelParametersValues;
            _isechlpSXHelpers.GetParameters(userOrExternallyAuthenticatedString, modelFilePath, out ModelParametersNames, out ModelParametersValues);

            // The helper hands back untyped objects, and these casts expect string arrays. Values
            // are matched by position, so values[i] belongs to names[i].
            string[] names = (string[])ModelParametersNames;
            string[] values = (string[])ModelParametersValues;

            
            // A name that comes back more than once collects all its values in order. For example,
            // names {A, a, B} with values {1, 2, 3} give A -> [1, 2] and B -> [3], because keys
            // ignore case and the first spelling seen becomes the key.
            for (int namesIndex = 0; namesIndex < names.Length; namesIndex++)
            {
                string name = names[namesIndex];

                if (filter.IncludeThisParameter(name))
                {
                    IList<string> valuesList;
                    if (!_mapParameterToValues.TryGetValue(name, out valuesList))
                    {
                        valuesList = new List<string>();
                        _mapParameterToValues[name] = valuesList;

                    }

                    valuesList.Add( values[namesIndex]);
                }
            }

        }


        /// <summary>
        /// Field initializers run before the constructor body, so the map already exists when the
        /// loop fills it.
        /// </summary>
        private Dictionary<string, IList<string>> _mapParameterToValues = new Dictionary<string, IList<string>>(StringComparer.InvariantCultureIgnoreCase);

        private string _user;
        public string User
        {
            get { return _user; }
        }

        private string _modelFilePath;
        public string ModelFilePath
        {
            get { return _modelFilePath; }
        }


        /// <summary>
        /// Builds new wrappers on every call, one for each distinct name, in dictionary key order.
        /// </summary>
        public IModelParameter[] GetParameters()
        {
            List<IModelParameter> list = new List<IModelParameter>();

            foreach (string name in _mapParameterToValues.Keys)
            {
                list.Add(new ModelParameter(name, this));
            }
            
            return list.ToArray();
        }

        /// <summary>
        /// An unknown name yields an empty array instead of an exception. ToArray gives the caller
        /// a copy, so changing it leaves the stored list untouched.
        /// </summary>
        internal string[] GetParameterValues(string parameterName)
        {
            IList<string> values;
            if (!_mapParameterToValues.TryGetValue(parameterName, out values))
            {
                values = new List<string>();
            }

            return values.ToArray();
        }
    }
}
