// Stand-in for Unity's UnityEngine.Shader (a named shader; Find returns one shader per name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shadersByName = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!shadersByName.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                shadersByName[name] = shader;
            }
            return shader;
        }
    }
}
