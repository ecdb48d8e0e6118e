/*
 * Loads a user's model parameters through the helper's GetParameters call and groups them into a
 * case-insensitive map from each name to its list of values. The constructor takes the user from
 * the passed string, fetches parallel name and value arrays, and keeps only the names the filter
 * accepts. GetParameters hands out ModelParameter views that call back into GetParameterValues, so
 * the map is the one shared store, and only the constructor writes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.ProdData.Model.InfraStructure;
using LinqToSecurity.SentryOne;

namespace ZalviRo.Secure.ProdData.Model
{
    public class ModelParameters : IModelParameters
    {
        private string _user;
        private string _modelFilePath;
        /// <summary>
        /// The setter substitutes a new sechlpSXHelpers when given null, so the constructor's
        /// optional helper argument still leads to a usable instance.
        /// </summary>
        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get
            {
                return __isechlpSXHelpers;
            }
            set
            {
                if (null == value)
                {
                    __isechlpSXHelpers = new sechlpSXHelpers();
                }
                else
                {
                    __isechlpSXHelpers = value;
                }

            }
        }
        private IsechlpSXHelpers __isechlpSXHelpers;

        public static ModelParameters GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null)
        {
            return new ModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }

        /// <summary>
        /// Keys compare ignoring case under the invariant culture, so names that differ only in
        /// case merge into one entry.
        /// </summary>
        private Dictionary<string, IList<string>> _mapParameterToValues = new Dictionary<string, IList<string>>(StringComparer.InvariantCultureIgnoreCase);


        public ModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
        {
            _isechlpSXHelpers = isechlpSXHelpers;

            UserManagement.UserAndAuthenticationMode userAndAuthenticationMode;

            // Only the user part is kept, while the full original string is still passed to the
            // helper below.
            userAndAuthenticationMode = UserManagement.UserAndAuthenticationMode.FromString(userOrExternallyAuthenticatedString, true);
            _user = userAndAuthenticationMode.User;

            _modelFilePath = modelFilePath;

            if (filter == null)
            {
                filter = new GetAllModelParametersFilter();
            }

            object names;
            object values;
            // Names and values come back as untyped objects and are cast to string arrays; each
            // value is read at the same index as its name, so the two arrays must line up.
            _isechlpSXHelpers.GetParameters(userOrExternallyAuthenticatedString, modelFilePath, out names, out values);

            string[] parameterNames = (string[])names;
            string[] parameterValues = (string[])values;

            for (int i = 0; i < parameterNames.Length; i++)
            {
                string name = parameterNames[i];
                if (filter.IncludeThisParameter(name))
                {
                    IList<string> values1;
                    // A repeated name appends to the existing list, e.g. names [A, a, B] with
                    // values [1, 2, 3] give A -> [1, 2] and B -> [3].
                    if (_mapParameterToValues.TryGetValue(name, out values1))
                    {

                    }
                    else
                    {
                        values1 = new List<string>();
                        _mapParameterToValues[name] = values1;
                    }
                    values1.Add(parameterValues[i]);
                }
            }

        }

        #region IModelParameters Members


        public string User
        {
            get { return _user; }
        }

        public string ModelFilePath
        {
            get { return _modelFilePath; }
        }

        /// <summary>
        /// Builds one new wrapper per distinct name on each call, in the dictionary's enumeration
        /// order.
        /// </summary>
        public IModelParameter[] GetParameters()
        {
            List<IModelParameter> parameters = new List<IModelParameter>();

            foreach (string name in _mapParameterToValues.Keys)
            {
                parameters.Add(new ModelParameter(name, this));
            }

            return parameters.ToArray();
        }

        #endregion

        internal string[] GetParameterValues(string parameterName)
        {
            IList<string> values;
            // A missing name returns an empty array rather than null, and ToArray returns a new
            // array, so callers cannot alter the stored list.
            if (!_mapParameterToValues.TryGetValue(parameterName, out values))
            {
                values = new List<string>();
            }
            return values.ToArray();
        }
    }
}
