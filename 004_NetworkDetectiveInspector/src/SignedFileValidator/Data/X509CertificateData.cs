/*
 * Reduces a certificate's issuer and subject names to their organization (O=) values so signers
 * can be compared by organization alone; the parameterless constructor leaves both fields null.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Utility;

namespace NetworkDetectiveInspector.SignedFileValidator.Data
{
    public class X509CertificateData
    {
        public string Issuer;
        public string Subject;

        public X509CertificateData()
        {

        }

        public X509CertificateData(X509Certificate cert)
        {
            // A missing certificate or name throws instead of yielding empty organization values.
            if (cert == null || cert.Issuer == null || cert.Subject == null) throw new ArgumentNullException();

            Issuer = GetCertOrgValue(cert.Issuer);
            Subject = GetCertOrgValue(cert.Subject);

        }

        public string GetCertOrgValue(string cert)
        {

            if (!string.IsNullOrEmpty(cert))
            {

                // A quoted organization value may itself contain commas, so the quotes delimit it;
                // an unquoted value ends at the next comma.
                if (cert.Contains("O=\""))
                {
                    return Utility.MyUtility.GetStringBetween(cert, "O=\"", "\"").Trim();
                }

                else
                {
                    return Utility.MyUtility.GetStringBetween(cert, "O=", ",").Trim();
                }
            }
            else return "";
        }

    }
}
