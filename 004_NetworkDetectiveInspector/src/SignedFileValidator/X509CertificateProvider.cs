using NetworkDetectiveInspector.SignedFileValidator.Data;
using NetworkDetectiveInspector.SignedFileValidator.Interfaces;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NetworkDetectiveInspector.SignedFileValidator
{
    public class X509CertificateProvider : IX509CertificateProvider
    {

        X509CertificateData certData;

        public void LoadFileCertificateData(string filename)
        {
            // Cleared first so that a throw below leaves GetCertData returning null rather than
            // the previous file's data.
            certData = null;

            var cert = X509Certificate.CreateFromSignedFile(filename);

            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // Revocation is looked up online, but expired certificates and unknown revocation
                // status are tolerated. Only a hard chain error fails the build.
                chain.ChainPolicy.VerificationFlags =
                    X509VerificationFlags.IgnoreNotTimeValid |
                    X509VerificationFlags.IgnoreEndRevocationUnknown |
                    X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown |
                    X509VerificationFlags.IgnoreCtlSignerRevocationUnknown |
                    X509VerificationFlags.IgnoreRootRevocationUnknown;

                if (!chain.Build(new X509Certificate2(cert)))
                {
                    throw new CryptographicException("The signing certificate chain could not be verified.");
                }
            }

            certData = new X509CertificateData(cert);
            
        }

        public X509CertificateData GetCertData()
        {
            return certData;
        }

    }
}
