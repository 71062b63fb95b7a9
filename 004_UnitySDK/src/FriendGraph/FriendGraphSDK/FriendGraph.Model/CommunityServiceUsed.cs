/*
 * Serializable model behind ICommunityServiceUsed. Unity serializes the private isused and userId
 * fields, and the public properties read and write those fields directly.
 */
using System;
using UnityEngine;

/**
 * {
 *   "data"：
 *   {
 *    "isUsed"：true,
 *    "userId"："<userId>"
 *    }
 * }
 */

namespace FriendGraph.Model
{
    [Serializable]
    public class CommunityServiceUsed : ICommunityServiceUsed
    {
        [SerializeField] private bool isused;
        [SerializeField] private string userId;
        public bool IsUsed
        {
            get { return isused; }
            set { isused = value; }
        }
      
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
    }
}
