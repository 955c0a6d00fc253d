using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.ViewModel;
using DnsServer;
using IrpServer;
using Xunit;
using Account = Secure.Auth.Suite.Mobile.Models.Account;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// The device certificate check of the home screen (SecureAuthViewModel.SyncDeviceCertificateStatus) through the app's
    /// CertValidation: the certificate is loaded as an SB TElX509Certificate and checked against its CRL (SBCRL, 003),
    /// which a CA made here publishes over HTTP on 127.0.0.1. The account is signed in and synced first (IRP and DNS stand-ins).
    /// </summary>
    [Collection("app")]
    public class CertificateValidationTests
    {
        private static DeviceStatus StatusOfDeviceCertificate(bool revoked)
        {
            AppHost.FreshApp();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string crlUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/ca.crl";
            probe.Stop();

            using RSA caKey = RSA.Create(2048), devKey = RSA.Create(2048);
            var caReq = new CertificateRequest("CN=Corp Test CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var ca = caReq.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
            var devReq = new CertificateRequest("CN=dev-0001", devKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            devReq.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(new[] { crlUrl }));
            using var dev = devReq.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), new byte[] { 0x11, 0x22, 0x33 });

            var crl = new CertificateRevocationListBuilder();
            if (revoked) crl.AddEntry(dev, DateTimeOffset.UtcNow.AddHours(-1));
            byte[] crlBytes = crl.Build(ca, BigInteger.One, DateTimeOffset.UtcNow.AddDays(7), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

            using var http = new HttpListener();
            http.Prefixes.Add(crlUrl.Replace("ca.crl", ""));
            http.Start();
            bool served = false;
            http.BeginGetContext(ar =>
            {
                served = true;
                var ctx = http.EndGetContext(ar);
                ctx.Response.OutputStream.Write(crlBytes);
                ctx.Response.Close();
            }, null);

            // The account signed in and synced (its profiles give the renewal threshold), as before activation.
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);
            var vm = new SecureAuthViewModel { SelectedAccount = new Account { UserId = IrpServerStandIn.UserId, Domain = "corp.test", Token = IrpServerStandIn.Password } };
            Assert.True(vm.VerifyIrpConnection());
            vm.SyncEntity("corp.test");

            var record = new Certificate { Content = dev.RawData, ValidTo = dev.NotAfter.ToUniversalTime(), Status = CertificateStatus.VALID };
            DeviceStatus status = vm.SyncDeviceCertificateStatus(record, DeviceStatus.ACTIVE);
            Assert.True(served, "the CRL was not fetched");
            return status;
        }

        [Fact]
        public void A_device_certificate_absent_from_its_CRL_keeps_the_device_active() =>
            Assert.Equal(DeviceStatus.ACTIVE, StatusOfDeviceCertificate(revoked: false));

        [Fact]
        public void A_revoked_device_certificate_sends_the_device_back_to_certificate_download() =>
            Assert.Equal(DeviceStatus.APPROVED, StatusOfDeviceCertificate(revoked: true));
    }
}
