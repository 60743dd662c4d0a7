/*
 * Pairs a SendScanDataResultType outcome with an error message string.
 */
namespace ComplianceMonitorCommon
{
    public class SendScanDataResult
    {
        public SendScanDataResultType ResultType { get; set; }
        public string ErrorMessage { get; set; }
    }
}
