// Stands in for: the public certificate authorities behind the outside servers' https. Makes (or
// reuses from the state folder) its own CA, signs a certificate per SNI host name on the fly, and
// writes the CA bundle (system CAs + this CA) that goes into SSL_CERT_FILE.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Stubs;

public class Certs
{
    public readonly string BundlePath;
    readonly X509Certificate2 _ca;
    readonly ConcurrentDictionary<string, X509Certificate2> _hosts = new();

    public Certs(string dir)
    {
        string crt = Path.Combine(dir, "ca.crt"), key = Path.Combine(dir, "ca.key");
        BundlePath = Path.Combine(dir, "ca-bundle.crt");
        X509Certificate2? ca = null;
        if (File.Exists(crt) && File.Exists(key))
        {
            ca = X509Certificate2.CreateFromPemFile(crt, key);
            if (ca.NotAfter < DateTime.Now.AddDays(30)) ca = null;
        }
        if (ca == null)
        {
            using var k = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var req = new CertificateRequest("CN=ElvaLix Services stand-in CA, O=ElvaLix stubs", k, HashAlgorithmName.SHA256);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
            File.WriteAllText(crt, ca.ExportCertificatePem());
            File.WriteAllText(key, k.ExportPkcs8PrivateKeyPem());
        }
        _ca = ca;
        const string system = "/etc/ssl/certs/ca-certificates.crt";
        var systemCas = File.Exists(system) ? File.ReadAllText(system).TrimEnd() + "\n" : "";
        File.WriteAllText(BundlePath, systemCas + _ca.ExportCertificatePem() + "\n");
    }

    /// <summary>
    /// Makes a certificate on first request for any host name, lower-cased and cached for the
    /// object's life, with no check of who controls the name, unlike a public certificate
    /// authority, which verifies that first.
    /// </summary>
    public X509Certificate2 For(string host) => _hosts.GetOrAdd(host.ToLowerInvariant(), Make);

    X509Certificate2 Make(string host)
    {
        using var k = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var req = new CertificateRequest("CN=" + host, k, HashAlgorithmName.SHA256);
        var san = new SubjectAlternativeNameBuilder();
        if (System.Net.IPAddress.TryParse(host, out var ip)) san.AddIpAddress(ip); else san.AddDnsName(host);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(_ca, true, false));
        var now = DateTimeOffset.UtcNow;
        var notAfter = now.AddDays(365) < _ca.NotAfter ? now.AddDays(365) : new DateTimeOffset(_ca.NotAfter);
        using var cert = req.Create(_ca, now.AddDays(-1), notAfter, RandomNumberGenerator.GetBytes(12));
        return cert.CopyWithPrivateKey(k);
    }
}
