using System;

namespace ComplianceMonitorDetective
{
    /// <summary>
    /// A benchmark rule as the collector reads it.
    /// </summary>
    public class Rule
    {
        public Guid RuleId { get; set; }
        public string RuleName { get; set; }
        public CheckType CheckType { get; set; }
        public string CheckPattern { get; set; }
    }
}
