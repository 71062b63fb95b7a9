/*
 * ScriptableObject asset, created from the editor menu, that records which backend environment the
 * community and sync services use.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace FriendGraph.Model
{
    [CreateAssetMenu(fileName = "Configs", menuName = "Friend Graph Manager/Configs")]
    public class Configs : ScriptableObject
    {
        public enum BE_HostType
        {
            Development,
            Stage,
            Production
        }

        public enum BE_ServiceType
        {
            Community,
            Sync,
            CommunityBusiness
        }

        /// <summary>
        /// Both fields start at the first member, Development, until the asset sets them.
        /// </summary>
        [SerializeField] private BE_HostType _communityType;
        [SerializeField] private BE_HostType _syncType;

        public BE_HostType CommunityHost
        {
            get => _communityType;
            set => _communityType = value;
        }
        
        public BE_HostType SyncHost
        {
            get => _syncType;
            set => _syncType = value;
        }
    }
}
