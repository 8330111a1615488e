// Stand-in for Odin Inspector: the scripts import its namespace; their [ReadOnly] is the program's own attribute.
namespace Sirenix.OdinInspector
{
    static class Placeholder
    {
    }
}
