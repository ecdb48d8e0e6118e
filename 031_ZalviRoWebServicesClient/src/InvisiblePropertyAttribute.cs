/*
 * Marker attribute with no data, allowed on any code element.
 */
using System;

namespace ZalviRo.Web.Services.Client
{
    [AttributeUsage(AttributeTargets.All)]
    public class InvisiblePropertyAttribute : System.Attribute
    {
        public InvisiblePropertyAttribute()
        {
        }
    }
}
