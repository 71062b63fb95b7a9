/*
 * Wraps a single scene object reference, set once by the constructor and never reassigned.
 */
using UnityEngine;

namespace GarveRex.Events
{
    public class AddDecoWall
    {
        public readonly GameObject theGameobject;

        public AddDecoWall(GameObject go)
        {
            theGameobject = go;
        }
    }
}
