/*
 * Decides whether a file was signed by an accepted signer. The filename overload has the injected
 * certificate provider load and verify the file's signing certificate, then passes the result to
 * the data overload, which matches its issuer and subject organizations against a dictionary of
 * allowed issuer-to-subject pairs. Every path catches exceptions, so an unsigned file, a failed
 * verification and an unmatched signer all give false.
 */
using NetworkDetectiveInspector.SignedFileValidator.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace NetworkDetectiveInspector.SignedFileValidator
{
    public class SignedFileHelper
    {

        IX509CertificateProvider certProvider;
        Dictionary<string, string> validCerts;



        public SignedFileHelper()
        {
            
        }

        public SignedFileHelper(IX509CertificateProvider certificateProvider)
        {
            certProvider = certificateProvider;

            // Holds one allowed pair, keyed by the issuer organization with the subject
            // organization as its value.
            validCerts = new Dictionary<string, string>();
            validCerts.Add("DigiCert, Inc.", "Pridavex Holdings Inc");

        }

        public bool ValidateSignedFile(Data.X509CertificateData certData, Dictionary<string, string> validCerts)
        {
            try
            {
                // Missing data or an empty allow list means not valid, not an exception.
                if(certData == null || validCerts == null || validCerts.Count < 1)
                {
                    return false;
                }

                foreach(var valid in validCerts)
                {
                    // Both parts must match exactly and case-sensitively; a matching issuer with
                    // any other subject falls through to false.
                    if(valid.Key == certData.Issuer && valid.Value == certData.Subject)
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }

            return false;

        }

        public bool ValidateSignedFile(string filename, Dictionary<string,string> validCerts)
        {
            try
            {
                // A helper built with the parameterless constructor has no provider and so rejects
                // every file.
                if(certProvider == null)
                {
                    return false;
                }

                certProvider.LoadFileCertificateData(filename);
                var certData = certProvider.GetCertData();

                return ValidateSignedFile(certData, validCerts);
            }
            catch
            {

            }

            return false;

        }

        public bool ValidateSignedFileForAgent(string filename)
        {
            try
            {
                // Builds a fresh single-pair allow list on each call instead of reading the field.
                Dictionary<string, string> validCerts = new Dictionary<string, string>();
                validCerts.Add("DigiCert, Inc.", "Pridavex Holdings Inc");

                return ValidateSignedFile(filename, validCerts);
            }
            catch
            {

            }

            return false;
        }

    }
}
