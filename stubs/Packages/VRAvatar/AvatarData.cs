// Stand-in of the VRAvatar package's avatar data: what the avatar creator makes and the avatar system builds from.
namespace VRAvatar.AvatarData
{
    public class VRAvatarData
    {
    }
}
