// Stand-in for UnityEngine.AudioSource as far as 003_bin names it (a field type only; nothing plays here).
namespace UnityEngine
{
    public partial class AudioSource
    {
    }
}
