/*
 * A map node that also records which kind of building stands there.
 */
using Types;

namespace Maps
{
    public class BuildingNode : MapNode
    {
        public BuildingType Type;
    }
}
