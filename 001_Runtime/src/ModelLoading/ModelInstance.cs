/*
 * Builds a tree of model nodes from a json node description, one node per json entry, recursing
 * eagerly through the children in the constructor. Each node holds one loader per level of detail,
 * an x-mirrored bounding box, and a retain count that Retain and Release keep up to date along the
 * parent chain. SelectLevel compares the node's screen coverage (square root of surface area over
 * viewer distance) with a threshold that comes from the model quality and is rescaled by the
 * triangle ratios between levels. Instantiate replaces any earlier scene object with a new
 * GameObject carrying the chosen level's mesh. It then picks a material from a custom template, a
 * default resource or a factory, and fills in its properties through a setup routine chosen by
 * shader name. Unload tears this down for the whole subtree.
 */
#nullable enable

using System;
using System.Collections.Generic;
using Localization;
using Valsafen;
using UnityEngine;
using UnityEngine.Rendering;

namespace ModelLoading
{
	/// Represents one node of a model hierarchy together with its levels of detail.
	internal class ModelNode
	{
		/// <summary>
		/// Created by Instantiate and destroyed and set back to null by Unload; it stays null when
		/// Instantiate returns early.
		/// </summary>
		public GameObject? SceneObject;
		
		/// The material created for this node's renderer.
		public Material? MaterialInstance;
		
		/// The level of detail entries. This is never null.
		public List<PrimitiveLoader> Levels;
		
		/// The path of this node within the hierarchy.
		public readonly string NodePath;
		
		/// The number of ancestors of this node.
		public readonly int Depth;
		
		/// The number of level of detail entries in this node.
		public readonly int LevelCount;

		/// The surface area of this node, as read from the json structure.
		public readonly double SurfaceArea;
		
		/// The square root of the surface area.
		public readonly double SurfaceSize;
		
		// The model implementation
		public readonly ModelImplementation Model;
		
		/// The parent of this node, or null for the root.
		public readonly ModelNode? Parent;
		
		/// The children of this node.
		public readonly ModelNode[] Children;
		
		/// The material flags used for this node.
		public readonly MaterialFlags Options;
		
		/// <summary>
		/// Set once in the constructor from the json box with x mirrored; every viewer distance
		/// query and the occlusion component's initialisation use this box.
		/// </summary>
		private BoundingBox _bounds;
		
		/// <summary>
		/// The json box exactly as read, without the x mirroring applied to _bounds.
		/// </summary>
		private BoundingBox _reflectedBounds;
		
		/// <summary>
		/// Added only by Instantiate when a collider is requested for an opaque node. While it is
		/// null, IsVisible reports visible and GetVisibilityValue defers to the parent.
		/// </summary>
		private StreamingOcclusionCullingObject? _occlusionCulling;
		
		/// Number of retained nodes in this subtree, including this node.
		private int _referenceCount;
		
		/// Whether this node itself has been retained.
		private bool _retained;
		
		/// <summary>
		/// -1 means no level is instantiated. Instantiate sets it from the bundle's level, and
		/// Unload resets it so the level's textures are released only once.
		/// </summary>
		private int _currentLevel = -1;

		/// <summary>
		/// Coverage grows with object size and shrinks with distance. Example: a surface area of
		/// 100 gives SurfaceSize 10, and at a distance of 9.99 the divisor is 10, so coverage is
		/// 1.0. At distance 0 the divisor is 0.01, which keeps the result finite.
		/// </summary>
		public double GetScreenCoverage()
		{
			// Calculate the distance between the object extent and the view point. Very close or overlapping objects shall have the same distance
			double distance = 0.01 + GetBounds().Distance(Model.GetViewerLocalPosition());
			
			return SurfaceSize / distance;
		}

		/// <summary>
		/// Unlike GetScreenCoverage, this adds no offset. The viewer position comes from the model
		/// in model-local space and is measured against the mirrored bounds.
		/// </summary>
		public double GetDistanceFromViewer()
		{
			return GetBounds().Distance(Model.GetViewerLocalPosition());
		}
		
		/// <summary>
		/// Measures to the box centre instead of the nearest point, so it is non-zero even when the
		/// viewer is inside the box.
		/// </summary>
		public double GetCentreDistance()
		{
			return GetBounds().DistanceToCentre(Model.GetViewerLocalPosition());
		}

		/// Returns the index of the level of detail to use.
		/// This depends on the configured quality, current distance and the overall size of the object.
		/// The further away the object, the less geometric details are needed.
		/// The lower the configured quality, the less geometric details shall be shown.
		/// The bigger the object, the more geometric details are needed.
		public int SelectLevel()
		{
			// Clamping keeps the threshold between its two extremes for any configured quality
			// value.
			float quality = Mathf.Clamp((float) Model.Quality, 0f, 7f);
			
			double coverage = GetScreenCoverage();
			// Quality 7 gives 0.5 and quality 0 gives 0.5 + 2.1 = 2.6, which the next line divides
			// to about 0.167 and 0.867. A higher quality therefore accepts an earlier index at a
			// lower coverage.
			double threshold = 0.5 + ((7f - quality) * 0.3);
			
			threshold /= 3;
			
			// Walks adjacent level pairs and returns the first index whose threshold the coverage
			// reaches. Example: quality 7 (threshold 0.167), triangle counts 1000, 250 and 50,
			// coverage 0.05. Index 0 fails and the threshold becomes 0.167 × 0.25 ≈ 0.042. Index 1
			// then succeeds, so 1 is returned.
			for (int index = 0; index < LevelCount - 1; ++index)
			{
				// The ratio of the next level's triangle count to this level's; the threshold for
				// the next index is scaled by it.
				double facet = (double) Levels[index + 1].TriangleCount / Levels[index].TriangleCount;
				
				if (coverage >= threshold)
				{
					return index;
				}
				
				threshold *= facet;
			}
			
			// Reached when no level qualified, or when there are fewer than two levels; with zero
			// levels this returns -1.
			return LevelCount - 1;
		}

		/// <summary>
		/// Returns -1 when the node has no levels.
		/// </summary>
		public int GetLastLevelIndex()
		{
			return LevelCount - 1;
		}
		
		/// <summary>
		/// Without an occlusion component the node always counts as visible; with one, the
		/// component's camera visibility decides.
		/// </summary>
		public bool IsVisible()
		{
			if (_occlusionCulling != null && !_occlusionCulling.IsVisibleByCamera)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses the nearest occlusion component on this node or an ancestor; a chain with none
		/// yields 1.
		/// </summary>
		public double GetVisibilityValue()
		{
			if (_occlusionCulling != null)
			{
				return _occlusionCulling.VisibilityPoint;
			}

			if (Parent != null)
			{
				return Parent.GetVisibilityValue();
			}

			return 1;
		}
		
		/// Get the mirrored bounding box of this node.
		public BoundingBox GetBounds()
		{
			return _bounds;
		}

		private void SetBounds(BoundingBox box)
		{
			_bounds = box;
		}
		
		/// Get the bounding box as stored in the json structure.
		public BoundingBox GetReflectedBounds()
		{
			return _reflectedBounds;
		}

		private void SetReflectedBounds(BoundingBox box)
		{
			_reflectedBounds = box;
		}

		/// Returns whether this node or one of its descendants is currently retained.
		public bool IsReferenced()
		{
			return _referenceCount > 0;
		}

		/// Retains this node. Must be balanced with a Release() call.
		public void Retain()
		{
			if (_retained)
			{
				Debug.LogWarning(StringResources.DecodedString46() + NodePath + StringResources.DecodedString47());
				return;
			}

			_retained = true;

			// Increments this node and every ancestor, so a node's count equals the number of
			// retained nodes in its subtree. Example: retaining a leaf and its parent leaves the
			// leaf at 1 and the parent and root at 2.
			for (ModelNode? node = this; node != null; node = node.Parent)
			{
				++node._referenceCount;
			}
		}

		/// Releases this node. Must be balanced with a Retain() call.
		public void Release()
		{
			if (!_retained)
			{
				Debug.LogWarning(StringResources.DecodedString46() + NodePath + StringResources.DecodedString48());
				return;
			}

			_retained = false;

			// Mirrors Retain's walk so the ancestor counts return to their earlier values.
			for (ModelNode? node = this; node != null; node = node.Parent)
			{
				--node._referenceCount;
			}
		}

		/// Returns the distance from the viewer to either the extent or the centre of the bounding box, plus an optional margin.
		public double GetDistanceWithMargin(bool useCentre, bool applyMargin = true, double margin = 0)
		{
			margin = applyMargin ? margin : 0;

			if (!useCentre)
			{
				return GetBounds().Distance(Model.GetViewerLocalPosition()) + margin;
			}

			return GetBounds().DistanceToCentre(Model.GetViewerLocalPosition()) + margin;
		}

		/// Returns whether this node has a scene object.
		public bool HasRenderObject()
		{
			// Uses Unity's equality on GameObject, so a destroyed object also reports false.
			return SceneObject != null;
		}

		/// Returns the currently used level index, or -1.
		public int GetCurrentLevel()
		{
			return _currentLevel;
		}

		private void SetCurrentLevel(int level)
		{
			_currentLevel = level;
		}

		/// <summary>
		/// Falls back to a fixed resource string when no model is attached.
		/// </summary>
		public string GetCachePath()
		{
			if (Model != null)
			{
				return Model.CachePrefix;
			}

			return StringResources.DecodedString17();
		}

		/// <summary>
		/// Builds the whole subtree at once. Every node shares the same model, texture, mesh and
		/// material dictionaries and material flags, and the root's depth is 0.
		/// </summary>
		public ModelNode(ModelNode? parent, ModelImplementation model, string path, ModelNodeJson json, 
			Dictionary<string, TextureLease> textures, Dictionary<string, MeshAsset> meshes, Dictionary<string, XrgcMaterial> materials, MaterialFlags options)
		{
			Model = model;
			Parent = parent;
			Depth = Parent != null ? Parent.Depth + 1 : 0;
			NodePath = path;

			SetReflectedBounds(json.boundingBox);
			// Negates x and swaps min and max so the mirrored box stays ordered. Example: json
			// minX -2 and maxX 5 become minX -5 and maxX 2, while y and z are copied unchanged.
			SetBounds(new BoundingBox(-json.boundingBox.maxX, json.boundingBox.minY, json.boundingBox.minZ, -json.boundingBox.minX, json.boundingBox.maxY, json.boundingBox.maxZ));

			Options = options;

			// The number of levels equals the json geometry array length, and each loader receives
			// its index into that array.
			LevelCount = json.geometry.Length;

			Levels = new List<PrimitiveLoader>();

			for (int i = 0; i < LevelCount; ++i)
			{
				Levels.Add(new PrimitiveLoader(this, json, i, textures, meshes, materials));
			}

			SurfaceArea = json.surfaceArea;
			// Example: a surface area of 16 gives a size of 4, the linear measure used by
			// GetScreenCoverage.
			SurfaceSize = System.Math.Sqrt(SurfaceArea);
			
			List<ModelNode> children = new List<ModelNode>();
			
			for (int i = 0; i < json.children.Length; i++)
			{
				// Children of the root use their bare index as the path; deeper children append a
				// separator and their index to the parent's path. The root's own path is whatever
				// the caller passed in.
				string childPath = parent == null ? i.ToString() : NodePath + StringResources.DecodedString49() + i.ToString();
				children.Add(new ModelNode(this, model, childPath, json.children[i], textures, meshes, materials, Options));
			}
			
			Children = children.ToArray();
		}

		/// Returns the byte size of the given level, or 0 for an invalid index.
		public long GetLevelByteSize(int level)
		{
			if (!IsValidLevel(level))
			{
				return 0;
			}
			
			return Levels[level].ByteSize;
		}

		public int GetLevelFaceCount(int level)
		{
			if (!IsValidLevel(level))
			{
				return 0;
			}
			
			return Levels[level].TriangleCount;
		}
		
		/// Returns whether the index is valid (in range of 0, LevelCount - 1).
		public bool IsValidLevel(int level)
		{
			return level >= 0 && level < LevelCount;
		}

		private static float LinearToGamma(float value)
		{
			if (value <= 0.0031308f)
			{
				return value * 12.92f;
			}
			
			return 1.055f * Mathf.Pow(value, 0.41666666f) - 0.055f;
		}

		/// <summary>
		/// The warning joins a fixed prefix, the material name and a detail string naming the
		/// missing property.
		/// </summary>
		private static void LogMissingProperty(Material material, string detail)
		{
			Debug.LogWarning(StringResources.DecodedString67() + material.name + detail);
		}

		/// <summary>
		/// Writes every value without HasProperty checks. Each texture's UV transform is packed as
		/// (scale.x, scale.y, offset.x, offset.y), and nothing is written when the bundle has no
		/// material asset.
		/// </summary>
		private void ApplyGraphMaterial(ModelBundle bundle, Material material, MaterialFlags flags)
		{
			var source = bundle.MaterialAsset;
			
			if (source == null)
			{
				return;
			}
			
			Vector4 albedoColor = new Vector4(source.albedo.x, source.albedo.y, source.albedo.z, source.albedo.w);
			material.SetVector(StringResources.DecodedString50(), albedoColor);

			if (bundle.MainTexture != null)
			{
				material.SetTexture(StringResources.DecodedString51(), bundle.MainTexture);
				material.SetVector(StringResources.DecodedString52(), new Vector4(source.albedoUvScale.x, source.albedoUvScale.y, source.albedoUvOffset.x, source.albedoUvOffset.y));
			}

			// Roughness goes in y and metalness in z; x and w are zero.
			Vector4 metallicProperty = new Vector4(0.0f, source.roughness, source.metalness, 0.0f);
			material.SetVector(StringResources.DecodedString53(), metallicProperty);

			if (bundle.MetalRoughnessMap != null)
			{
				material.SetTexture(StringResources.DecodedString54(), bundle.MetalRoughnessMap);
				material.SetVector(StringResources.DecodedString55(), new Vector4(source.metalRoughnessUvScale.x, source.metalRoughnessUvScale.y, source.metalRoughnessUvOffset.x, source.metalRoughnessUvOffset.y));
			}

			// Emission uses the asset's emissive scale as its colour, with w fixed at 1.
			Vector4 emissiveColor = new Vector4(source.emissiveScale.x, source.emissiveScale.y, source.emissiveScale.z, 1.0f);
			material.SetVector(StringResources.DecodedString56(), emissiveColor);

			if (bundle.EmissiveMap != null)
			{
				material.SetTexture(StringResources.DecodedString57(), bundle.EmissiveMap);
				material.SetVector(StringResources.DecodedString58(), new Vector4(source.emissiveUvScale.x, source.emissiveUvScale.y, source.emissiveUvOffset.x, source.emissiveUvOffset.y));
			}

			if (bundle.NormalMap != null)
			{
				material.SetTexture(StringResources.DecodedString59(), bundle.NormalMap);
				material.SetVector(StringResources.DecodedString60(), new Vector4(source.normalUvScale.x, source.normalUvScale.y, source.normalUvOffset.x, source.normalUvOffset.y));
				material.SetFloat(StringResources.DecodedString61(), source.normalScale);
			}

			if (bundle.OcclusionMap != null)
			{
				material.SetTexture(StringResources.DecodedString62(), bundle.OcclusionMap);
				material.SetVector(StringResources.DecodedString63(), new Vector4(source.occlusionUvScale.x, source.occlusionUvScale.y, source.occlusionUvOffset.x, source.occlusionUvOffset.y));
				material.SetFloat(StringResources.DecodedString64(), source.occlusionScale);
			}

			material.SetFloat(StringResources.DecodedString65(), source.alphaCutoff);
		}

		/// <summary>
		/// Each property is written only if the shader has it; missing ones are logged and the rest
		/// are still applied. Emission, occlusion and normal maps are handled afterwards by
		/// ApplySharedMaps.
		/// </summary>
		private void ApplyLitMaterial(ModelBundle bundle, Material material, MaterialFlags flags)
		{
			var source = bundle.MaterialAsset;
			
			if (source == null)
			{
				return;
			}
			
			if (material.HasProperty(StringResources.DecodedString66()))
			{
				material.SetFloat(StringResources.DecodedString66(), source.alphaCutoff);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString68());
			}

			if (material.HasProperty(StringResources.DecodedString69()))
			{
				Color albedoColor = new Color(source.albedo.x, source.albedo.y, source.albedo.z, source.albedo.w);
				// Color.gamma converts the asset's linear colour to gamma space before it is
				// stored.
				material.SetColor(StringResources.DecodedString69(), albedoColor.gamma);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString70());
			}

			if (bundle.MainTexture != null)
			{
				if (material.HasProperty(StringResources.DecodedString71()))
				{
					material.SetTexture(StringResources.DecodedString71(), bundle.MainTexture);
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString72());
				}

				if (material.HasProperty(StringResources.DecodedString73()))
				{
					material.SetVector(StringResources.DecodedString73(), new Vector4(source.albedoUvScale.x, source.albedoUvScale.y, source.albedoUvOffset.x, source.albedoUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString74());
				}
			}

			if (bundle.MetalRoughnessMap != null)
			{
				if (material.HasProperty(StringResources.DecodedString75()))
				{
					material.SetTexture(StringResources.DecodedString75(), bundle.MetalRoughnessMap);
					// The keyword is enabled only when the texture slot exists, so it never refers
					// to a map that was not set.
					material.EnableKeyword(StringResources.DecodedString76());
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString77());
				}

				if (material.HasProperty(StringResources.DecodedString78()))
				{
					material.SetVector(StringResources.DecodedString78(), new Vector4(source.metalRoughnessUvScale.x, source.metalRoughnessUvScale.y, source.metalRoughnessUvOffset.x, source.metalRoughnessUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString79());
				}

				if (material.HasProperty(StringResources.DecodedString80()))
				{
					material.SetFloat(StringResources.DecodedString80(), source.roughness);
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString81());
				}
			}
			else
			{
				// Disabled when there is no map, so a keyword left on by the template material
				// does not stay active.
				material.DisableKeyword(StringResources.DecodedString76());
			}

			if (material.HasProperty(StringResources.DecodedString82()))
			{
				material.SetFloat(StringResources.DecodedString82(), source.metalness);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString83());
			}

			if (material.HasProperty(StringResources.DecodedString84()))
			{
				material.SetFloat(StringResources.DecodedString84(), source.roughness);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString85());
			}

			ApplySharedMaps(bundle, material);
		}

		/// <summary>
		/// Uses the diffuse colour and map plus the specular colour, glossiness map and glossiness
		/// value, then the same shared maps as the lit setup.
		/// </summary>
		private void ApplySpecularMaterial(ModelBundle bundle, Material material, MaterialFlags flags)
		{
			var source = bundle.MaterialAsset;
			
			if (source == null)
			{
				return;
			}

			if (material.HasProperty(StringResources.DecodedString69()))
			{
				Color diffuseColor = new Color(source.diffuseColor.x, source.diffuseColor.y, source.diffuseColor.z, source.diffuseColor.w);
				material.SetColor(StringResources.DecodedString69(), diffuseColor.gamma);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString70());
			}

			if (bundle.DiffuseMap != null)
			{
				if (material.HasProperty(StringResources.DecodedString71()))
				{
					material.SetTexture(StringResources.DecodedString71(), bundle.DiffuseMap);
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString72());
				}

				if (material.HasProperty(StringResources.DecodedString73()))
				{
					material.SetVector(StringResources.DecodedString73(), new Vector4(source.diffuseUvScale.x, source.diffuseUvScale.y, source.diffuseUvOffset.x, source.diffuseUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString74());
				}
			}

			if (bundle.SpecularGlossinessMap != null)
			{
				// Turns off the keyword the lit setup uses for a metal-roughness map before the
				// specular-glossiness keyword is considered.
				material.DisableKeyword(StringResources.DecodedString76());

				if (material.HasProperty(StringResources.DecodedString105()))
				{
					material.SetTexture(StringResources.DecodedString105(), bundle.SpecularGlossinessMap);
					material.EnableKeyword(StringResources.DecodedString106());
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString107());
				}

				if (material.HasProperty(StringResources.DecodedString108()))
				{
					material.SetVector(StringResources.DecodedString108(), new Vector4(source.specularGlossinessUvScale.x, source.specularGlossinessUvScale.y, source.specularGlossinessUvOffset.x, source.specularGlossinessUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString109());
				}
			}
			else
			{
				material.DisableKeyword(StringResources.DecodedString106());
			}

			if (material.HasProperty(StringResources.DecodedString110()))
			{
				// With only three components, the specular colour's alpha is 1.
				Color specularColor = new Color(source.specularColor.x, source.specularColor.y, source.specularColor.z);
				material.SetColor(StringResources.DecodedString110(), specularColor.gamma);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString111());
			}

			if (material.HasProperty(StringResources.DecodedString112()))
			{
				material.SetFloat(StringResources.DecodedString112(), source.glossiness);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString85());
			}

			ApplySharedMaps(bundle, material);
		}

		/// Applies emission and the remaining texture maps; shared by the lit and specular setups.
		private void ApplySharedMaps(ModelBundle bundle, Material material)
		{
			var source = bundle.MaterialAsset;

			if (material.HasProperty(StringResources.DecodedString86()))
			{
				// The emissive colour takes alpha 1 and is converted to gamma space like the other
				// colours.
				Color emissiveColor = new Color(source.emissiveScale.x, source.emissiveScale.y, source.emissiveScale.z);
				material.SetColor(StringResources.DecodedString86(), emissiveColor.gamma);
			}
			else
			{
				LogMissingProperty(material, StringResources.DecodedString87());
			}

			if (bundle.EmissiveMap != null)
			{
				if (material.HasProperty(StringResources.DecodedString88()))
				{
					material.SetTexture(StringResources.DecodedString88(), bundle.EmissiveMap);
					material.EnableKeyword(StringResources.DecodedString89());
					material.EnableKeyword(StringResources.DecodedString89());
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString90());
				}

				if (material.HasProperty(StringResources.DecodedString91()))
				{
					material.SetVector(StringResources.DecodedString91(), new Vector4(source.emissiveUvScale.x, source.emissiveUvScale.y, source.emissiveUvOffset.x, source.emissiveUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString92());
				}
			}

			// Enables its keyword only when the texture slot exists; the UV transform and strength
			// are then set separately, each under its own property check.
			if (bundle.OcclusionMap != null)
			{
				if (material.HasProperty(StringResources.DecodedString93()))
				{
					material.SetTexture(StringResources.DecodedString93(), bundle.OcclusionMap);
					material.EnableKeyword(StringResources.DecodedString94());
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString95());
				}

				if (material.HasProperty(StringResources.DecodedString96()))
				{
					material.SetVector(StringResources.DecodedString96(), new Vector4(source.occlusionUvScale.x, source.occlusionUvScale.y, source.occlusionUvOffset.x, source.occlusionUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString97());
				}

				if (material.HasProperty(StringResources.DecodedString98()))
				{
					material.SetFloat(StringResources.DecodedString98(), source.occlusionScale);
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString99());
				}
			}

			if (bundle.NormalMap != null)
			{
				if (material.HasProperty(StringResources.DecodedString100()))
				{
					material.SetTexture(StringResources.DecodedString100(), bundle.NormalMap);
					material.EnableKeyword(StringResources.DecodedString101());
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString102());
				}

				if (material.HasProperty(StringResources.DecodedString103()))
				{
					material.SetVector(StringResources.DecodedString103(), new Vector4(source.normalUvScale.x, source.normalUvScale.y, source.normalUvOffset.x, source.normalUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString104());
				}
			}
		}

		/// <summary>
		/// Chooses the colour and map by usePbrMR: albedo and main texture when it is set,
		/// otherwise diffuse colour and diffuse map. The colour and texture are written without
		/// property checks; only the UV vector is checked.
		/// </summary>
		private void ApplyUnlitMaterial(ModelBundle bundle, Material material, MaterialFlags flags)
		{
			var source = bundle.MaterialAsset;
			
			if (source == null)
			{
				return;
			}

			material.SetInt(StringResources.DecodedString113(), 2);
			
			Color albedoColor;
			
			if (source.usePbrMR)
			{
				albedoColor = new Color(source.albedo.x, source.albedo.y, source.albedo.z, source.albedo.w);
			}
			else
			{
				albedoColor = new Color(source.diffuseColor.x, source.diffuseColor.y, source.diffuseColor.z, source.diffuseColor.w);
			}

			material.SetColor(StringResources.DecodedString69(), albedoColor.gamma);
			
			if (source.usePbrMR)
			{
				if (bundle.MainTexture != null)
				{
					material.SetTexture(StringResources.DecodedString71(), bundle.MainTexture);

					if (material.HasProperty(StringResources.DecodedString73()))
					{
						material.SetVector(StringResources.DecodedString73(), new Vector4(source.albedoUvScale.x, source.albedoUvScale.y, source.albedoUvOffset.x, source.albedoUvOffset.y));
					}
					else
					{
						LogMissingProperty(material, StringResources.DecodedString74());
					}
				}
			}
			else if (bundle.DiffuseMap != null)
			{
				material.SetTexture(StringResources.DecodedString71(), bundle.DiffuseMap);

				if (material.HasProperty(StringResources.DecodedString73()))
				{
					material.SetVector(StringResources.DecodedString73(), new Vector4(source.diffuseUvScale.x, source.diffuseUvScale.y, source.diffuseUvOffset.x, source.diffuseUvOffset.y));
				}
				else
				{
					LogMissingProperty(material, StringResources.DecodedString74());
				}
			}
		}

		/// <summary>
		/// A main texture, when present, takes the place of the albedo colour, which is then not
		/// set.
		/// </summary>
		private void ApplyBuiltInMaterial(ModelBundle bundle, Material material, MaterialFlags flags)
		{
			var source = bundle.MaterialAsset;
			
			if (source == null)
			{
				return;
			}

			if (bundle.MainTexture != null)
			{
				material.SetTexture(StringResources.DecodedString114(), bundle.MainTexture);
			}
			else
			{
				Color albedoColor = new Color(source.albedo.x, source.albedo.y, source.albedo.z, source.albedo.w);
				material.SetColor(StringResources.DecodedString115(), albedoColor.gamma);
			}

			// With a metal-roughness map, roughness and metalness go to one pair of properties and
			// a keyword is enabled. Without it, they go to the same properties the lit setup uses
			// and the keyword is disabled.
			if (bundle.MetalRoughnessMap != null)
			{
				material.SetTexture(StringResources.DecodedString116(), bundle.MetalRoughnessMap);
				material.SetFloat(StringResources.DecodedString117(), source.roughness);
				material.SetFloat(StringResources.DecodedString118(), source.metalness);
				material.EnableKeyword(StringResources.DecodedString119());
			}
			else
			{
				material.SetFloat(StringResources.DecodedString82(), source.metalness);
				material.SetFloat(StringResources.DecodedString84(), source.roughness);
				material.DisableKeyword(StringResources.DecodedString119());
			}

			Color emissiveColor = new Color(source.emissiveScale.x, source.emissiveScale.y, source.emissiveScale.z);
			material.SetColor(StringResources.DecodedString120(), emissiveColor.gamma);

			if (bundle.EmissiveMap != null)
			{
				material.SetTexture(StringResources.DecodedString121(), bundle.EmissiveMap);
				material.EnableKeyword(StringResources.DecodedString89());
			}

			if (bundle.OcclusionMap != null)
			{
				material.SetTexture(StringResources.DecodedString122(), bundle.OcclusionMap);
				material.SetFloat(StringResources.DecodedString123(), source.occlusionScale);
				material.EnableKeyword(StringResources.DecodedString124());
			}

			if (bundle.NormalMap != null)
			{
				material.SetFloat(StringResources.DecodedString125(), source.normalScale);
				material.SetTexture(StringResources.DecodedString126(), bundle.NormalMap);
				material.EnableKeyword(StringResources.DecodedString101());
			}

			// In debug builds, every keyword left enabled is logged once per call.
			if (Debug.isDebugBuild)
			{
				foreach (LocalKeyword keyword in material.enabledKeywords)
				{
					Debug.Log(keyword);
				}
			}
		}

		/// <summary>
		/// Picks one of four resource materials depending on whether a render pipeline is active
		/// and whether the surface is transparent.
		/// </summary>
		private Material LoadDefaultMaterial(bool transparent)
		{
			if (ModelLoader.HasRenderPipeline())
			{
				return Resources.Load<Material>(transparent ? StringResources.DecodedString127() : StringResources.DecodedString128());
			}

			return Resources.Load<Material>(transparent ? StringResources.DecodedString129() : StringResources.DecodedString130());
		}

		/// Creates the scene object for the given bundle, replacing any previously created one.
		public void Instantiate(ModelBundle bundle, Transform parent, Material opaqueMaterial, Material transparentMaterial, MaterialFlags flags, bool addCollider)
		{
			// Unloading first destroys the previous object and material for this node and its
			// children and releases the previous level's textures. The early returns below
			// therefore leave the node empty, not stale.
			Unload();

			if (!Application.isPlaying)
			{
				return;
			}

			if (bundle == null || bundle.MeshAsset == null)
			{
				return;
			}

			if (Model.GeometryTransform == null)
			{
				return;
			}

			SceneObject = new GameObject();
			SceneObject.name = NodePath;

			MeshFilter meshFilter = SceneObject.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = SceneObject.AddComponent<MeshRenderer>();

			// Changes the shared mesh asset itself, so the normals mode also affects anything else
			// that uses the same mesh.
			if (flags.normals == NormalsMode.NoNormals)
			{
				bundle.MeshAsset.normals = null;
			}
			else if (flags.normals == NormalsMode.GeneratedVertexNormals)
			{
				bundle.MeshAsset.normals = null;
				bundle.MeshAsset.RecalculateNormals();
			}

			meshFilter.mesh = bundle.MeshAsset;

			// Any non-zero alpha mode counts as transparent. This picks the template and default
			// material and also rules out the collider below.
			bool isTransparent = bundle.MaterialAsset != null && bundle.MaterialAsset.alphaMode != 0;

			// Material choice falls through in order: a copy of the custom template; then a
			// default resource when the bundle has no material asset; then a factory material
			// built from the asset's settings.
			if (flags.customMaterials)
			{
				MaterialInstance = new Material(isTransparent ? transparentMaterial : opaqueMaterial);
			}

			if (flags.customMaterials && !MaterialInstance)
			{
				Debug.LogWarning(StringResources.DecodedString131());
			}

			if (!MaterialInstance && bundle.MaterialAsset == null)
			{
				MaterialInstance = new Material(LoadDefaultMaterial(isTransparent));
			}

			// The factory reads the material asset's fields; the branch above covers the case
			// where that asset is null.
			if (!MaterialInstance)
			{
				MaterialFactory.Initialize();
				MaterialInstance = MaterialFactory.CreateMaterial(bundle.MaterialAsset.usePbrMR, bundle.MaterialAsset.alphaMode, bundle.MaterialAsset.doubleSided, bundle.MaterialAsset.unlit);
			}

			meshRenderer.sharedMaterial = MaterialInstance;

			// The shader name decides which setup routine fills the properties; any name not
			// listed falls back to the lit setup.
			string shaderName = MaterialInstance.shader.name;

			if (shaderName == StringResources.DecodedString132())
			{
				ApplyBuiltInMaterial(bundle, MaterialInstance, Options);
			}
			else if (shaderName == StringResources.DecodedString35() || shaderName == StringResources.DecodedString36()
			         || shaderName == StringResources.DecodedString33() || shaderName == StringResources.DecodedString34()
			         || shaderName == StringResources.DecodedString133() || shaderName == StringResources.DecodedString134())
			{
				ApplyGraphMaterial(bundle, MaterialInstance, Options);
			}
			else if (shaderName == StringResources.DecodedString20() || shaderName == StringResources.DecodedString21())
			{
				ApplyUnlitMaterial(bundle, MaterialInstance, Options);
			}
			else if (shaderName == StringResources.DecodedString24() || shaderName == StringResources.DecodedString25())
			{
				ApplySpecularMaterial(bundle, MaterialInstance, Options);
			}
			else
			{
				ApplyLitMaterial(bundle, MaterialInstance, Options);
			}

			// Light probes are only ever switched off here; otherwise the renderer keeps its
			// default.
			if (!flags.lightProbeUsage)
			{
				meshRenderer.lightProbeUsage = LightProbeUsage.Off;
			}

			// Passing false keeps the new object's default local transform, placing it at the
			// parent's origin.
			SceneObject.transform.SetParent(parent, false);

			SetCurrentLevel(bundle.Level);

			// Colliders and occlusion tracking are added only for opaque surfaces on request.
			// Transparent nodes therefore take their visibility value from an ancestor.
			if (addCollider && !isTransparent)
			{
				SceneObject.AddComponent<MeshCollider>();
				_occlusionCulling = SceneObject.AddComponent<StreamingOcclusionCullingObject>();

				if (Model.GeometryTransform != null && SceneObject != null)
				{
					_occlusionCulling.Initialize(GetBounds(), Model);
				}
			}
		}

		/// Destroys the scene objects of this node and all its children.
		public void Unload()
		{
			// Children are unloaded first, so the whole subtree is cleared even if this node has
			// no scene object.
			if (Children != null)
			{
				foreach (ModelNode childNode in Children)
				{
					childNode.Unload();
				}
			}

			if (SceneObject)
			{
				// Destroy is deferred by Unity; clearing the field right away makes
				// HasRenderObject report false at once.
				UnityEngine.Object.Destroy(SceneObject);
				SceneObject = null;
			}

			if (MaterialInstance)
			{
				UnityEngine.Object.Destroy(MaterialInstance);
				MaterialInstance = null;
			}

			// Textures are released only for the level that was instantiated; after the reset
			// below, a repeated Unload releases nothing.
			if (IsValidLevel(GetCurrentLevel()))
			{
				Levels[GetCurrentLevel()].ReleaseTextures();
			}

			_occlusionCulling = null;

			SetCurrentLevel(-1);
		}

		public enum StateCode
		{
			Code0,
			Code1,
			Code2,
			Code3,
			Code4,
			Code5,
			Code6,
			Code7,
			Code8,
		}
	}
}
