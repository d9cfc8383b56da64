// Stand-in for Unity's Texture: an image asset, only held by reference.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
