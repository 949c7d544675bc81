// Stand-in for the Hexamap library's MapShapeName attribute: the name a map shape goes by.
using System;

namespace Hexamap
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MapShapeNameAttribute : Attribute
    {
        public string Name { get; }

        public MapShapeNameAttribute(string name)
        {
            Name = name;
        }
    }
}
