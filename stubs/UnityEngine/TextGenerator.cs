// Stand-in for Unity's UnityEngine.TextGenerator (breaks text into lines by an estimated character width; no glyphs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextGenerator
    {
        private const float CharacterWidthPerFontSize = 0.5f;

        private readonly List<UILineInfo> lineInfos = new List<UILineInfo>();

        public TextGenerator()
        {
        }

        public int lineCount
        {
            get { return lineInfos.Count; }
        }

        public IList<UILineInfo> lines
        {
            get { return lineInfos; }
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            lineInfos.Clear();
            string text = str ?? "";
            float lineHeight = settings.fontSize * settings.lineSpacing;
            float characterWidth = Mathf.Max(1f, settings.fontSize) * CharacterWidthPerFontSize;
            int charactersPerLine = Mathf.Max(1, Mathf.FloorToInt(settings.generationExtents.x / characterWidth));
            int start = 0;
            lineInfos.Add(new UILineInfo { startCharIdx = start, height = lineHeight });
            while (start < text.Length)
            {
                int next = NextLineStart(text, start, charactersPerLine);
                if (next >= text.Length && text[text.Length - 1] != '\n')
                {
                    break;
                }
                start = next;
                lineInfos.Add(new UILineInfo { startCharIdx = start, height = lineHeight });
            }
            return true;
        }

        private static int NextLineStart(string text, int start, int charactersPerLine)
        {
            int lastBreak = -1;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n')
                {
                    return i + 1;
                }
                if (i - start >= charactersPerLine)
                {
                    if (c == ' ')
                    {
                        return i + 1;
                    }
                    return lastBreak > start ? lastBreak : i;
                }
                if (c == ' ')
                {
                    lastBreak = i + 1;
                }
            }
            return text.Length;
        }
    }
}
