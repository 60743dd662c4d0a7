/*
 * A runnable command; Execute returns an exit status where 0 means success.
 */
namespace ComplianceMonitor.Commands
{
    public interface ICommand
    {
        int Execute();
    }
}
