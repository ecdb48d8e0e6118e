/*
 * Describes a right type for display: its name, a localised description and the resource types it
 * applies to. The description comes from the global Secure resources when a matching key exists,
 * and from the source object otherwise.
 */
using ZalviRo.Driver.Interop.Secure;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Web;

namespace DVWEB
{
    public class SecureRightInfos
    {
        /// <summary>
        /// Starts as null, so a failed resource lookup leaves it null and triggers the fallback in
        /// the constructor; the empty constructor also leaves it null.
        /// </summary>
        private string _Description = null;
        private string _Name = string.Empty;
        private List<string> _ResourceType = new List<string>();

        public SecureRightInfos()
        {
        }
        public SecureRightInfos(IZalviRoRightInfos zalviroRightInfos)
        {
            this._Name = zalviroRightInfos.RightName;
            try
            {
                // The key is the right name with spaces turned into underscores; for example,
                // "Read Data" looks up "Read_Data".
                _Description = (string)HttpContext.GetGlobalResourceObject("Secure", zalviroRightInfos.RightName.Replace(' ', '_'));
            }
            catch (MissingManifestResourceException)
            {
            }
            // Null here means no resource entry was found, or the resource file was missing, since
            // that exception is swallowed above; the source description is then used.
            if (_Description == null)
            {
                _Description = zalviroRightInfos.Description;
            }
            // ToList copies the source's resource types into a new list.
            _ResourceType = zalviroRightInfos.ResourcesType.ToList<string>();
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public List<string> ResourceType
        {
            get
            {
                return _ResourceType;
            }
            set
            {
                _ResourceType = value;
            }
        }
    }
}
