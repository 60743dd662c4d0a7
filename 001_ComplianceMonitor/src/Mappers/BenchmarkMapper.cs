/*
 * Builds the benchmark DTO from a stored benchmark and its rules. Type comes from the
 * benchmarkType argument, not from the model's own Type property.
 */
using ComplianceMonitorCommunicator.DTOs;
using System.Collections.Generic;
using System.Linq;

namespace ComplianceMonitor.Mappers
{
    public static class BenchmarkMapper
    {
        public static CISBenchmarkDataCollectionDto ToDto(this Models.BenchmarkModel benchmarkModel, string benchmarkType,  List<RuleModel> rules)
        {
            return new CISBenchmarkDataCollectionDto()
            {
                CISBenchmarkRules = rules.ToDTO().ToList(),
                Id = benchmarkModel.BenchmarkId,
                Type = benchmarkType,
            };
        }
    }
}
