/*
 * Holds the assets for one level of detail of one streamed node. It resolves the node's per-level
 * keys into shared mesh, material and texture objects, sums their download size and loads them
 * into a ModelBundle. The constructor does the lookups once and counts each distinct asset
 * location a single time, using a pooled set. LoadAsync runs one call at a time per instance and
 * starts every acquisition before awaiting any, so the downloads overlap. When its token is
 * cancelled it gives back what it took, and ReleaseTextures gives back all leases and the geometry
 * when the level is dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ModelLoading
{
    internal class PrimitiveLoader
    {
        public ModelNode Owner;
        public int Level;
        public int TriangleCount;
        public MeshAsset Geometry;
        public Valsafen.XrgcMaterial Material;
        public TextureLease ColorMap;
        public TextureLease EmissiveMap;
        public TextureLease MetRoughMap;
        public TextureLease OcclusionMap;
        public TextureLease NormalMap;
        public TextureLease DiffuseMap;
        public TextureLease SpecularGlossinessMap;
        public long ByteSize;
        /// <summary>
        /// Lets only one LoadAsync run at a time on this instance. It is released in LoadAsync's
        /// finally block.
        /// </summary>
        SemaphoreSlim loadLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Requires nodeData.triangleCounts to have an entry at lod, or the indexing throws. Every
        /// other per-level array may be null or shorter, which just yields a null asset. The
        /// texture, mesh and material objects come from dictionaries shared with other loaders, so
        /// the same instance can appear in several loaders.
        /// </summary>
        public PrimitiveLoader(ModelNode node, Valsafen.ModelNodeJson nodeData, int lod,
                Dictionary<string, TextureLease> textures,
                Dictionary<string, MeshAsset> geometryBlobs,
                Dictionary<string, Valsafen.XrgcMaterial> materials)
        {
            this.Owner = node;
            this.Level = lod;
            this.TriangleCount = nodeData.triangleCounts[lod];
            this.Geometry = GetBlob(nodeData, lod, geometryBlobs);
            this.Material = GetMaterial(nodeData, lod, materials);
            this.ColorMap = GetTexture(nodeData.colorMap, lod, textures, true);
            this.EmissiveMap = GetTexture(nodeData.emissiveMap, lod, textures, true);
            this.MetRoughMap = GetTexture(nodeData.metRoughMap, lod, textures, false);
            this.OcclusionMap = GetTexture(nodeData.occlusionMap, lod, textures, false);
            this.NormalMap = GetTexture(nodeData.normalMap, lod, textures, false);
            this.DiffuseMap = GetTexture(nodeData.diffuseMap, lod, textures, false);
            this.SpecularGlossinessMap = GetTexture(nodeData.specularGlossinessMap, lod, textures, false);
            this.ByteSize = 0L;
            // The set comes from a static pool shared by every loader. It is returned in finally
            // even if a cost lookup throws.
            HashSet<AssetLocation> processedReferences = allCostToLoadHashSets.Rent();
            try
            {
                this.ByteSize += this.AccumulateCost(processedReferences, this.Geometry?.GetLocation());
                this.ByteSize += this.AccumulateCost(processedReferences, this.ColorMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.EmissiveMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.MetRoughMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.OcclusionMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.NormalMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.DiffuseMap?.Request);
                this.ByteSize += this.AccumulateCost(processedReferences, this.SpecularGlossinessMap?.Request);
            }
            finally
            {
                allCostToLoadHashSets.Return(processedReferences);
            }
        }

        /// <summary>
        /// Returns the location's DataSize the first time the location enters the set, and 0 when
        /// it is absent or already counted. Example: geometry of 2000 bytes plus color and emissive
        /// maps that both point at one 500-byte location gives ByteSize 2500.
        /// </summary>
        private long AccumulateCost(HashSet<AssetLocation> processedReferences, AssetLocation? dataReference)
        {
            if (!dataReference.HasValue)
            {
                return 0L;
            }

            var reference = dataReference.Value;
            if (!processedReferences.Add(reference))
            {
                return 0L;
            }

            return reference.DataSize;
        }

        // use HashsetPool to reduce HashSet allocations
        static Valsafen.HashSetPool<AssetLocation> allCostToLoadHashSets = new Valsafen.HashSetPool<AssetLocation>(5, 1024);

        /// <summary>
        /// Releases a lease only when its acquire task has completed, whatever the outcome, or when
        /// its texture already reached the bundle. A lease whose acquire never started is left
        /// alone.
        /// </summary>
        internal static void ReleaseIfUnused(TextureLease tex, Texture2D alreadyLoaded, Task<Texture2D> load)
        {
            if ((load != null && load.IsCompleted) || alreadyLoaded != null)
            {
                tex?.Release();
            }
        }

        /// <summary>
        /// Releases a non-null lease. The field passed by ref keeps its reference afterwards.
        /// </summary>
        internal static void DisposeTexture(ref TextureLease tex)
        {
            if (tex != null)
            {
                tex.Release();
            }
        }

        /// <summary>
        /// Builds a bundle tagged with this loader's node and level, filling each slot whose asset
        /// exists. Texture slots with no lease stay unset.
        /// </summary>
        public async Task<ModelBundle> LoadAsync(CachingDownloader downloader, CancellationToken cancellationToken)
        {
            var rn = new ModelBundle
            {
                Node = this.Owner,
                Level = this.Level
            };
            Task<Tuple<Mesh, Valsafen.XrgcMaterial>> lg = null;
            Task<Texture2D> colorTask = null;
            Task<Texture2D> emi = null;
            Task<Texture2D> mrh = null;
            Task<Texture2D> occ = null;
            Task<Texture2D> nrm = null;
            Task<Texture2D> dif = null;
            Task<Texture2D> sg = null;
            // The wait sits before the try, so a cancellation while waiting throws without
            // entering finally. The semaphore is therefore released only after a wait that
            // succeeded.
            await this.loadLock.WaitAsync(cancellationToken);
            try
            {
                // start loading everything, but keep track if the task was started in the first place
                lg = Geometry?.EnsureLoadedAsync(downloader, cancellationToken);
                if (ColorMap != null)
                {
                    colorTask = ColorMap.AcquireAsync(downloader, cancellationToken);
                }
                if (EmissiveMap != null)
                {
                    emi = EmissiveMap.AcquireAsync(downloader, cancellationToken);
                }
                if (MetRoughMap != null)
                {
                    mrh = MetRoughMap.AcquireAsync(downloader, cancellationToken);
                }
                if (OcclusionMap != null)
                {
                    occ = OcclusionMap.AcquireAsync(downloader, cancellationToken);
                }
                if (NormalMap != null)
                {
                    nrm = NormalMap.AcquireAsync(downloader, cancellationToken);
                }
                if (DiffuseMap != null)
                {
                    dif = DiffuseMap.AcquireAsync(downloader, cancellationToken);
                }
                if (SpecularGlossinessMap != null)
                {
                    sg = SpecularGlossinessMap.AcquireAsync(downloader, cancellationToken);
                }
                // If loading finished successfully, finish building
                if (lg != null)
                {
                    var loaded = await lg;
                    if (loaded != null && loaded.Item1 != null)
                    {
                        // A loaded mesh is kept only if some material exists. The node's own
                        // material wins over the one delivered with the geometry; with neither,
                        // MeshAsset stays null.
                        if (Material != null || loaded.Item2 != null)
                        {
                            rn.MeshAsset = loaded.Item1;
                            rn.MaterialAsset = Material;
                            if (rn.MaterialAsset == null)
                            {
                                rn.MaterialAsset = loaded.Item2;
                            }
                        }
                    }
                }
                // Textures are awaited in a fixed order after the geometry. If one throws, the
                // later ones are not awaited, and finally sees only the fields set so far.
                if (colorTask != null)
                {
                    rn.MainTexture = await colorTask;
                }
                if (emi != null)
                {
                    rn.EmissiveMap = await emi;
                }
                if (mrh != null)
                {
                    rn.MetalRoughnessMap = await mrh;
                }
                if (occ != null)
                {
                    rn.OcclusionMap = await occ;
                }
                if (nrm != null)
                {
                    rn.NormalMap = await nrm;
                }
                if (dif != null)
                {
                    rn.DiffuseMap = await dif;
                }
                if (sg != null)
                {
                    rn.SpecularGlossinessMap = await sg;
                }
                return rn;
            }
            finally
            {
                // Unloading happens in a catch/finally clause so that task chains are
                // not ended unexpectedly and Unity doesn't cry about "already executed" results.
                if (cancellationToken.IsCancellationRequested)
                {
                    if (rn.MeshAsset != null)
                    {
                        // already realized
                        this.Geometry?.Release();
                    }
                    else if (lg != null && lg.IsCompleted)
                    {
                        // blob was loaded, but we didn't realize
                        this.Geometry?.Release();
                    }

                    // Each lease is released only if its acquire finished or its texture was
                    // stored, which matches what was actually taken before the cancellation.
                    ReleaseIfUnused(this.ColorMap, rn.MainTexture, colorTask);
                    ReleaseIfUnused(this.EmissiveMap, rn.EmissiveMap, emi);
                    ReleaseIfUnused(this.MetRoughMap, rn.MetalRoughnessMap, mrh);
                    ReleaseIfUnused(this.OcclusionMap, rn.OcclusionMap, occ);
                    ReleaseIfUnused(this.NormalMap, rn.NormalMap, nrm);
                    ReleaseIfUnused(this.DiffuseMap, rn.DiffuseMap, dif);
                    ReleaseIfUnused(this.SpecularGlossinessMap, rn.SpecularGlossinessMap, sg);
                }
                // Runs on every exit. On a normal return nothing is released here, and the
                // acquired leases stay held until ReleaseTextures.
                this.loadLock.Release();
            }
        }

        /// <summary>
        /// Maps a level to its key. A null list, or a lod outside 0 to Length-1, gives an empty
        /// string, which callers treat as no asset.
        /// </summary>
        static string Reference(string[] list, int lod)
        {
            if (list == null || lod < 0 || lod >= list.Length)
            {
                return string.Empty;
            }
            return list[lod];
        }

        /// <summary>
        /// Looks up a shared lease by key and passes convertToGammaSpace to its SetLinear. Callers
        /// pass true for color and emissive maps and false for the others; an unknown key yields
        /// null.
        /// </summary>
        static TextureLease GetTexture(string[] resources, int lod, Dictionary<string, TextureLease> textures, bool convertToGammaSpace)
        {
            var resKey = Reference(resources, lod);
            if (string.IsNullOrWhiteSpace(resKey))
            {
                return null;
            }

            if (textures.TryGetValue(resKey, out var blob))
            {
                blob.SetLinear(convertToGammaSpace);
                return blob;
            }

            return null;
        }

        /// <summary>
        /// Returns the shared mesh asset for this level after setting its bounds from the node's
        /// bounding box. A missing or unknown key gives null.
        /// </summary>
        static MeshAsset GetBlob(Valsafen.ModelNodeJson nodeData, int lod, Dictionary<string, MeshAsset> geometryBlobs)
        {
            var resKey = Reference(nodeData.geometry, lod);
            if (string.IsNullOrWhiteSpace(resKey))
            {
                return null;
            }

            if (geometryBlobs.TryGetValue(resKey, out var blob))
            {
                blob.SetBounds(nodeData.boundingBox);
                return blob;
            }

            return null;
        }

        /// <summary>
        /// A null materials dictionary is allowed and makes every lookup return null.
        /// </summary>
        static Valsafen.XrgcMaterial GetMaterial(Valsafen.ModelNodeJson nodeData, int lod, Dictionary<string, Valsafen.XrgcMaterial> materials)
        {
            var resKey = Reference(nodeData.material, lod);

            if (string.IsNullOrWhiteSpace(resKey))
            {
                return null;
            }

            if (materials != null)
            {
                // if we don't find the material, we just don't use it. This is better than potentially crashing the loading of the whole node
                if (materials.TryGetValue(resKey, out var material))
                {
                    return material;
                }
            }
            return null;
        }

        /// <summary>
        /// Releases every texture lease and the geometry. The fields keep their references
        /// afterwards.
        /// </summary>
        public void ReleaseTextures()
        {
            DisposeTexture(ref this.ColorMap);
            DisposeTexture(ref this.EmissiveMap);
            DisposeTexture(ref this.MetRoughMap);
            DisposeTexture(ref this.OcclusionMap);
            DisposeTexture(ref this.NormalMap);
            DisposeTexture(ref this.DiffuseMap);
            DisposeTexture(ref this.SpecularGlossinessMap);
            this.Geometry?.Release();
        }
    }
}
