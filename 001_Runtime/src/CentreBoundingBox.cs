/*
 * Builds up a world-space box. The constructor offsets a local BoundingBox by a centre, and each
 * Add widens the bounds to cover another offset box, so the result is their union.
 */
using UnityEngine;

namespace Valsafen
{
    public class AbsoluteBoundingBox
    {
        public float minX;
        public float minY;
        public float minZ;
        public float maxX;
        public float maxY;
        public float maxZ;

        public AbsoluteBoundingBox(BoundingBox boundingBox, Vector3 center)
        {
            minX = center.x + boundingBox.minX;
            minY = center.y + boundingBox.minY;
            minZ = center.z + boundingBox.minZ;
            maxX = center.x + boundingBox.maxX;
            maxY = center.y + boundingBox.maxY;
            maxZ = center.z + boundingBox.maxZ;
        }

        /// <summary>
        /// Each bound only moves outward. A ±1 box at (5,0,0) gives x 4..6; adding a ±1 box at
        /// (8,0,0) raises maxX to 9 while minX stays 4.
        /// </summary>
        public void Add(BoundingBox boundingBox, Vector3 center)
        {
            if (boundingBox.minX + center.x < minX)
                minX = boundingBox.minX + center.x;
            if (boundingBox.minY + center.y < minY)
                minY = boundingBox.minY + center.y;
            if (boundingBox.minZ + center.z < minZ)
                minZ = boundingBox.minZ + center.z;
            if (boundingBox.maxX + center.x > maxX)
                maxX = boundingBox.maxX + center.x;
            if (boundingBox.maxY + center.y > maxY)
                maxY = boundingBox.maxY + center.y;
            if (boundingBox.maxZ + center.z > maxZ)
                maxZ = boundingBox.maxZ + center.z;
        }

        /// <summary>
        /// Half the min-to-max diagonal. For the example above, x 4..9 with y and z -1..1 gives
        /// sqrt(33)/2 ≈ 2.87.
        /// </summary>
        public float Radius =>
            Vector3.Distance(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ)) / 2;

        public Vector3 Center => new Vector3(0.5f * (maxX + minX), 0.5f * (maxY + minY), 0.5f * (maxZ + minZ));
    }
}
