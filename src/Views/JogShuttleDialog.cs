using System.Linq;

namespace DradeTia.Views
{
    /// <summary>
    /// The buttons dialog narrowed to the jog and shuttle rows: Jog encoder, Jog Left and Right
    /// keys, Shuttle encoder and the Shuttle positions +7 to -7. Rows are picked by bank position,
    /// as InternalIDs 0x01 and 0x02 are key ids as well.
    /// </summary>
    public class JogShuttleDialog : KnobDialog
    {
        private static readonly int[] JogShuttlePositions = new int[] {
            DeviceConsts.D400Consts.IDEncoderJog + 448, DeviceConsts.D400Consts.IDKnobJogRight + 320,
            DeviceConsts.D400Consts.IDKnobJogLeft + 320, DeviceConsts.D400Consts.IDEncoderShuttle + 448 }
            .Concat(Enumerable.Range(DeviceConsts.D400Consts.IDKnobShuttleR7 + 448, 15)).ToArray();

        public JogShuttleDialog(D400 CurrentDevice) : base(CurrentDevice)
        {
        }

        public override bool LsFilter(object o)
        {
            return base.LsFilter(o) && JogShuttlePositions.Contains((o as KeyElement).RawPosKnob);
        }
    }
}
