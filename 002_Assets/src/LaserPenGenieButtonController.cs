/*
 * A separate type that inherits GenieButtonController's toggle and press-event behaviour
 * unchanged.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
	public class LaserPenGenieButtonController : GenieButtonController
	{
	}
}
