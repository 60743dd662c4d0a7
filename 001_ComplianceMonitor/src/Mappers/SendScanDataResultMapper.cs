/*
 * Turns the backend's reply to a scan upload into a result model, based on its HTTP-style status
 * code.
 */
using ComplianceMonitorCommon;
using ComplianceMonitorCommunicator.DTOs;

namespace ComplianceMonitor.Mappers
{
    public static class SendScanDataResultMapper
    {

        public static SendScanDataResult ToModel(this SendScanDataResultDto sendScanDataResultDto)
        {
            // Null in gives null out, which ends the upload loop in Monitor.SendTheChanges.
            if (sendScanDataResultDto == null)
            {
                return null;
            }
            var toReturn = new SendScanDataResult();
            // 200 maps to Success and 410 to BenchmarkUpdateRequired. Any other code, such as 500
            // or 401, is Failed, and only that case keeps the error message.
            switch (sendScanDataResultDto.StatusCode)
            {
                case 200:
                    toReturn.ResultType = SendScanDataResultType.Success;
                    break;
                case 410:
                    toReturn.ResultType = SendScanDataResultType.BenchmarkUpdateRequired;
                    break;
                default:
                    toReturn.ResultType = SendScanDataResultType.Failed;
                    toReturn.ErrorMessage = sendScanDataResultDto.ErrorMessage;
                    break;
            }
            return toReturn;
        }
    }
}
