/*
 * Full benchmark description: identity, version, name, type, and its list of rules with their
 * complete details.
 */
using System;
using System.Collections.Generic;

namespace ComplianceMonitorCommunicator.DTOs
{
    public class CISBenchmarkDto
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public List<CISBenchmarkRuleDto> CISBenchmarkRules { get; set; }
    }
}
