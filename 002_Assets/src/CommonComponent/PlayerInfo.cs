using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary>A player as the room shares it: id and the app's own properties (whether the player is a guest).</summary>
    public class PlayerInfo
    {
        public string playerId;

        public Dictionary<string, object> properties = new Dictionary<string, object>();
    }
}
