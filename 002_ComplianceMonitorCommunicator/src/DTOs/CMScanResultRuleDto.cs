/*
 * Collected value of one rule, keyed by rule id, with its timestamp.
 */
using System;

namespace ComplianceMonitorCommunicator.DTOs
{
    public class CMScanResultRuleDto
    {
        public Guid RuleId { get; set; }

        public string Value { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
