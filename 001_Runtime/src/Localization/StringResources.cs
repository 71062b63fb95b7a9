/*
 * Each text comes from its own static method, one literal per method, and the class keeps no
 * state. Texts holding {0} or {1} are composite format templates for string.Format. Texts that
 * start or end with a space are pieces to be joined with a value between them. Several texts
 * appear under two method names with the same value, such as "_OcclusionMap" in DecodedString62
 * and DecodedString93, so editing one leaves the other as it was.
 */
namespace Localization
{
    /// <summary>
    /// The literals of the data sources, range reads and cache reports (SourceFactory, WebAssetCache,
    /// FileRangeReader, CachedDownloader) and of the model path (shader, material-property, keyword and section names,
    /// log texts).
    /// </summary>
    public static class StringResources
    {
        /// <summary>Container file inside a model folder whose URL ends with '/'.</summary>
        public static string DecodedString11() => "{0}model.xrg";

        /// <summary>Container file inside a model folder whose URL has no trailing '/'.</summary>
        public static string DecodedString12() => "{0}/model.xrg";

        /// <summary>Second container form probed, for a folder URL ending with '/'.</summary>
        public static string DecodedString13() => "{0}model.xrgc";

        /// <summary>Second container form probed, for a folder URL without trailing '/'.</summary>
        public static string DecodedString14() => "{0}/model.xrgc";

        /// <summary>HLS playlist, not cached.</summary>
        public static string DecodedString15() => ".m3u8";

        /// <summary>HLS segment, not cached.</summary>
        public static string DecodedString16() => ".ts";

        public static string DecodedString17() => "";

        public static string DecodedString173() => "http";

        public static string DecodedString174() => "://";

        public static string DecodedString175() => "s://";

        /// <summary>
        /// This prefix ends in a space so the address can follow directly; followed by
        /// DecodedString177 and a query, the line reads prefix, address, " with query ", query.
        /// </summary>
        public static string DecodedString176() => "[SourceFactory][CreateSourceAsync] No model container answers at ";

        public static string DecodedString177() => " with query ";

        public static string DecodedString178() => "[SourceFactory][CreateSourceAsync] Model container not found";

        /// <summary>Statistics endpoint of the host that serves the model ({0}: scheme and authority).</summary>
        public static string DecodedString179() => "{0}/api/cache-report";

        public static string DecodedString180() => "[WebAssetCache][GetDomain] Invalid url: ";

        public static string DecodedString186() => "GET";

        /// <summary>
        /// The two slots hold the expected count, then the actual count: string.Format with 64 and
        /// 40 gives "[FileRangeReader][ReadRange] Expected 64 bytes but read 40".
        /// </summary>
        public static string DecodedString196() => "[FileRangeReader][ReadRange] Expected {0} bytes but read {1}";

        public static string DecodedString197() => "Range";

        /// <summary>
        /// HTTP byte ranges include both ends, so reading Count bytes at Offset puts Offset in {0}
        /// and Offset + Count - 1 in {1}: 100 bytes at 200 give "bytes=200-299".
        /// </summary>
        public static string DecodedString198() => "bytes={0}-{1}";

        /// <summary>
        /// This header name with the value in DecodedString200 asks the server for no content
        /// coding, so the body holds the stored bytes themselves rather than a compressed form of
        /// them.
        /// </summary>
        public static string DecodedString199() => "Accept-Encoding";

        public static string DecodedString200() => "identity";

        public static string DecodedString201() => "[WebAssetCache][Close] A cache report is being sent already";

        public static string DecodedString202() => "POST";

        public static string DecodedString203() => "Content-Type";

        public static string DecodedString204() => "application/json";

        public static string DecodedString205() => "[WebAssetCache][Close] Cache report failed: ";

        // The model path's texts.
        public static string DecodedString9() => "slice";
        /// <summary>
        /// This text names the universal render pipeline; DecodedString19 is the message for any
        /// pipeline that is neither the built-in one nor the universal one.
        /// </summary>
        public static string DecodedString18() => "Universal";
        public static string DecodedString19() => "[MaterialFactory][Initialize] Unsupported render pipeline: only the built-in and the universal render pipeline are supported.";
        /// <summary>
        /// These are built-in pipeline shader names in single-sided and double-sided pairs:
        /// DecodedString20 and 21 are unlit, 22 and 23 metallic standard, and 24 and 25 specular
        /// standard. "Standard" and "Standard (Specular setup)" are Unity's own built-in shaders.
        /// </summary>
        public static string DecodedString20() => "Valsafen/Unlit";
        public static string DecodedString21() => "Valsafen/Unlit Double Sided";
        public static string DecodedString22() => "Standard";
        public static string DecodedString23() => "Valsafen/Standard Double Sided";
        public static string DecodedString24() => "Standard (Specular setup)";
        public static string DecodedString25() => "Valsafen/Standard (Specular setup) Double Sided";
        /// <summary>
        /// These are Unity Standard shader properties for rendering mode, source and destination
        /// blend factors and depth writing. The three keywords after them switch the shader between
        /// cutout, alpha-blended and premultiplied transparency.
        /// </summary>
        public static string DecodedString26() => "_Mode";
        public static string DecodedString27() => "_SrcBlend";
        public static string DecodedString28() => "_DstBlend";
        public static string DecodedString29() => "_ZWrite";
        public static string DecodedString30() => "_ALPHATEST_ON";
        public static string DecodedString31() => "_ALPHABLEND_ON";
        public static string DecodedString32() => "_ALPHAPREMULTIPLY_ON";
        /// <summary>
        /// These are shader graph names for four cases: double-sided or not, and opaque or
        /// transparent. DecodedString133 and DecodedString134 are the HDRP forms of the
        /// single-sided pair.
        /// </summary>
        public static string DecodedString33() => "Shader Graphs/Valsafen Lit Double Sided";
        public static string DecodedString34() => "Shader Graphs/Valsafen Lit Transparent Double Sided";
        public static string DecodedString35() => "Shader Graphs/Valsafen Lit";
        public static string DecodedString36() => "Shader Graphs/Valsafen Lit Transparent";
        public static string DecodedString37() => "[MeshConverter][RebuildMeshFromVertexData] Vertex attribute: ";
        public static string DecodedString38() => "[MeshConverter][RebuildMeshFromVertexData] 32-bit indices: positions read as floats";
        public static string DecodedString39() => "[MeshConverter][RebuildMeshFromVertexData] 16-bit indices: positions read as packed halves";
        public static string DecodedString40() => "[MeshConverter][RebuildMeshFromVertexData] Packed vertex count: ";
        public static string DecodedString41() => "[MeshConverter][RebuildMeshFromVertexData] The vertex data ends early";
        /// <summary>
        /// The slots hold {0} for the start and {1} for the length, so 12 and 6 give
        /// "[MeshConverter] Slice at 12, length 6".
        /// </summary>
        public static string DecodedString42() => "[MeshConverter] Slice at {0}, length {1}";
        public static string DecodedString43() => "The slice must hold at least 6 values";
        public static string DecodedString44() => "url";
        public static string DecodedString45() => "streamingModelRuntimeOptionsSettings";
        /// <summary>
        /// These are pieces of one log line: this text, then the node's name, then one of the
        /// endings DecodedString47 (already retained) or DecodedString48 (not retained).
        /// </summary>
        public static string DecodedString46() => "[ModelNode] Node ";
        public static string DecodedString47() => " is already retained.";
        public static string DecodedString48() => " is not retained.";
        public static string DecodedString49() => ".";
        /// <summary>
        /// Each "_ST" name follows Unity's convention of a four-value texture transform, with
        /// tiling in x and y and offset in z and w. For example, scale (2,2) with offset (0.5,0) is
        /// stored as (2,2,0.5,0).
        /// </summary>
        public static string DecodedString50() => "_AlbedoColor";
        public static string DecodedString51() => "_AlbedoMap";
        public static string DecodedString52() => "_AlbedoMap_ST";
        public static string DecodedString53() => "_MetallicRoughness";
        public static string DecodedString54() => "_MetallicRoughnessMap";
        public static string DecodedString55() => "_MetallicRoughnessMap_ST";
        public static string DecodedString56() => "_EmissiveColor";
        public static string DecodedString57() => "_EmissiveMap";
        public static string DecodedString58() => "_EmissiveMap_ST";
        public static string DecodedString59() => "_NormalMap";
        public static string DecodedString60() => "_NormalMap_ST";
        public static string DecodedString61() => "_NormalScale";
        public static string DecodedString62() => "_OcclusionMap";
        public static string DecodedString63() => "_OcclusionMap_ST";
        public static string DecodedString64() => "_OcclusionStrength";
        public static string DecodedString65() => "_AlphaCutoff";
        /// <summary>
        /// From here on, each built-in shader property name is followed by the ending of the
        /// message for a material that lacks it. "_Cutoff" is a different name from "_AlphaCutoff"
        /// just above.
        /// </summary>
        public static string DecodedString66() => "_Cutoff";
        /// <summary>
        /// This is the head of the missing-property messages: the material's name follows it, then
        /// an ending such as DecodedString68, giving "[ModelNode][Instantiate] Material X has no
        /// alpha cutoff property (_Cutoff).".
        /// </summary>
        public static string DecodedString67() => "[ModelNode][Instantiate] Material ";
        public static string DecodedString68() => " has no alpha cutoff property (_Cutoff).";
        public static string DecodedString69() => "_Color";
        public static string DecodedString70() => " has no colour property (_Color).";
        public static string DecodedString71() => "_MainTex";
        public static string DecodedString72() => " has no main texture property (_MainTex).";
        public static string DecodedString73() => "_MainTex_ST";
        public static string DecodedString74() => " has no main texture transform (_MainTex_ST).";
        public static string DecodedString75() => "_MetallicGlossMap";
        /// <summary>
        /// Upper-case texts such as this one, _EMISSION, _OCCLUSIONMAP, _NORMALMAP and
        /// _SPECGLOSSMAP are shader keywords, not property names.
        /// </summary>
        public static string DecodedString76() => "_METALLICGLOSSMAP";
        public static string DecodedString77() => " has no metallic map property (_MetallicGlossMap).";
        public static string DecodedString78() => "_MetallicGlossMap_ST";
        public static string DecodedString79() => " has no metallic map transform (_MetallicGlossMap_ST).";
        public static string DecodedString80() => "_GlossMapScale";
        public static string DecodedString81() => " has no gloss map scale (_GlossMapScale).";
        public static string DecodedString82() => "_Metallic";
        public static string DecodedString83() => " has no metallic property (_Metallic).";
        public static string DecodedString84() => "_Glossiness";
        public static string DecodedString85() => " has no smoothness property (_Glossiness).";
        public static string DecodedString86() => "_EmissionColor";
        public static string DecodedString87() => " has no emission colour property (_EmissionColor).";
        public static string DecodedString88() => "_EmissionMap";
        public static string DecodedString89() => "_EMISSION";
        public static string DecodedString90() => " has no emission map property (_EmissionMap).";
        public static string DecodedString91() => "_EmissionMap_ST";
        public static string DecodedString92() => " has no emission map transform (_EmissionMap_ST).";
        public static string DecodedString93() => "_OcclusionMap";
        public static string DecodedString94() => "_OCCLUSIONMAP";
        public static string DecodedString95() => " has no occlusion map property (_OcclusionMap).";
        public static string DecodedString96() => "_OcclusionMap_ST";
        public static string DecodedString97() => " has no occlusion map transform (_OcclusionMap_ST).";
        public static string DecodedString98() => "_OcclusionStrength";
        public static string DecodedString99() => " has no occlusion strength property (_OcclusionStrength).";
        public static string DecodedString100() => "_BumpMap";
        public static string DecodedString101() => "_NORMALMAP";
        public static string DecodedString102() => " has no normal map property (_BumpMap).";
        public static string DecodedString103() => "_BumpMap_ST";
        public static string DecodedString104() => " has no normal map transform (_BumpMap_ST).";
        public static string DecodedString105() => "_SpecGlossMap";
        public static string DecodedString106() => "_SPECGLOSSMAP";
        public static string DecodedString107() => " has no specular map property (_SpecGlossMap).";
        public static string DecodedString108() => "_SpecGlossMap_ST";
        public static string DecodedString109() => " has no specular map transform (_SpecGlossMap_ST).";
        public static string DecodedString110() => "_SpecColor";
        public static string DecodedString111() => " has no specular colour property (_SpecColor).";
        /// <summary>
        /// Starting here, the list repeats earlier names such as "_Glossiness", "_MainTex" and
        /// "_Color" under new method names, as separate literals.
        /// </summary>
        public static string DecodedString112() => "_Glossiness";
        /// <summary>
        /// "_Cull" takes Unity's CullMode values Off 0, Front 1 and Back 2, so 0 draws both faces.
        /// </summary>
        public static string DecodedString113() => "_Cull";
        public static string DecodedString114() => "_MainTex";
        public static string DecodedString115() => "_Color";
        public static string DecodedString116() => "_MetallicGlossMap";
        public static string DecodedString117() => "_GlossMapScale";
        public static string DecodedString118() => "_Metallic";
        public static string DecodedString119() => "_METALLICGLOSSMAP";
        public static string DecodedString120() => "_EmissionColor";
        public static string DecodedString121() => "_EmissionMap";
        public static string DecodedString122() => "_OcclusionMap";
        public static string DecodedString123() => "_OcclusionStrength";
        public static string DecodedString124() => "_OCCLUSIONMAP";
        /// <summary>
        /// This is the Standard shader's normal strength, a different name from "_NormalScale" in
        /// DecodedString61.
        /// </summary>
        public static string DecodedString125() => "_BumpScale";
        public static string DecodedString126() => "_BumpMap";
        public static string DecodedString127() => "Materials/StreamingTransparentURP";
        public static string DecodedString128() => "Materials/StreamingOpaqueURP";
        public static string DecodedString129() => "Materials/StreamingTransparent";
        public static string DecodedString130() => "Materials/StreamingOpaque";
        public static string DecodedString131() => "[ModelNode][Instantiate] Custom materials are on but no material was given; the factory material is used.";
        public static string DecodedString132() => "Standard";
        public static string DecodedString133() => "Shader Graphs/Valsafen Lit HDRP";
        public static string DecodedString134() => "Shader Graphs/Valsafen Lit Transparent HDRP";
        public static string DecodedString135() => "Universal Render Pipeline/Unlit";
        /// <summary>
        /// These texture format names have no leading dot, unlike DecodedString191 and
        /// DecodedString192; "jpg" and "jpeg" are two spellings of the one JPEG extension.
        /// </summary>
        public static string DecodedString137() => "ktx";
        public static string DecodedString138() => "ktx2";
        public static string DecodedString139() => "jpg";
        public static string DecodedString140() => "jpeg";
        /// <summary>
        /// The 62 characters are the 26 lower-case letters, the 26 upper-case letters, then the ten
        /// digits.
        /// </summary>
        public static string DecodedString141() => "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        /// <summary>
        /// This is the .NET format specifier for two lower-case hex digits, so byte 10 becomes "0a"
        /// and 255 becomes "ff".
        /// </summary>
        public static string DecodedString142() => "x2";
        public static string DecodedString188() => "[TextureLease][LoadTextureAsync] Unsupported texture format: ";
        public static string DecodedString189() => "[TextureLoader][DecodeJpegAsync] The image's channel count does not fit the requested one";
        public static string DecodedString190() => "root.json";
        public static string DecodedString191() => ".jpg";
        public static string DecodedString192() => ".ktx2";
        public static string DecodedString193() => ".mesh";
    }
}
