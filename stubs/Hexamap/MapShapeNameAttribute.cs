// Stand-in for the Hexamap library's MapShapeName attribute: the name a map shape goes by (nothing here reads it).
using System;

namespace Hexamap
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MapShapeNameAttribute : Attribute
    {
        public MapShapeNameAttribute(string name)
        {
        }
    }
}
