/*
 * Resolves type names to Types by searching a given set of assemblies and caching the hits.
 * Depending on UseTypeGetTypeFirst, Type.GetType is tried either first or as the last resort. A
 * name that cannot be resolved throws TypeAccessException.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ZalviRo.Core.Xml.Serialization {

	public class TypeFinder : ITypeFinder {

        private Assembly[] _assembliesToSearch;

        public bool UseTypeGetTypeFirst { get; set; }

		/// <summary>
		/// Only names found in the listed assemblies are cached; results from Type.GetType are
		/// looked up again on each call.
		/// </summary>
		private ConcurrentDictionary<string, Type> _mapTypeNameToType = new ConcurrentDictionary<string, Type>();

        public TypeFinder( Assembly[] assembliesToSearch) {
            _assembliesToSearch = assembliesToSearch;
        }
        public TypeFinder( Assembly assemblyToSearch) : this( new Assembly[] { assemblyToSearch}) {;}
        public TypeFinder() : this( new Assembly[0]) {;}

        public Type GetType( string typeName) {
            Type t;

            if( UseTypeGetTypeFirst) {
                t = Type.GetType( typeName);
                if( null != t)
                    return t;
            }

            // Assemblies are tried in array order, and the first match wins.
            if( !_mapTypeNameToType.TryGetValue( typeName, out t)) { // if not already mapped, find by reflection
                foreach( Assembly a in _assembliesToSearch) {
                    t = a.GetType( typeName);
                    if( null != t) {
                        _mapTypeNameToType[ typeName] = t;
                        break;
                    }
                }

                // When Type.GetType was already tried up front, it is not repeated here.
                if( null == t && !UseTypeGetTypeFirst) {
                    t = Type.GetType( typeName);
                }

                if( null == t) {
                    throw new TypeAccessException( "Unable to find type: [" + typeName + "]");
                }
            }

            return t;
        }
    }
}
