// The start's FriendGraph part: the scene's FriendGraphManager (its Configs asset, hosts at the backend) and the SDK sample's DummyBE.
using System.Reflection;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static partial void JoinFriendGraph()
        {
            foreach (Configs.BE_HostType host in System.Enum.GetValues(typeof(Configs.BE_HostType)))
            {
                AbstractHttpRequestManager.HostNames[host] = BackendUrl.TrimEnd('/');
            }

            GameObject manager = new GameObject(nameof(FriendGraphManager));
            Object.DontDestroyOnLoad(manager);
            Assign(manager.AddComponent<FriendGraphManager>(), "_configs", ScriptableObject.CreateInstance<Configs>());

            // The sample scene's dummy backend with its three data assets.
            DummyUsers users = ScriptableObject.CreateInstance<DummyUsers>();
            DummyChats chats = ScriptableObject.CreateInstance<DummyChats>();
            DummyFriendRequests requests = ScriptableObject.CreateInstance<DummyFriendRequests>();
            Assign(chats, "_dummyUsers", users);
            Assign(requests, "_dummyUsers", users);
            GameObject sample = new GameObject(nameof(DummyBE));
            sample.SetActive(false);
            DummyBE dummy = sample.AddComponent<DummyBE>();
            Assign(dummy, "_dummyUsers", users);
            Assign(dummy, "_dummyChats", chats);
            Assign(dummy, "_dummyFndReqs", requests);
            sample.SetActive(true);

            // Sets a serialized field as the scene file would.
            void Assign(object target, string field, object value)
            {
                target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
            }
        }
    }
}
