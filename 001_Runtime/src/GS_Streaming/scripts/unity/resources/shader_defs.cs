/*
 * Chooses a render path once and builds materials to match it. Initialize inspects
 * GraphicsSettings.renderPipelineAsset. With no asset it selects the built-in path; an asset whose
 * type name contains a stored string selects the universal path; any other asset logs an error and
 * selects neither. CreateMaterial then picks a shader from its flags and, on the built-in path,
 * sets blending and render queue from alphaMode. With neither path selected it returns null.
 */
using System;
using Localization;
using Valsafen;
using Unity.Burst;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace ModelLoading
{
    static class MaterialFactory
    {
        /// <summary>
        /// Set before the pipeline check, so an unrecognised pipeline is not re-examined on later
        /// calls.
        /// </summary>
        private static bool initialized;
        private static bool useBuiltInPipeline;
        private static bool useUniversalPipeline;

        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;
            var pipelineAsset = GraphicsSettings.renderPipelineAsset;
            if (pipelineAsset != null)
            {
                if (((object)pipelineAsset).GetType().Name.Contains(StringResources.DecodedString18()))
                {
                    useUniversalPipeline = true;
                    return;
                }
                Debug.LogError(StringResources.DecodedString19());
                return;
            }

            useBuiltInPipeline = true;
        }

        /// <summary>
        /// Initialize must run first; until then both flags are false and the result is null.
        /// </summary>
        public static Material CreateMaterial(bool lit, byte alphaMode, bool variant, bool unlit)
        {
            if (useBuiltInPipeline)
            {
                Material material;
                // The unlit branch returns right after choosing a shader, with no alpha setup, and
                // lit is not consulted.
                if (unlit)
                {
                    material = variant ? new Material(Shader.Find(StringResources.DecodedString21())) : new Material(Shader.Find(StringResources.DecodedString20()));
                    return material;
                }

                if (lit)
                {
                    material = variant ? new Material(Shader.Find(StringResources.DecodedString23())) : new Material(Shader.Find(StringResources.DecodedString22()));
                }
                else
                {
                    material = variant ? new Material(Shader.Find(StringResources.DecodedString25())) : new Material(Shader.Find(StringResources.DecodedString24()));
                }

                // Maps alphaMode 2 to mode 1 and alphaMode 1 to mode 2; any other byte (0, or 3 to
                // 255) gives mode 0, which writes the float and changes nothing else.
                var mode = alphaMode == 2 ? 1f : alphaMode == 1 ? 2f : 0f;
                material.SetFloat(StringResources.DecodedString26(), mode);

                // Mode 2 uses source-alpha over one-minus-source-alpha blending, sets the integer
                // property to 0, and switches to the transparent queue so it draws after opaque
                // geometry.
                if (mode == 2f)
                {
                    material.SetFloat(StringResources.DecodedString26(), 2f);
                    material.SetInt(StringResources.DecodedString27(), (int)BlendMode.SrcAlpha);
                    material.SetInt(StringResources.DecodedString28(), (int)BlendMode.OneMinusSrcAlpha);
                    material.SetInt(StringResources.DecodedString29(), 0);
                    material.DisableKeyword(StringResources.DecodedString30());
                    material.EnableKeyword(StringResources.DecodedString31());
                    material.DisableKeyword(StringResources.DecodedString32());
                    material.renderQueue = (int)RenderQueue.Transparent;
                }

                // Mode 1 uses One/Zero blending, which replaces the destination, sets the integer
                // property to 1, and uses the alpha-test queue.
                if (mode == 1f)
                {
                    material.SetFloat(StringResources.DecodedString26(), 1f);
                    material.SetInt(StringResources.DecodedString27(), (int)BlendMode.One);
                    material.SetInt(StringResources.DecodedString28(), (int)BlendMode.Zero);
                    material.SetInt(StringResources.DecodedString29(), 1);
                    material.EnableKeyword(StringResources.DecodedString30());
                    material.DisableKeyword(StringResources.DecodedString31());
                    material.DisableKeyword(StringResources.DecodedString32());
                    material.renderQueue = (int) RenderQueue.AlphaTest;
                }

                return material;
            }
            else if (useUniversalPipeline)
            {
                // On the universal path any nonzero alphaMode counts as transparent; only variant
                // and transparency pick among the four shaders, and lit and unlit are ignored.
                var isTransparent = alphaMode != 0;
                if (variant)
                {
                    if (!isTransparent)
                    {
                        return new Material(Shader.Find(StringResources.DecodedString33()));
                    }

                    return new Material(Shader.Find(StringResources.DecodedString34()));
                }

                if (!isTransparent)
                {
                    return new Material(Shader.Find(StringResources.DecodedString35()));
                }

                return new Material(Shader.Find(StringResources.DecodedString36()));
            }

            return null;
        }
    }
}
