/*
 * Plain serializable data for one material, with no methods. The fields form a metallic-roughness
 * group (albedo to occlusionUvOffset) and a specular-glossiness group (diffuseColor to
 * specularGlossinessUvOffset); usePbrMR is true by default. A field absent from the JSON keeps its
 * initializer: white colours, roughness 1, cutoff 0.5, unit scales.
 */
using System;
using UnityEngine;

namespace Valsafen
{
    /// <summary>A material of the model as the container's JSON describes it (metallic-roughness or specular-glossiness).</summary>
    [Serializable]
    public class XrgcMaterial
    {
        public bool usePbrMR = true;
        public bool unlit;
        public bool doubleSided;
        /// <summary>0 opaque, 1 blend, 2 mask.</summary>
        public byte alphaMode;
        public float alphaCutoff = 0.5f;

        public Vector4 albedo = new Vector4(1f, 1f, 1f, 1f);
        /// <summary>
        /// Each UvScale and UvOffset pair is a texture's tiling and offset. The defaults (1,1) and
        /// (0,0) leave coordinates unchanged, and scale (2,2) repeats the texture twice on each
        /// axis.
        /// </summary>
        public Vector2 albedoUvScale = new Vector2(1f, 1f);
        public Vector2 albedoUvOffset;
        public float roughness = 1f;
        public float metalness;
        public Vector2 metalRoughnessUvScale = new Vector2(1f, 1f);
        public Vector2 metalRoughnessUvOffset;
        public Vector3 emissiveScale;
        public Vector2 emissiveUvScale = new Vector2(1f, 1f);
        public Vector2 emissiveUvOffset;
        public float normalScale = 1f;
        public Vector2 normalUvScale = new Vector2(1f, 1f);
        public Vector2 normalUvOffset;
        public float occlusionScale = 1f;
        public Vector2 occlusionUvScale = new Vector2(1f, 1f);
        public Vector2 occlusionUvOffset;

        public Vector4 diffuseColor = new Vector4(1f, 1f, 1f, 1f);
        public Vector2 diffuseUvScale = new Vector2(1f, 1f);
        public Vector2 diffuseUvOffset;
        public Vector3 specularColor;
        public float glossiness;
        public Vector2 specularGlossinessUvScale = new Vector2(1f, 1f);
        public Vector2 specularGlossinessUvOffset;
    }
}
