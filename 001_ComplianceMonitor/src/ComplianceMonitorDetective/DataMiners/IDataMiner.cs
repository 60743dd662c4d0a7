namespace ComplianceMonitorDetective.DataMiners
{
    public interface IDataMiner
    {
        /// <summary>
        /// The current value that the check pattern points at.
        /// </summary>
        string Mine(string checkPattern);
    }
}
