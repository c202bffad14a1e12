// Stand-in for the Windows API Code Pack shell property system (Microsoft.WindowsAPICodePack).
namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public static class SystemProperties
    {
    }
}
