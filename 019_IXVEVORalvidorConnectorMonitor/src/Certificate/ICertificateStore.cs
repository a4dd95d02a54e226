/*
 * Works on the local machine certificate stores. It installs a certificate with its key parameters
 * into the Personal store and deletes or finds one there by a
 * CertificateStore.CertificateSelector. It can also find one in the Root store. Install and delete
 * report success as a bool.
 */
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface ICertificateStore
    {
        bool InstallCertificateInLocalMachinePersonalStore(IX509Certificate certificate, string keyParameters);

        bool DeleteCertificateFromLocalMachinePersonalStore(CertificateStore.CertificateSelector certificateSelector);

        IX509Certificate FindCertificateInLocalMachinePersonalStore(CertificateStore.CertificateSelector certificateSelector);

        IX509Certificate FindCertificateInLocalMachineRootStore(CertificateStore.CertificateSelector certificateSelector);
    }
}
