/*
 * Converts stored rule models back into rule DTOs, the reverse of ToRuleModel except that
 * BenchmarkId and IsDeleted are dropped.
 */
using ComplianceMonitorCommunicator.DTOs;
using System.Collections.Generic;
using System.Linq;

namespace ComplianceMonitor.Mappers
{
    public static class RulesMapper
    {
        public static CISBenchmarkRuleDataCollectionDto ToDTO(this RuleModel model)
        {
            return new CISBenchmarkRuleDataCollectionDto
            {
                CheckPattern = model.CheckPattern,
                CheckType = model.CheckType,
                Id = model.RuleId,
                RuleName = model.Name
            };
        }
        /// <summary>
        /// Maps each rule in order; a null list makes Select throw ArgumentNullException.
        /// </summary>
        public static List<CISBenchmarkRuleDataCollectionDto> ToDTO(this List<RuleModel> model)
        {
            return model.Select(m => m.ToDTO()).ToList();
        }

    }
}
