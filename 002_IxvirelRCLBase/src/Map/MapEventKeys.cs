/*
 * Carries the Ctrl, Shift and Alt flags and the Which number of a map pointer event, passed to the
 * click, mouse and move events of MapEvents.
 */
namespace Ixvirel.RCL.Base.Map
{
    public class MapEventKeys
    {
        public bool CtrlKey { get; set; }
        public bool ShiftKey { get; set; }
        public bool AltKey { get; set; }
        public int Which { get; set; }

        public MapEventKeys(int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            this.Which = which;
            this.CtrlKey = ctrlKey;
            this.ShiftKey = shiftKey;
            this.AltKey = altKey;
        }
    }
}
