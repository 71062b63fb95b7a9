// Namespaces that first-commit using directives name (Chats.cs, Notes.cs, Users.cs, INotificationEventArgs.cs); none of
// their types shipped and no caller needs one.
namespace FriendGraph.Strategy
{
}

namespace FriendGraph.Utils
{
}

namespace FriendGraph.Utils.Operation
{
}
