/*
 * Holds a scene object and a tag string, both set once in the constructor without checks.
 */
using UnityEngine;

namespace GarveRex.Events
{
    public class AddBulletin
    {
        public readonly GameObject theGameobject;
        public readonly string bulletinTag;

        public AddBulletin(GameObject go, string tag)
        {
            theGameobject = go;
            bulletinTag = tag;
        }
    }
}
