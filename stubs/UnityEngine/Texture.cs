// Stand-in for Unity's UnityEngine.Texture (an image asset's size; no pixels are drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }
}
