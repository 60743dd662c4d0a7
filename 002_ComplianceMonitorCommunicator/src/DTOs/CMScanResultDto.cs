/*
 * Scan results an appliance posts: the benchmark id, a timestamp and one value per checked rule.
 */
using System;
using System.Collections.Generic;

namespace ComplianceMonitorCommunicator.DTOs
{
    public class CMScanResultDto
    {
        public string ApplianceId { get; set; }

        public Guid BenchmarkId { get; set; }

        public DateTime Timestamp { get; set; }

        public List<CMScanResultRuleDto> Rules { get; set; }
    }
}
