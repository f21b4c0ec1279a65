/*
 * Gives DelayedCallHelper a string type, keeping the same 350 ms default delay.
 */
namespace Ixvirel.Renlania.Map.Data
{
    public class InputHelper : DelayedCallHelper<string>
    {
        public InputHelper(int delayInMS = 350)
            : base(delayInMS)
        {

        }
    }
}
