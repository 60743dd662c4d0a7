using System;
using System.Collections.Generic;
using System.Linq;

namespace ComplianceMonitorCommunicator.DTOs
{
    // Minimum amount needed information for collecting data from the appliance

    public class CISBenchmarkDataCollectionDto
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public List<CISBenchmarkRuleDataCollectionDto> CISBenchmarkRules { get; set; }


    }






}
