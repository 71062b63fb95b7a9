/*
 * An axis-aligned box stored as six min/max floats, with helpers for centre, size, volume, surface
 * area and distance to a point. Every helper reads the fields directly, and none checks that a min
 * is not above its max.
 */
using UnityEngine;

namespace Valsafen
{
    public struct BoundingBox
    {
        public float minX;
        public float minY;
        public float minZ;
        public float maxX;
        public float maxY;
        public float maxZ;

        public BoundingBox(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
        {
            this.minX = minX;
            this.minY = minY;
            this.minZ = minZ;
            this.maxX = maxX;
            this.maxY = maxY;
            this.maxZ = maxZ;
        }

        public Vector3 GetCentre()
        {
            return new Vector3(0.5f * (maxX + minX), 0.5f * (maxY + minY), 0.5f * (maxZ + minZ));
        }

        public Vector3 GetDimensions()
        {
            return new Vector3(maxX - minX, maxY - minY, maxZ - minZ);
        }

        private static float PointLineDist(float x, float min, float max)
        {
            if (x < min)
            {
                return min - x;
            }
            else if (x > max)
            {
                return x - max;
            }

            return 0;
        }

        /// <summary>
        /// The per-axis gaps are combined as a Euclidean length. For a box spanning 0..1 on every
        /// axis and the point (3, 0.5, -4), the gaps are 2, 0 and 4, giving sqrt(20) ≈ 4.47. Any
        /// point inside the box gives 0.
        /// </summary>
        public float Distance(Vector3 point)
        {
            float distance_to_x = PointLineDist(point.x, minX, maxX);
            float distance_to_y = PointLineDist(point.y, minY, maxY);
            float distance_to_z = PointLineDist(point.z, minZ, maxZ);

            return Mathf.Sqrt(distance_to_x * distance_to_x + distance_to_y * distance_to_y +
                              distance_to_z * distance_to_z);
        }

        public float DistanceToCentre(Vector3 point)
        {
            return Vector3.Distance(point, GetCentre());
        }

        public bool ContainsPoint(Vector3 point)
        {
            return (point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY 
                                         && point.z >= minZ && point.z <= maxZ);
        }

        public float GetVolume()
        {
            return (maxX - minX) * (maxY - minY) * (maxZ - minZ);
        }

        /// <summary>
        /// Returns the edge of a cube with the same volume. A 2×4×8 box has volume 64 and returns
        /// 4. A negative volume from an inverted axis makes Pow return NaN.
        /// </summary>
        public float GetCubeEdgeLength()
        {
            return Mathf.Pow(GetVolume(), 1.0f / 3.0f);
        }

        public float GetMedianEdgeLength()
        {
            // Passes the three edge lengths in x, y, z order to ModelLoader.Clamp and returns its
            // result.
            return global::ModelLoading.ModelLoader.Clamp(maxX - minX, maxY - minY, maxZ - minZ);
        }

        /// <summary>
        /// Computes twice the sum of the three face products; the 2×4×8 box gives 2·(8+32+16) =
        /// 112.
        /// </summary>
        public float GetSurfaceArea()
        {
            float a = maxX - minX;
            float b = maxY - minY;
            float c = maxZ - minZ;

            float f_xy = 2 * a * b;
            float f_zy = 2 * c * b;
            float f_xz = 2 * c * a;

            return f_xy + f_zy + f_xz;
        }
    }
}
