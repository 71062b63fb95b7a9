using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary>A player as the room shares it: id, name, network id, whether their microphone is muted, and the app's own properties.</summary>
    public class PlayerInfo
    {
        public string playerId;

        public string playerName;

        public int networkId = -1;

        public bool isMute;

        public Dictionary<string, object> properties = new Dictionary<string, object>();
    }
}
