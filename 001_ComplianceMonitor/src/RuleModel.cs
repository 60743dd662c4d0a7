/*
 * Holds one benchmark rule as a Rules table row; SaveRules writes its fields by property name.
 */
using ComplianceMonitor.Models;

namespace ComplianceMonitor
{
    public class RuleModel
    {
        public long Id { get; set; }
        public string RuleId { get; set; }
        public string BenchmarkId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string CheckType { get; set; }
        public string CheckPattern { get; set; }
        public bool IsDeleted { get; set; }
    }
}
