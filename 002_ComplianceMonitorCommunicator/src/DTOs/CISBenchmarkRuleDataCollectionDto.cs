using System.Linq;

namespace ComplianceMonitorCommunicator.DTOs
{
    // Minimum amount needed information for collecting data from the appliance
    public class CISBenchmarkRuleDataCollectionDto
    {
        public string Id { get; set; } = null;
        public string RuleName { get; set; }
        public string CheckType { get; set; }
        public string CheckPattern { get; set; }
    }


}
