// Stand-in for Unity's UnityEngine.UIElements.Visibility (stubs/Unity).
namespace UnityEngine.UIElements
{
    public enum Visibility { Visible, Hidden }
}
