// Stand-in for Unity's UnityEngine.Application (data folder, quit request the host reads, frame rate setting).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistentDataPathValue;

        public static int targetFrameRate = -1;

        public static bool quitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPathValue == null)
                {
                    persistentDataPathValue = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                Directory.CreateDirectory(persistentDataPathValue);
                return persistentDataPathValue;
            }
            set { persistentDataPathValue = value; }
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void Reset()
        {
            quitRequested = false;
            targetFrameRate = -1;
        }
    }
}
