// Stand-in namespaces of outside libraries that first-commit files import but take no type from: each holds one empty
// marker so that the using directives compile. A namespace leaves this list once a stand-in type lives in it.
namespace AlnoVik.Toolboxes { internal static class ImportedNamespace { } }
namespace Avataaars.Spanels { internal static class ImportedNamespace { } }
namespace AvatarSDK.MetaPerson.Loader { internal static class ImportedNamespace { } }
namespace BRARIBEX.UnityPlugin.PoseTracker { internal static class ImportedNamespace { } }
namespace BRARIBEX.UnityPlugin.VRModuleManagement { internal static class ImportedNamespace { } }
namespace BRARIBEXViveSmartAvatar { internal static class ImportedNamespace { } }
namespace SimpleJSON { internal static class ImportedNamespace { } }
namespace TDC { internal static class ImportedNamespace { } }
namespace TriLibCore.Extensions { internal static class ImportedNamespace { } }
namespace UnityEngine.Assertions { internal static class ImportedNamespace { } }
namespace UnityEngine.SceneManagement { internal static class ImportedNamespace { } }
namespace UnityThreading { internal static class ImportedNamespace { } }
namespace ViveSR.SpatialAnchor { internal static class ImportedNamespace { } }
namespace ViveSR.anipal.Eye { internal static class ImportedNamespace { } }
namespace ViveSR.anipal.Lip { internal static class ImportedNamespace { } }
namespace zipTie { internal static class ImportedNamespace { } }
// The Win32 plug-in's API class, imported with "using static" and called for nothing in this fragment.
public static class BRARIBEXWin32Api { }
