/*
 * Pairs a node path with its PropertyNodeXO for COM callers, both fixed at construction.
 */
using System;
using System.Runtime.InteropServices;

[assembly: Guid("D0306B97-5BE6-4ed7-9C8B-EE4D051BE21B")]
// define [ComVisibleAttribute(true)] on all COM Visible classes
namespace ZalviRo.Web.Services.Client
{
    [ComVisible(true), Guid("D0306B97-5BE6-4ed7-9C8B-EE4D051BE21A")]
    public class NodePathAndPropertyNodeContainerXO : INodePathAndPropertyNodeContainer
    {
        string path;
        PropertyNodeXO node;
        public NodePathAndPropertyNodeContainerXO(string path, PropertyNodeXO node)
        {
            this.path = path;
            this.node = node;
        }

        #region INodePathAndPropertyNodeContainer Members

        /// <summary>
        /// Implemented explicitly, so Path and Node are reachable only through an
        /// INodePathAndPropertyNodeContainer reference, not through the class type.
        /// </summary>
        string INodePathAndPropertyNodeContainer.Path
        {
            get { return path; }
        }

        IPropertyNode INodePathAndPropertyNodeContainer.Node
        {
            get { return node ; }
        }

        #endregion
    }
}
