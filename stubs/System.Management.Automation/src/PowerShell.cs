// Stand-in for System.Management.Automation, the Windows PowerShell engine: no net48 assembly of it is
// served and this machine has no such engine. It holds only what RobotParametersHelper calls, and
// Invoke says that no engine is here.
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private PowerShell()
        {
        }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddScript(string script)
        {
            return this;
        }

        public Collection<PSObject> Invoke()
        {
            throw new NotSupportedException("No Windows PowerShell engine is on this machine.");
        }

        public void Dispose()
        {
        }
    }

    public class PSObject
    {
        public object BaseObject { get; }
    }
}
