/*
 * A disposable store for benchmarks, their rules and the last value seen for each rule, keyed by
 * rule GUID. Commands call SelfCheck before doing any work. Monitor reads previous values with
 * GetPrevious and writes changes through AddNewValues for new rules and UpdateValues for existing
 * ones.
 */
using ComplianceMonitor.Models;
using System;
using System.Collections.Generic;

namespace ComplianceMonitor
{
    public interface ILocalStorage : IDisposable
    {
        List<RuleModel> LoadRules(string benchmarkId);
        void SaveRules(List<RuleModel> rules);
        BenchmarkModel GetBenchmark(string benchmarkType);
        void RemoveBenchmark(string benchmarkId);
        bool SaveNewBenchmark(string benchmarkId, string benchmarkType);
        void AddNewValues(Dictionary<Guid, string> scanResults, DateTime dateTime);
        void UpdateValues(Dictionary<Guid, string> scanResults, DateTime dateTime);
        Dictionary<Guid, string> GetPrevious(string benchmarkId);
        void SelfCheck();
        string GetBenchmarkId(string benchmarkType);

        void ClearLocalData();

        bool TestConnection();

        void ChangePassword(string password);
    }
}
