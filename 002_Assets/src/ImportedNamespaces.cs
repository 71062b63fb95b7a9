// Namespaces of the project that first-commit files import but whose types this fragment does not hold: each holds one
// empty marker so that the using directives compile. A namespace leaves this list once a real type lives in it.
namespace ClientCommon { internal static class ImportedNamespace { } }
namespace CommonComponent.VRUI { internal static class ImportedNamespace { } }
namespace Events.EventArguments.Authentication { internal static class ImportedNamespace { } }
namespace Events.EventArguments.Room { internal static class ImportedNamespace { } }
namespace UiLibrary { internal static class ImportedNamespace { } }
namespace VRMeeting.Account { internal static class ImportedNamespace { } }
namespace VRMeeting.Adapters { internal static class ImportedNamespace { } }
namespace VRMeeting.Altatro.UI { internal static class ImportedNamespace { } }
namespace VRMeeting.Annotation { internal static class ImportedNamespace { } }
namespace VRMeeting.AvatarPlatform.CustomerService { internal static class ImportedNamespace { } }
namespace VRMeeting.Dialog { internal static class ImportedNamespace { } }
namespace VRMeeting.Events.InteractableEvent { internal static class ImportedNamespace { } }
namespace VRMeeting.Events.VRM { internal static class ImportedNamespace { } }
namespace VRMeeting.GraphDefineVariable { internal static class ImportedNamespace { } }
namespace VRMeeting.Loading { internal static class ImportedNamespace { } }
namespace VRMeeting.NORVATEC.UI.Panel.MeetingOptions { internal static class ImportedNamespace { } }
namespace VRMeeting.NORVATEC.UI.Panel.PA { internal static class ImportedNamespace { } }
namespace VRMeeting.RenderUnit { internal static class ImportedNamespace { } }
namespace VRMeeting.Session { internal static class ImportedNamespace { } }
namespace VRMeeting.SessionEvents { internal static class ImportedNamespace { } }
namespace VRMeeting.UI.Lobby { internal static class ImportedNamespace { } }
namespace VRMeeting.UI.RoomInfo { internal static class ImportedNamespace { } }
namespace VRMeeting.UI.RoomMember { internal static class ImportedNamespace { } }
namespace VRMeeting.VPersona { internal static class ImportedNamespace { } }
namespace VRMeeting.WebAPI { internal static class ImportedNamespace { } }
