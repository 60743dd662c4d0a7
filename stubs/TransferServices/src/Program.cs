// Stand-in for the maker's transfer services (IndocService, AbdsAgentTransfer,
// AwsScanByIpTransferService, ReporterTransfer): hosts the library's own contracts over
// BasicHttpBinding on 127.0.0.1 and keeps what they send as files in a folder.
// Start: mono TransferServices.exe <folder> [port]; the services answer at
// http://127.0.0.1:<port>/<IndocService|AbdsAgentTransfer|AwsScanByIpTransferService|ReporterTransfer>.svc
using NetworkDetectiveInspector.AbdsAgentTransfer;
using NetworkDetectiveInspector.AwsScanByIpTransferService;
using NetworkDetectiveInspector.InDocService;
using NetworkDetectiveInspector.ReporterTransferService;
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace TransferServices
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            int port = args.Length > 1 ? int.Parse(args[1]) : 8733;
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            var service = new FileStoreService(folder);
            foreach (var contract in new[] { typeof(IIndocService), typeof(IAbdsAgentTransfer), typeof(IAwsScanByIpTransferService), typeof(IReporterTransfer) })
            {
                var host = new ServiceHost(service, new Uri($"http://127.0.0.1:{port}/{contract.Name.Substring(1)}.svc"));
                host.AddServiceEndpoint(contract, binding, "");
                host.Open();
            }
            Console.WriteLine($"listening on http://127.0.0.1:{port}/, storing in {folder}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
