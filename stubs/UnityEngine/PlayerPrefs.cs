// Stand-in for Unity's UnityEngine.PlayerPrefs (kept between runs in a file in the data folder).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        private static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                {
                    ints = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(line => line.Split('\t')).ToDictionary(parts => parts[0], parts => int.Parse(parts[1])) : new Dictionary<string, int>();
                }
                return ints;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Ints.Remove(key);
            Save();
        }

        private static void Save()
        {
            File.WriteAllLines(FilePath, ints.Select(pair => pair.Key + "\t" + pair.Value));
        }

        internal static void Reset()
        {
            ints = null;
        }
    }
}
