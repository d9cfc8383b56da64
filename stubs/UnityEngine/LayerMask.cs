// Stand-in for Unity's LayerMask: layer names to numbers. Default is 0; the other names that
// the scripts use have fixed numbers; an unknown name gives -1.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Bike", 8 }, { "placeholderTrailer", 9 }, { "CargoItems", 10 }, { "Forklift", 11 },
            { "missionArea", 12 }, { "Road", 13 }, { "Terrain", 14 },
        };

        public static int NameToLayer(string layerName)
        {
            return layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}
