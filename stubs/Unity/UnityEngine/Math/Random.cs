// Stand-in for Unity's UnityEngine.Random (stubs/Unity): plain, only the members BraviLor calls.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new();
        public static float value => (float)s_Random.NextDouble();
    }
}
