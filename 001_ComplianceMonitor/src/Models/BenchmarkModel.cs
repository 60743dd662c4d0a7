/*
 * A stored benchmark record: its identifier and its benchmark type name.
 */
using System;

namespace ComplianceMonitor.Models
{
    public class BenchmarkModel
    {
        public string BenchmarkId { get; set; }
        public string Type { get; set; }
    }
}
