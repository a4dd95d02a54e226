/*
 * Pairs a cached revocation list with its UTC expiry time.
 */
using System;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public class CrlCacheItem 
    {
        public DateTime Expiration { get; set; }
        public X509CertificateRevocationList Crl { get; set; }
    }
}
