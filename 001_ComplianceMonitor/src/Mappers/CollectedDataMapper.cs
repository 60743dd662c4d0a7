/*
 * Extension methods that convert between scan and benchmark types. A detected change becomes one
 * rule entry of a scan-result DTO.
 */
using ComplianceMonitorCommon;
using ComplianceMonitorCommunicator.DTOs;

namespace ComplianceMonitor.Mappers
{
    public static class CollectedDataMapper
    {

        public static CMScanResultRuleDto ToDTO(this TheChange theDifference)
        {
            return new CMScanResultRuleDto
            {
                RuleId = theDifference.RuleId,
                Timestamp = theDifference.Timestamp,
                Value = theDifference.Value
            };
        }

        /// <summary>
        /// The DTO's Id and RuleName become RuleId and Name. The benchmark id comes from the
        /// caller, and IsDeleted always starts false.
        /// </summary>
        public static RuleModel ToRuleModel(this CISBenchmarkRuleDataCollectionDto ruleDto, string benchmarkId)
        {
            return new RuleModel
            {
                CheckPattern = ruleDto.CheckPattern,
                CheckType = ruleDto.CheckType,
                RuleId = ruleDto.Id,
                Name = ruleDto.RuleName,
                BenchmarkId = benchmarkId,
                IsDeleted = false
            };
        }
    }
}
