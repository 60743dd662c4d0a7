/*
 * Request values taken from the command line; each defaults to the empty string rather than null.
 */
namespace ComplianceMonitor.Models
{
    public class CommonRequestDataParameters
    {
        public string BenchmarkType { get; set; } = string.Empty;
        public string BaseUrl { get; set; } = string.Empty;
        public string ApplianceId { get; set; } = string.Empty;
    }
}
