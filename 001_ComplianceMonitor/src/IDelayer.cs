/*
 * Pauses for a number of milliseconds; Monitor uses it between upload retries.
 */
namespace ComplianceMonitor
{
    public interface IDelayer
    {
        void Delay(int milisecondsDelay);
    }
}
