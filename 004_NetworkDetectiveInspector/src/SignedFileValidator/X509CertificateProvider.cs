/*
 * Extracts a signed file's signer certificate and keeps its organization data only after two
 * checks pass: WinVerifyTrust confirms the signature matches the file's contents, and an X509Chain
 * build checks the certificate chain with online revocation. Callers call LoadFileCertificateData
 * and then GetCertData; the result sits in a field between the two calls, so one instance holds
 * one file's data at a time. Any failed step throws and leaves that field null.
 */
using NetworkDetectiveInspector.SignedFileValidator.Data;
using NetworkDetectiveInspector.SignedFileValidator.Interfaces;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NetworkDetectiveInspector.SignedFileValidator
{
    public class X509CertificateProvider : IX509CertificateProvider
    {

        /// <summary>
        /// Null until a load succeeds, and reset to null at the start of every load.
        /// </summary>
        X509CertificateData certData;

        // WinVerifyTrust's action that checks a file's Authenticode signature and hash.
        static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        const uint CertExpired = 0x800B0101;

        /// <summary>
        /// Each cbStruct is set to the marshaled size of its struct, which the API reads to know
        /// which layout it was given.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// Checks the file's signature against its contents, so a file altered after signing
        /// fails. Revocation is left to the chain check; an expired certificate is tolerated there
        /// too.
        /// </summary>
        static void VerifyFileSignature(string filename)
        {
            var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filename };
            // WinTrustData refers to the file info by pointer, so it is copied into unmanaged
            // memory that lives until the call returns.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // UI none (2), no revocation checks (0), a file (1), no state kept (0).
                var data = new WinTrustData { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                // Zero means the signature verified; any other result is an error code, shown in
                // hex in the exception message.
                uint result = WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data);
                if (result != 0 && result != CertExpired)
                {
                    throw new CryptographicException($"The file's signature could not be verified (0x{result:X8}).");
                }
            }
            finally
            {
                // Frees the unmanaged copy of the path string that StructureToPtr made, before the
                // block itself is released.
                Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }
        }

        public void LoadFileCertificateData(string filename)
        {
            certData = null;

            // Throws when the file carries no signature, before any trust check runs.
            var cert = X509Certificate.CreateFromSignedFile(filename);
            VerifyFileSignature(filename);

            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // Time validity and unknown revocation status are ignored, so only a definite
                // problem such as a revoked or untrusted certificate fails the build.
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

            // Assigned only after both checks pass, so GetCertData returns null rather than data
            // from a file that failed verification.
            certData = new X509CertificateData(cert);
            
        }

        public X509CertificateData GetCertData()
        {
            return certData;
        }

    }
}
