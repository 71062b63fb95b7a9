/*
 * Plain serializable record of a file's name, type and key, held in public fields.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class FileNodeData
    {
        public String name;
        public String type;
        public String fileKey;
    }
}
