using System;

namespace ComplianceMonitorCommon
{
    /// <summary>
    /// A rule's value that is new or differs from the stored one, with the time it was read.
    /// </summary>
    public class TheChange
    {
        public Guid RuleId { get; set; }
        public string Value { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
