/*
 * Lightweight view of one named parameter. It stores only its name and its owning ModelParameters,
 * and fetches its values from the owner on each request.
 */
namespace ZalviRo.Secure.ProdData.Model
{
    internal class ModelParameter : IModelParameter
    {
        private ModelParameters _modelParameters;
        private string _name;

        #region IModelParameter Members

        public ModelParameter(string name, ModelParameters modelParameters)
        {
            _name = name;
            _modelParameters = modelParameters;
        }

        public IModelParameters Parameters
        {
            get
            {
                return _modelParameters;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// The lookup in the owner ignores case, and a name that is not present yields an empty
        /// array.
        /// </summary>
        public string[] GetValues()
        {
            return _modelParameters.GetParameterValues(this.Name);
        }

        /// <summary>
        /// Builds the name, a colon, then each value followed by a comma, e.g. "Region:EU,US,"
        /// keeping the trailing comma; a parameter with no values gives "Region:".
        /// </summary>
        public override string ToString()
        {
            string data;

            data = this.Name + ":";

            foreach (string value in this.GetValues())
            {
                data = data + value + ",";

            }

            return data;
        }

        #endregion
    }
}
