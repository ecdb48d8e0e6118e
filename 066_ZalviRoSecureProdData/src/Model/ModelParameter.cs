/*
 * Represents one named model parameter that stores no values of its own. Each read asks the owning
 * ModelParameters for the current value list of this name.
 */
namespace ZalviRo.Secure.ProdData.Model
{
    class ModelParameter : IModelParameter
    {
        private string _name;
        private ModelParameters _modelParameters;

        public ModelParameter(string name, ModelParameters modelParameters)
        {
            this._name = name;
            this._modelParameters = modelParameters;
        }

        public IModelParameters Parameters
        {
            get { return _modelParameters; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns a new array on each call. A name missing from the owner gives an empty array.
        /// </summary>
        public string[] GetValues()
        {
            return _modelParameters.GetParameterValues(Name);
        }

        public override string ToString()
        {
            // Produces "name:v1,v2," with a comma after every value, including the last one. With
            // no values the result is just "name:".
            string str = Name + ":";
            foreach (string v in GetValues())
            {
                str += v + ",";
            }
            return str;
        }
    }
}
