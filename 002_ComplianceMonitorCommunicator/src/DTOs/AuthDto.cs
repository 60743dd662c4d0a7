/*
 * Request body that Authorize serializes to ask for a token.
 */
namespace ComplianceMonitorCommunicator.DTOs
{
    public class AuthDto
    {
        public string ApplianceId { get; set; }
    }
}
