/*
 * Loads a model from a URL and draws its meshes at a transform with Graphics.DrawMesh, without
 * creating GameObjects. The constructor picks a shader based on whether a render pipeline is
 * present and starts Load at once, exposing the task as Loading. Load builds the data source and
 * model, requests a bundle for each target node and fills parts with a mesh and its own material.
 * Draw draws whatever parts exist so far, and Dispose destroys the base material and every mesh
 * and material in parts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Localization;
using ModelLoading;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Valsafen
{
    // Utility class for preview purposes that loads a scene into memory
    [SuppressMessage("ReSharper", "ReplaceWithSingleAssignment.True")]
    [SuppressMessage("ReSharper", "ReplaceWithSingleAssignment.False")]
    public class ScenePreview : IDisposable
    {
        public string url { get; private set; }
        public string hashCode { get; private set; }
        public int qualityLevel { get; private set; }
        public Task Loading { get; private set; }

        private Transform anchor;
        private ModelNode rootNode;
        private DataSource source;
        private Material baseMaterial;

        private static readonly System.Random random = new System.Random();
        private static Color RandomColor() { return new Color((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble()); }

        class MeshPart
        {            
            public Mesh mesh;
            public Material material;
        }

        private List<MeshPart> parts = new List<MeshPart>();

        public ScenePreview(string sourceUrl, string hashCode, Transform transform, int qualityLevel, CancellationToken cancellationToken)
        {
            url = sourceUrl;
            this.hashCode = hashCode;
            anchor = transform;
            this.qualityLevel = qualityLevel;

            // The shader name is chosen by whether a render pipeline is active; each part later
            // copies this material.
            if (ModelLoader.HasRenderPipeline())
            {
                baseMaterial = new Material(Shader.Find(StringResources.DecodedString135()));
            }
            else
            {
                baseMaterial = new Material(Shader.Find(StringResources.DecodedString20()));
            }

            // The task is stored rather than awaited, so the object is usable right away and parts
            // fill in when loading completes.
            Loading = Load(cancellationToken);
        }

        /// <summary>
        /// Replaces each node that has children with those children and keeps leaves as they are.
        /// </summary>
        private List<ModelNode> Flatten(List<ModelNode> c)
        {
            var result = new List<ModelNode>();
            foreach (var it in c)
            {
                if (it.Children.Length > 0)
                {
                    result.AddRange(it.Children);
                } else {
                    result.Add(it);
                }
            }
            return result;
        }
        /// <summary>
        /// Applies one flattening pass d times starting from c; for example, a root with children A
        /// and B, where A has A1 and A2, gives [A, B] for d = 1 and [A1, A2, B] for d = 2, and d =
        /// 0 gives [c].
        /// </summary>
        private List<ModelNode> Flatten(ModelNode c, int d)
        {
            var result = new List<ModelNode>();
            result.Add(c);
            for(int it = 0; it < d; it++)
            {
                result = Flatten(result);
            }
            return result;
        }

        [SuppressMessage("ReSharper", "MergeIntoNegatedPattern")]
        [SuppressMessage("ReSharper", "ReplaceSubstringWithRangeIndexer")]
        async Task Load(CancellationToken cancellationToken)
        {
            MaterialFlags flags = new MaterialFlags();
            flags.normals = NormalsMode.OriginalVertexNormals;

            DataSource asset = await SourceFactory.CreateSourceAsync(url, cancellationToken);
            source = asset;

            ModelImplementation impl = new ModelImplementation(source, hashCode, url, cancellationToken);
            ModelLoader.ModelLoadResult importResult = await ModelLoader.LoadModelAsync(source, impl, flags, cancellationToken);
            rootNode = importResult.Model;

            List<ModelNode> roots = new List<ModelNode>();
            ModelLoader.CollectTargets(rootNode, roots);

            List<NodeKey> keys = new List<NodeKey>();
            foreach (var node in roots)
            {
                // The requested level is capped at the node's last level; for example, last index
                // 3 and qualityLevel 5 request level 3.
                keys.Add(new NodeKey(node, Math.Min(node.GetLastLevelIndex(), this.qualityLevel)));
            }

            List<ModelBundle> bundles = await ModelLoader.LoadModelsAsync(keys, cancellationToken);

            foreach (var bundle in bundles)
            {
                MeshPart md = new MeshPart();
                md.mesh = bundle.MeshAsset;
                // Each part gets its own copy of baseMaterial, so setting its color and texture
                // leaves the other parts unchanged.
                md.material = new Material(baseMaterial);

                // Metallic-roughness materials use albedo and the main texture; others set an
                // integer shader property to 2 and use the diffuse color and map.
                if (bundle.MaterialAsset.usePbrMR)
                {
                    md.material.color = bundle.MaterialAsset.albedo;
                    md.material.mainTexture = bundle.MainTexture;
                }
                else
                {
                    md.material.SetInt(StringResources.DecodedString113(), 2);
                    md.material.color = bundle.MaterialAsset.diffuseColor;
                    md.material.mainTexture = bundle.DiffuseMap;
                }

                this.parts.Add(md);
            }
        }

        public void Draw()
        {
            foreach(var mesh in parts)
            {
                // Graphics.DrawMesh renders for the current frame only, so Draw has to be called
                // every frame; meshes go on layer 31 at the anchor's world matrix.
                Graphics.DrawMesh(mesh.mesh, anchor.localToWorldMatrix, mesh.material, 31);
            }
        }
        public void Dispose()
        {
            // Unity allows Object.Destroy only in play mode, so DestroyImmediate is used in the
            // editor.
            void Destroy(UnityEngine.Object o)
            {
                if (o != null)
                {
                    if (Application.isPlaying) { UnityEngine.Object.Destroy(o); }
                    else { UnityEngine.Object.DestroyImmediate(o); }
                }
            }

            if (baseMaterial != null) Destroy(baseMaterial);

            parts?.ForEach(m => { 
                Destroy(m.mesh); 
                Destroy(m.material);
            });
        }
    }
}
