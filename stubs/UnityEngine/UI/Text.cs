// Stand-in for Unity's UnityEngine.UI.Text (keeps its string, size and spacing; no glyphs are drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;

        public Text()
        {
            color = new Color(0.19607843f, 0.19607843f, 0.19607843f, 1f);
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            TextGenerationSettings settings = new TextGenerationSettings();
            settings.fontSize = fontSize;
            settings.lineSpacing = lineSpacing;
            settings.generationExtents = extents;
            return settings;
        }
    }
}
