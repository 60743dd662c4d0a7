/*
 * Implements IDelayer by blocking the calling thread for the given number of milliseconds.
 */
using System.Threading.Tasks;

namespace ComplianceMonitor
{
    internal class TaskDelayer : IDelayer
    {
        public void Delay(int milisecondsDelay)
        {
            Task.Delay(milisecondsDelay).Wait();
        }
    }
}
