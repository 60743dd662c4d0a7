namespace ComplianceMonitor.Models
{
    /// <summary>
    /// Names the CollectedValues table and its rule id column.
    /// </summary>
    public class CollectedValues
    {
        public string RuleId { get; set; }
    }
}
