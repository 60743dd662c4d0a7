using ComplianceMonitorCommon;
using ComplianceMonitorDetective.DataMiners;
using System;
using System.Collections.Generic;

namespace ComplianceMonitorDetective
{
    /// <summary>
    /// Reads the current value of each rule and tells which values changed.
    /// </summary>
    public class ComplianceMonitorCollector
    {
        private readonly List<Rule> rules;
        private readonly DataMinerFactory dataMinerFactory;

        public ComplianceMonitorCollector(List<Rule> rules, DataMinerFactory dataMinerFactory)
        {
            this.rules = rules;
            this.dataMinerFactory = dataMinerFactory;
        }

        /// <summary>
        /// Each rule's current value, keyed by RuleId.
        /// </summary>
        public Dictionary<Guid, string> Collect()
        {
            var collected = new Dictionary<Guid, string>();
            foreach (var rule in rules)
            {
                collected[rule.RuleId] = dataMinerFactory.GetDataMiner(rule.CheckType).Mine(rule.CheckPattern);
            }
            return collected;
        }

        /// <summary>
        /// A change for each rule whose value is new or differs from previous, which may be null.
        /// </summary>
        public List<TheChange> GetChanges(Dictionary<Guid, string> previous, Dictionary<Guid, string> collected, DateTime timestamp)
        {
            var changes = new List<TheChange>();
            foreach (var value in collected)
            {
                if (previous == null || !previous.TryGetValue(value.Key, out string old) || old != value.Value)
                {
                    changes.Add(new TheChange { RuleId = value.Key, Value = value.Value, Timestamp = timestamp });
                }
            }
            return changes;
        }
    }
}
