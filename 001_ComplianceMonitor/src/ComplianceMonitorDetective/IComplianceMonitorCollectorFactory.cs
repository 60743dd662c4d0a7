/*
 * Hands out a collector for a rule list without exposing how its miners are made.
 */
using System.Collections.Generic;

namespace ComplianceMonitorDetective
{
    public interface IComplianceMonitorCollectorFactory
    {
        ComplianceMonitorCollector CreateCollector(List<Rule> rules);
    }
}
