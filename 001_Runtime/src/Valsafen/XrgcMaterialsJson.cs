using System.Collections.Generic;

namespace Valsafen
{
    /// <summary>The materials of the container's root JSON, by name.</summary>
    internal class XrgcMaterialsJson
    {
        public Dictionary<string, XrgcMaterial> materials;
    }
}
