/*
 * Holds one scene object reference, assigned once by the constructor and exposed read-only.
 */
using UnityEngine;

namespace GarveRex.Events
{
    public class AddPolygonStreamModel
    {
        public readonly GameObject theGameobject;

        public AddPolygonStreamModel(GameObject go)
        {
            theGameobject = go;
        }
    }
}
