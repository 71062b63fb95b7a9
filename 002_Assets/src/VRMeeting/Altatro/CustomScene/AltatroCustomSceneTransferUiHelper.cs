/*
 * When Transfer runs, moves the camera rig to the destination position and rotation stored in its
 * transfer data.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.CustomScene
{
    /// <summary>A custom scene's transfer button: pressed, it takes the user to its destination.</summary>
    public class AltatroCustomSceneTransferUiHelper : AltatroCustomSceneInteractButtonUiHelper
    {
        [SerializeField] private CustomSceneTransferData transferData;

        public void Setup(CustomSceneTransferData data)
        {
            transferData = data;
        }

        public void Transfer()
        {
            Vector3 position = new Vector3(transferData.destPositionX, transferData.destPositionY, transferData.destPositionZ);
            float x = transferData.destRotationX, y = transferData.destRotationY, z = transferData.destRotationZ;
            Debug.Log("[AltatroCustomSceneTransferUiHelper][Transfer] " + transferData.index + " to " + position);
            Transform rig = VRSystem.instance.CameraRigRoot.transform;
            rig.position = position;
            // x, y and z are taken as the vector part of a unit quaternion with non-negative w.
            // For example, 0, 0.7071, 0 gives w 0.7071, a 90° turn about Y. Max keeps the square
            // root off negative values.
            rig.rotation = new Quaternion(x, y, z, Mathf.Sqrt(Mathf.Max(0f, 1f - x * x - y * y - z * z)));
        }
    }
}
