// Stand-in for Unity's UnityEngine.TextGenerationSettings (the size, spacing and area a TextGenerator lays text out in).
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public Vector2 generationExtents;
    }
}
