/*
 * Outcome of posting scan data: the numeric HTTP status plus an error message text.
 */
namespace ComplianceMonitorCommunicator.DTOs
{
    public class SendScanDataResultDto
    {
        public int StatusCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
