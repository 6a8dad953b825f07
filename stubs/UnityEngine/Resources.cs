// Stand-in for Unity's Resources and TextAsset (text files from the Resources folder beside the program).
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string textValue;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            textValue = text;
        }

        public string text
        {
            get { return textValue; }
        }

        public override string ToString()
        {
            return textValue;
        }
    }

    public static class Resources
    {
        private static readonly string[] extensions = { ".xml", ".txt", ".csv", ".bytes", "" };

        public static string rootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            foreach (string extension in extensions)
            {
                string file = Path.Combine(rootPath, path + extension);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return AsyncOperation.Done();
        }
    }
}
