// Stand-in of UnityEngine.PlayerLoop.Update: the type that names the player loop's Update phase.
namespace UnityEngine.PlayerLoop
{
    public struct Update
    {
    }
}
