// Stands in for the game server's TLS certificate: one the stand-in makes for itself at start.
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace GameServerStandIn
{
    public static class SelfSignedCertificate
    {
        private const string Password = "stand-in";

        /// <summary>
        /// Loads the PKCS#12 file given, or makes a certificate for CN=127.0.0.1: with
        /// CertificateRequest where the runtime has it, otherwise by running openssl.
        /// </summary>
        public static X509Certificate2 Create(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                return new X509Certificate2(path, Password, X509KeyStorageFlags.Exportable);
            }
            try
            {
                return CreateWithCertificateRequest();
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer: CertificateRequest unavailable (" + e.GetType().Name + "), using openssl");
                return CreateWithOpenssl();
            }
        }

        private static X509Certificate2 CreateWithCertificateRequest()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                DateTimeOffset now = DateTimeOffset.UtcNow;
                using (X509Certificate2 certificate = request.CreateSelfSigned(now.AddDays(-1), now.AddYears(1)))
                {
                    byte[] pfx = certificate.Export(X509ContentType.Pfx, Password);
                    X509Certificate2 loaded = new X509Certificate2(pfx, Password, X509KeyStorageFlags.Exportable);
                    if (!loaded.HasPrivateKey)
                    {
                        throw new CryptographicException("no private key");
                    }
                    return loaded;
                }
            }
        }

        private static X509Certificate2 CreateWithOpenssl()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gameserver-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string key = Path.Combine(dir, "key.pem");
            string cert = Path.Combine(dir, "cert.pem");
            string pfx = Path.Combine(dir, "cert.pfx");
            Run("req -x509 -newkey rsa:2048 -nodes -keyout \"" + key + "\" -out \"" + cert + "\" -days 365 -subj /CN=127.0.0.1");
            Run("pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out \"" + pfx + "\" -inkey \"" + key + "\" -in \"" + cert + "\" -passout pass:" + Password);
            X509Certificate2 loaded = new X509Certificate2(pfx, Password, X509KeyStorageFlags.Exportable);
            Directory.Delete(dir, true);
            return loaded;
        }

        private static void Run(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments + " failed: " + error);
                }
            }
        }
    }
}
