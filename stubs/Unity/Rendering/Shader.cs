// Stand-in of UnityEngine.Shader: a named shader; Find gives one for any name (there are no shader files to look in).
namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        public static Shader Find(string name)
        {
            return string.IsNullOrEmpty(name) ? null : new Shader { name = name };
        }
    }
}
