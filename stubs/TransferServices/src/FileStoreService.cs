using NetworkDetectiveInspector.AbdsAgentTransfer;
using NetworkDetectiveInspector.AwsScanByIpTransferService;
using NetworkDetectiveInspector.InDocService;
using NetworkDetectiveInspector.ReporterTransferService;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace TransferServices
{
    /// <summary>
    /// Keeps what the transfer clients send as files under one folder:
    /// indoc/AccountId/SiteName/FileName, agents/Platform/(the agent file, put there by the operator),
    /// aws/Guid/IpAddress/(one file a content), files/Key, reports/SiteName[/Locale]/ReportFileName,
    /// indocfiles/ and clientview/SiteName/ReportSetName/FileName.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class FileStoreService : IIndocService, IAbdsAgentTransfer, IAwsScanByIpTransferService, IReporterTransfer
    {
        private readonly string folder;

        public FileStoreService(string folder)
        {
            this.folder = folder;
        }

        public IndocResponse PutIndocData(IndocRequest request)
        {
            string file = Store(request.Contents, "indoc", request.AccountId, request.SiteName, request.FileName);
            return new IndocResponse { AccountId = request.AccountId, SiteName = request.SiteName, FileName = request.FileName, Contents = File.ReadAllBytes(file) };
        }

        public AbdsAgentResponse GetAbdsAgent(AbdsAgentRequest request)
        {
            string dir = PathOf("agents", request.Platform);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).FirstOrDefault() : null;
            if (file == null)
            {
                throw new FaultException($"No agent is stored for the platform '{request.Platform}'.");
            }
            return new AbdsAgentResponse { ApplianceId = request.ApplianceId, Platform = request.Platform, FileName = Path.GetFileName(file), FileBytes = File.ReadAllBytes(file) };
        }

        public AwsScanByIpResponse PutAwsScan(AwsScanByIpRequest request)
        {
            string dir = PathOf("aws", request.Guid, request.IpAddress);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            for (int i = 0; i < (request.Contents?.Length ?? 0); i++)
            {
                Store(request.Contents[i], "aws", request.Guid, request.IpAddress, i.ToString("D6"));
            }
            return new AwsScanByIpResponse(request.Guid, request.IpAddress, request.Contents);
        }

        public AwsScanByIpResponse GetAwsScan(AwsScanByIpRequest request)
        {
            string dir = PathOf("aws", request.Guid, request.IpAddress);
            if (!Directory.Exists(dir))
            {
                throw new FaultException($"No scan is stored for {request.Guid} and {request.IpAddress}.");
            }
            var contents = Directory.GetFiles(dir).OrderBy(f => f).Select(File.ReadAllBytes).ToArray();
            return new AwsScanByIpResponse(request.Guid, request.IpAddress, contents);
        }

        public ReporterFileResponse GetFile(ReporterFileRequest request)
        {
            string file = PathOf("files", request.Key);
            if (!File.Exists(file))
            {
                throw new FaultException($"No file is stored under the key '{request.Key}'.");
            }
            return new ReporterFileResponse(request.Cipher, request.Domain, request.Key, null, request.User, File.ReadAllBytes(file));
        }

        public ReporterPutReportResponse PutGeneratedReports(ReporterPutReportRequest request)
        {
            foreach (var report in request.GeneratedReports ?? new GeneratedReport[0])
            {
                Store(report.ReportBytes, "reports", request.SiteName, report.ReportFileName);
            }
            return ReportResponse(request);
        }

        public ReporterPutReportResponse PutGeneratedReportsWithLocale(ReporterPutReportRequest request)
        {
            foreach (var report in request.GeneratedReports ?? new GeneratedReport[0])
            {
                Store(report.ReportBytes, "reports", request.SiteName, report.Locale, report.ReportFileName);
            }
            return ReportResponse(request);
        }

        public ReporterPutIndocResponse PutIndocFiles(ReporterPutIndocRequest request)
        {
            return StoreIndocFiles("indocfiles", request);
        }

        public ReporterPutIndocResponse PutClientViewReportSet(ReporterPutIndocRequest request)
        {
            return StoreIndocFiles("clientview", request);
        }

        // The Task forms of the contracts; the host calls the ones above.
        public Task<IndocResponse> PutIndocDataAsync(IndocRequest request) => Task.FromResult(PutIndocData(request));
        public Task<AbdsAgentResponse> GetAbdsAgentAsync(AbdsAgentRequest request) => Task.FromResult(GetAbdsAgent(request));
        public Task<ReporterFileResponse> GetFileAsync(ReporterFileRequest request) => Task.FromResult(GetFile(request));
        public Task<ReporterPutReportResponse> PutGeneratedReportsAsync(ReporterPutReportRequest request) => Task.FromResult(PutGeneratedReports(request));
        public Task<ReporterPutReportResponse> PutGeneratedReportsWithLocaleAsync(ReporterPutReportRequest request) => Task.FromResult(PutGeneratedReportsWithLocale(request));
        public Task<ReporterPutIndocResponse> PutIndocFilesAsync(ReporterPutIndocRequest request) => Task.FromResult(PutIndocFiles(request));
        public Task<ReporterPutIndocResponse> PutClientViewReportSetAsync(ReporterPutIndocRequest request) => Task.FromResult(PutClientViewReportSet(request));

        private ReporterPutIndocResponse StoreIndocFiles(string root, ReporterPutIndocRequest request)
        {
            foreach (var file in request.IndocFiles ?? new IndocFile[0])
            {
                Store(file.FileBytes, root, request.SiteName, request.ReportSetName, file.FileName);
            }
            return new ReporterPutIndocResponse(request.Cipher, request.Domain, request.IndocFiles, request.Key, null, request.ReportSetName, request.SiteName, request.User, null);
        }

        private static ReporterPutReportResponse ReportResponse(ReporterPutReportRequest request)
        {
            return new ReporterPutReportResponse(request.Cipher, request.Domain, request.GeneratedReports, request.Key, null, request.SiteName, request.User, null);
        }

        private string Store(byte[] contents, params string[] parts)
        {
            string file = PathOf(parts);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, contents ?? new byte[0]);
            return file;
        }

        /// <summary>
        /// Each part is taken as one file or folder name, so a request stays inside the folder.
        /// </summary>
        private string PathOf(params string[] parts)
        {
            return Path.Combine(new[] { folder }.Concat(parts.Select(part => Path.GetFileName(part ?? ""))).ToArray());
        }
    }
}
