// Stand-in for the Unity engine's SortingGroup, and the engine namespaces that the scripts import but take nothing from.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.U2D
{
    static class Placeholder
    {
    }
}

namespace UnityEngine.Serialization
{
    static class Placeholder
    {
    }
}
