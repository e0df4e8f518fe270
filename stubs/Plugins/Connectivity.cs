// Stand-in for Xam.Plugin.Connectivity (not served): IsConnected follows the phone's network switch, on by default.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
