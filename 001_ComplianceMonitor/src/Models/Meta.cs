namespace ComplianceMonitor.Models
{
    /// <summary>
    /// Names the Meta table, whose one row holds the schema version.
    /// </summary>
    public class Meta
    {
        public long Version { get; set; }
    }
}
