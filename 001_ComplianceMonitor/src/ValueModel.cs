/*
 * ValueModel is a CollectedValues row, which GetPrevious reads and keys by its RuleId parsed as a
 * Guid; CheckValueModel has the same fields.
 */
namespace ComplianceMonitor
{
    public class ValueModel
    {
        public long Id { get; set; }
        public string RuleId { get; set; }
        public string Value { get; set; }
        public string Timestamp { get; set; }
    }

    internal class CheckValueModel
    {
        public long Id { get; set; }
        public string RuleId { get; set; }
        public string Value { get; set; }
        public string Timestamp { get; set; }
    }
}
