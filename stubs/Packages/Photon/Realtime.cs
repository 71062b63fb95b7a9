// Stand-in for Photon Realtime and Photon's cloud: clients join in-process rooms that keep players and room properties and deliver raised events.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }

    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions();
    }
}

namespace Photon.Realtime
{
    public enum ReceiverGroup
    {
        Others = 0,
        All = 1
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public class EnterRoomParams
    {
        public string RoomName;
    }

    public interface IMatchmakingCallbacks
    {
        void OnJoinedRoom();

        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);

        void OnPlayerLeftRoom(Player otherPlayer);

        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class Player
    {
        internal LoadBalancingClient Client;

        public int ActorNumber { get; internal set; }

        public string UserId { get; internal set; }

        public string NickName { get; internal set; }

        public bool IsLocal { get; internal set; }

        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>Sets the player's properties (a null value removes one), which the room's other players read.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (KeyValuePair<object, object> p in propertiesToSet)
            {
                if (p.Value == null) CustomProperties.Remove(p.Key);
                else CustomProperties[p.Key] = p.Value;
            }
            return true;
        }
    }

    /// <summary>A room of the stand-in cloud: its players by actor number and its custom properties.</summary>
    public class Room
    {
        private static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        private int lastActorNumber;

        static Room()
        {
            UnityEngine.StandIn.Player.Resetting += () => Rooms.Clear();
        }

        public string Name { get; private set; }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public int PlayerCount => Players.Count;

        public Hashtable CustomProperties { get; } = new Hashtable();

        internal LoadBalancingClient[] Clients => Players.Values.Select(p => p.Client).ToArray();

        internal static Room JoinOrCreate(string name)
        {
            if (!Rooms.TryGetValue(name, out Room room))
            {
                room = new Room { Name = name };
                Rooms.Add(name, room);
            }
            return room;
        }

        internal Player Add(LoadBalancingClient client)
        {
            Player player = new Player { Client = client, ActorNumber = ++lastActorNumber, UserId = client.UserId, NickName = client.NickName };
            Players.Add(player.ActorNumber, player);
            return player;
        }

        internal void Remove(Player player)
        {
            Players.Remove(player.ActorNumber);
            if (Players.Count == 0)
            {
                Rooms.Remove(Name);
            }
        }

        public Player GetPlayer(int actorNumber)
        {
            return Players.TryGetValue(actorNumber, out Player player) ? player : null;
        }

        /// <summary>Sets the properties (a null value removes one) and tells every player of the change.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (KeyValuePair<object, object> p in propertiesToSet)
            {
                if (p.Value == null) CustomProperties.Remove(p.Key);
                else CustomProperties[p.Key] = p.Value;
            }
            Hashtable changed = new Hashtable();
            foreach (KeyValuePair<object, object> p in propertiesToSet) changed[p.Key] = p.Value;
            foreach (LoadBalancingClient client in Clients)
            {
                client.Enqueue(t => (t as IInRoomCallbacks)?.OnRoomPropertiesUpdate(changed), null);
            }
            return true;
        }
    }

    /// <summary>
    /// One client of the cloud. What reaches it (events, joins, property changes) waits in its queue until Service,
    /// as Photon dispatches incoming commands.
    /// </summary>
    public class LoadBalancingClient
    {
        private readonly List<object> callbackTargets = new List<object>();
        private readonly Queue<KeyValuePair<Action<object>, EventData>> incoming = new Queue<KeyValuePair<Action<object>, EventData>>();

        public string UserId { get; set; }

        public string NickName { get; set; }

        public Room CurrentRoom { get; private set; }

        public Player LocalPlayer { get; private set; }

        public bool InRoom => CurrentRoom != null;

        public event Action<EventData> EventReceived;

        public void AddCallbackTarget(object target)
        {
            if (!callbackTargets.Contains(target)) callbackTargets.Add(target);
        }

        public void RemoveCallbackTarget(object target)
        {
            callbackTargets.Remove(target);
        }

        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (InRoom) return false;
            CurrentRoom = Room.JoinOrCreate(enterRoomParams.RoomName);
            LocalPlayer = CurrentRoom.Add(this);
            LocalPlayer.IsLocal = true;
            Enqueue(t => (t as IMatchmakingCallbacks)?.OnJoinedRoom(), null);
            Player joined = LocalPlayer;
            foreach (LoadBalancingClient other in CurrentRoom.Clients.Where(c => c != this))
            {
                other.Enqueue(t => (t as IInRoomCallbacks)?.OnPlayerEnteredRoom(joined), null);
            }
            return true;
        }

        public bool OpLeaveRoom(bool becomeInactive)
        {
            if (!InRoom) return false;
            Room room = CurrentRoom;
            Player left = LocalPlayer;
            room.Remove(left);
            CurrentRoom = null;
            LocalPlayer = null;
            Enqueue(t => (t as IMatchmakingCallbacks)?.OnLeftRoom(), null);
            foreach (LoadBalancingClient other in room.Clients)
            {
                other.Enqueue(t => (t as IInRoomCallbacks)?.OnPlayerLeftRoom(left), null);
            }
            return true;
        }

        /// <summary>Sends the event to the room's other players, or to all of them (the sender too).</summary>
        public bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            EventData data = new EventData { Code = eventCode, Sender = LocalPlayer.ActorNumber, CustomData = customEventContent };
            bool all = raiseEventOptions != null && raiseEventOptions.Receivers == ReceiverGroup.All;
            foreach (LoadBalancingClient client in CurrentRoom.Clients.Where(c => all || c != this))
            {
                client.Enqueue(t => (t as IOnEventCallback)?.OnEvent(data), data);
            }
            return true;
        }

        internal void Enqueue(Action<object> callback, EventData data)
        {
            incoming.Enqueue(new KeyValuePair<Action<object>, EventData>(callback, data));
        }

        /// <summary>Dispatches what has reached the client to its callback targets and EventReceived.</summary>
        public void Service()
        {
            while (incoming.Count > 0)
            {
                KeyValuePair<Action<object>, EventData> next = incoming.Dequeue();
                try
                {
                    if (next.Value != null) EventReceived?.Invoke(next.Value);
                    foreach (object target in callbackTargets.ToArray()) next.Key(target);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
