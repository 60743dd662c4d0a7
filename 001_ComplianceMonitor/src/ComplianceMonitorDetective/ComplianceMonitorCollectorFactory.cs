/*
 * Builds collectors for rule lists; every collector from one factory shares the data miner factory
 * given to its constructor.
 */
using ComplianceMonitorDetective.DataMiners;
using System.Collections.Generic;

namespace ComplianceMonitorDetective
{
    public class ComplianceMonitorCollectorFactory : IComplianceMonitorCollectorFactory
    {
        private readonly DataMinerFactory dataMinerFactory;

        public ComplianceMonitorCollectorFactory(DataMinerFactory dataMinerFactory)
        {
            this.dataMinerFactory = dataMinerFactory;
        }

        /// <summary>
        /// Each call returns a new collector that reads the given list itself, not a copy.
        /// </summary>
        public ComplianceMonitorCollector CreateCollector(List<Rule> rules)
        {
            return new ComplianceMonitorCollector(rules, dataMinerFactory);
        }
    }
}
