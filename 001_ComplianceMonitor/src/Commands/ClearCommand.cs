/*
 * Wipes the locally stored data through ILocalStorage and reports the outcome as an exit code. Any
 * exception from the storage is logged and becomes 1, while 0 means the clear finished without
 * throwing.
 */
using NLog;
using System;

namespace ComplianceMonitor.Commands
{
    public class ClearCommand : ICommand
    {
        private readonly ILocalStorage localStorage;
        private readonly ILogger logger;

        public ClearCommand(ILocalStorage localStorage, ILogger logger)
        {
            this.localStorage = localStorage;
            this.logger = logger;
        }

        public int Execute()
        {
            try
            {
                logger.Debug("Clearing local data");
                localStorage.ClearLocalData();
                logger.Debug("Local data successfully cleared");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while while clearing local data.");
                logger.Debug("Local data wasn't cleared");
                return 1;
            }
            return 0;
        }
    }
}
