using System;

namespace ComplianceMonitorDetective.DataMiners
{
    public class DataMinerFactory
    {
        /// <summary>
        /// The miner for a check type; a type without one throws.
        /// </summary>
        public virtual IDataMiner GetDataMiner(CheckType checkType)
        {
            switch (checkType)
            {
                case CheckType.Registry:
                    return new RegistryDataMiner();
                default:
                    throw new NotSupportedException($"No data miner for the check type {checkType}");
            }
        }
    }
}
