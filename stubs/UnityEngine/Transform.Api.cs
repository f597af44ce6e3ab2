// Stand-in for the engine's Transform: the older child-count call that src/ still uses.
namespace UnityEngine
{
    public partial class Transform
    {
        public int GetChildCount() { return childCount; }
    }
}
