/*
 * Debounces input. PushInput stores the latest value and time and starts a waiting task when none
 * is running. That task checks every 30 ms until delayInMS has passed since the last push, then
 * raises OnChanged once with the latest value. For example, with a 350 ms delay and pushes at 0
 * and 200 ms, OnChanged fires once at about 550 ms.
 */
using System;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Data
{
    public class DelayedCallHelper<T>
    {
        private DateTime lastInputTS;

        private T currentFilter;

        private Task taskSetInput;

        private int delayInMS;

        public event Func<T, Task> OnChanged;

        public object Tag { get; set; }

        public DelayedCallHelper(int delayInMS = 350)
        {
            this.delayInMS = delayInMS;
        }

        private async Task ApplyInputAsync()
        {
            while ((DateTime.UtcNow - lastInputTS).TotalMilliseconds < delayInMS)
            {
                await Task.Delay(30);
            }
            // The task is cleared before the handler runs, so input that arrives during the
            // handler starts a new wait.
            taskSetInput = null;
            if (OnChanged != null) await OnChanged(currentFilter);
        }

        public void PushInput(T val)
        {
            currentFilter = val;
            lastInputTS = DateTime.UtcNow;

            if (taskSetInput == null)
            {
                taskSetInput = ApplyInputAsync();
            }
        }
    }
}
