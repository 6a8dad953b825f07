// Stand-in for Unity's UnityEngine.UILineInfo (where a laid-out line starts and how tall it is).
namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
        public float height;
    }
}
