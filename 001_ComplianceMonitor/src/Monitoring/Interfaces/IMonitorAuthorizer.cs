/*
 * Authorizes the appliance with the backend; Monitor stops the scan when this returns false.
 */
namespace ComplianceMonitor.Monitoring.Interfaces
{
	public interface IMonitorAuthorizer
	{
		bool AuthorizeAtTheBackend(string applianceId);
	}
}
