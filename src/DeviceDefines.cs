/*
 * Default byte values that DisplayDialog writes into a bank whose clip byte reads 255.
 */
namespace DradeTia
{
    class DeviceDefines
    {
        public const byte StandardDisplayClipEnabled = 1;
        public const byte StandardDisplayAutoDropEnabled = 1;
        public const byte StandardDisplayStereoModeEnabled = 0;
        public const byte StandardDisplayAutoDropSpeed = 100;
        public const byte StandardDisplayDisplayMode = 0;
    }
}
