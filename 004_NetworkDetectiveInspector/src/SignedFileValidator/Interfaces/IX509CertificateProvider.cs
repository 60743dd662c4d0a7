using NetworkDetectiveInspector.SignedFileValidator.Data;

namespace NetworkDetectiveInspector.SignedFileValidator.Interfaces
{
    public interface IX509CertificateProvider
    {
        /// <summary>
        /// Reads and verifies the signing certificate of a file; throws when it cannot.
        /// </summary>
        void LoadFileCertificateData(string filename);

        X509CertificateData GetCertData();
    }
}
