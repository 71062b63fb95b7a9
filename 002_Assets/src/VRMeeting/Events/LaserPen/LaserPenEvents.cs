/*
 * Defines laser-pen event payloads for creating, enabling and destroying the local pen and its
 * option menu, changing its color, and mirroring cursor hits onto other surfaces. Control events
 * use readonly fields fixed at construction. DestroyMirrorCursorEvent and the two cursor events
 * use plain public fields, so receivers can change them after construction. Cursor events tag
 * their pen with laserPenInstanceId, which defaults to -1 when the caller omits it.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.LaserPen
{
    /// <summary>
    /// The colorIndex is stored without a range check; turning it into an actual color is left to
    /// whoever handles the event.
    /// </summary>
    public class ChangeSelfLaserPenColorEvent
    {
        public readonly int colorIndex;

        public ChangeSelfLaserPenColorEvent(int colorIndex)
        {
            this.colorIndex = colorIndex;
        }
    }

    /// <summary>
    /// Carries the full spawn transform of the menu as position, rotation and scale, plus the hand
    /// that holds the tool.
    /// </summary>
    public class CreateLaserPenOptionMenuEvent
    {
        public readonly Hand toolHand;
        public readonly Vector3 spawnPosition;
        public readonly Quaternion spawnRotation;
        public readonly Vector3 spawnScale;

        public CreateLaserPenOptionMenuEvent(Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            this.toolHand = toolHand;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }
    }

    /// <summary>
    /// Hand.RIGHT is both the field initializer and the parameter default, so new
    /// CreateSelfLaserPenEvent() targets the right hand.
    /// </summary>
    public class CreateSelfLaserPenEvent
    {
        public readonly Hand targetHand = Hand.RIGHT;

        public CreateSelfLaserPenEvent(Hand targetHand = Hand.RIGHT)
        {
            this.targetHand = targetHand;
        }
    }

    public class DestroyLaserPenOptionMenuEvent
    {
        public readonly Hand menuSelectedHand;

        public DestroyLaserPenOptionMenuEvent(Hand menuSelectedHand)
        {
            this.menuSelectedHand = menuSelectedHand;
        }
    }

    public class DestroyMirrorCursorEvent
    {
        public int laserPenInstanceId;

        public DestroyMirrorCursorEvent(int laserPenInstanceId)
        {
            this.laserPenInstanceId = laserPenInstanceId;
        }
    }

    public class DestroySelfLaserPenEvent
    {
        public DestroySelfLaserPenEvent() { }
    }

    public class DisableSelfLaserPenEvent
    {
        public readonly Hand handId;

        public DisableSelfLaserPenEvent(Hand handId)
        {
            this.handId = handId;
        }
    }

    public class EnableSelfLaserPenEvent
    {
        public readonly Hand handId;

        public EnableSelfLaserPenEvent(Hand handId)
        {
            this.handId = handId;
        }
    }

    /// <summary>
    /// Defaults are laserPenInstanceId -1, an empty userName and the BigScreen display group. A
    /// caller passing only the hit data therefore gets a BigScreen cursor with no pen id or name.
    /// </summary>
    public class MirrorLaserPenCursorEvent
    {
        public bool isHit;
        public GameObject hitTarget;
        public Vector2 texcoord;
        public int laserPenInstanceId;
        public string userName;
        public MirrorCursorDisplayGroup.DisplayGroupTag mirrorCursorGroup;

        public MirrorLaserPenCursorEvent(bool isHit, GameObject hitTarget, Vector2 texcoord, 
            int laserPenInstanceId = -1, string userName = "", MirrorCursorDisplayGroup.DisplayGroupTag mirrorCursorGroup = MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen)
        {
            this.isHit = isHit;
            this.hitTarget = hitTarget;
            this.texcoord = texcoord;
            this.laserPenInstanceId = laserPenInstanceId;
            this.userName = userName;
            this.mirrorCursorGroup = mirrorCursorGroup;
        }
    }

    /// <summary>
    /// Pairs a direction flag with a hand, so one event type covers both switching a given hand's
    /// pen on and switching it off.
    /// </summary>
    public class TriggerSelfLaserPenEvent
    {
        public readonly bool open;
        public readonly Hand handId;

        public TriggerSelfLaserPenEvent(bool open, Hand handId)
        {
            this.open = open;
            this.handId = handId;
        }
    }

    /// <summary>
    /// Unlike the mirror event, identifies the hit target by a Transform rather than by texture
    /// coordinates, and carries the cursor GameObject itself; cursorColor defaults to Orange.
    /// </summary>
    public class ViewerContentWindowLaserPenCursorEvent
    {
        public bool isHit;
        public Transform hitTargetTrans;
        public GameObject cursorObject;
        public LaserPenColor cursorColor;
        public int laserPenInstanceId;
        public string userName;

        public ViewerContentWindowLaserPenCursorEvent(bool isHit, Transform hitTargetTrans, GameObject cursorObject, int laserPenInstanceId = -1, string userName = "", LaserPenColor cursorColor = LaserPenColor.Orange)
        {
            this.isHit = isHit;
            this.hitTargetTrans = hitTargetTrans;
            this.cursorObject = cursorObject;
            this.laserPenInstanceId = laserPenInstanceId;
            this.userName = userName;
            this.cursorColor = cursorColor;
        }
    }
}
