// Namespaces of the project that first-commit files import but whose types this fragment does not hold: each holds one
// empty marker so that the using directives compile. A namespace leaves this list once a real type lives in it.
namespace ClientCommon { internal static class ImportedNamespace { } }
namespace CommonUtility { internal static class ImportedNamespace { } }
namespace ControllerCode { internal static class ImportedNamespace { } }
namespace Events.EventArguments.Authentication { internal static class ImportedNamespace { } }
namespace Events.EventArguments.Room { internal static class ImportedNamespace { } }
namespace UiLibrary { internal static class ImportedNamespace { } }
namespace VRMeeting.Annotation { internal static class ImportedNamespace { } }
namespace VRMeeting.Dialog { internal static class ImportedNamespace { } }
namespace VRMeeting.Events.InteractableEvent { internal static class ImportedNamespace { } }
namespace VRMeeting.Events.Settings { internal static class ImportedNamespace { } }
namespace VRMeeting.Helper { internal static class ImportedNamespace { } }
namespace VRMeeting.Loading { internal static class ImportedNamespace { } }
namespace VRMeeting.NORVATEC.UI.Helper { internal static class ImportedNamespace { } }
namespace VRMeeting.RenderUnit { internal static class ImportedNamespace { } }
namespace VRMeeting.Session { internal static class ImportedNamespace { } }
namespace VRMeeting.VPersona { internal static class ImportedNamespace { } }
