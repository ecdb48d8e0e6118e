/*
 * Serializable holder for one right: its name, its action and the resources it applies to. It can
 * be built empty, from a name alone, or copied from a source right object.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Driver.Interop.Secure;
using System.Linq;

namespace DVWEB
{
    [Serializable]
    public class SecureRight
    {
        private string _RightName = string.Empty;
        /// <summary>
        /// Action reads "Undefined" until it is set or copied from a ZalviRoRight. The name-only
        /// constructor keeps this default and an empty resource list.
        /// </summary>
        private string _Action = "Undefined";
        private List<string> _RightResources = new List<string>();

        public SecureRight()
        {
        }
        public SecureRight(string rightName)
        {
            _RightName = rightName;
        }
        public SecureRight(ZalviRoRight zalviroRight)
        {
            this._RightName = zalviroRight.RightName;
            this._Action = zalviroRight.Action;
            // ToList builds a new list, so edits through RightResources do not reach the source's
            // Resources; a null Resources makes ToList throw.
            this._RightResources = zalviroRight.Resources.ToList<string>();

        }

        public string RightName
        {
            get
            {
                return _RightName;
            }
            set
            {
                _RightName = value;
            }
        }

        public string Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        public List<string> RightResources
        {
            get
            {
                return _RightResources;
            }
            // The setter accepts any list, including null, and replaces the list built at
            // construction.
            set
            {
                _RightResources = value;
            }
        }

    }
}
