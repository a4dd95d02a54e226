using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Utility;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    ///   Allows for the loading of CRL binary files
    /// </summary>
    public class X509CertificateRevocationList
    {
        /// <summary>
        /// Values passed to CryptQueryObject: the object kind (file path or blob), the expected
        /// content kind (a CRL only) and the accepted encoding (binary only).
        /// </summary>
        private const int CertQueryObjectFile = 1;
        private const int CertQueryObjectBlob = 2;
        private const int CertQueryContentFlagCrl = 8;
        private const int CertQueryFormatFlagBinary = 2;

        /// <summary>
        ///   Initializes a new instance of the X509CertificateRevocationList class.
        /// </summary>
        public X509CertificateRevocationList()
        {
            // Both collections exist before any Import runs, because Import only adds to them.
            RevocationEntries = new List<X509CertificateRevocationEntry>();
            Extensions = new X509ExtensionCollection();
        }

        /// <summary>
        ///   Initializes a new instance of the X509CertificateRevocationList class based on data from a CRL file on disk.
        /// </summary>
        /// <param name="fileName"> The CRL file to load. </param>
        public X509CertificateRevocationList(string fileName)
            : this()
        {
            // A failure to read or parse the file surfaces as a Win32Exception from Import.
            Import(fileName);
        }

        /// <summary>
        ///   Initializes a new instance of the X509CertificateRevocationList class based on a byte array of CRL binary encoded data.
        /// </summary>
        /// <param name="rawData"> The buffer containing the CRL data. </param>
        public X509CertificateRevocationList(byte[] rawData)
            : this()
        {
            Import(rawData);
        }

        /// <summary>
        ///   Gets the collection of revocation entries in the CRL.
        /// </summary>
        public IList<X509CertificateRevocationEntry> RevocationEntries { get; private set; }

        /// <summary>
        ///   Gets The collection of extensions associated with the CRL.
        /// </summary>
        public X509ExtensionCollection Extensions { get; private set; }

        /// <summary>
        ///   Import data from an existing CRL file on disk.
        /// </summary>
        /// <param name="fileName"> The filename to import from </param>
        public void Import(string fileName)
        {
            Guard.ArgumentNotNullOrEmpty(fileName, "fileName");

            // crypt32 is Windows only: elsewhere the CRL is read with BouncyCastle.
            if (IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsUnix())
            {
                ImportManaged(System.IO.File.ReadAllBytes(fileName));
                return;
            }

            // Both pointers start at zero so the finally block frees only what was actually
            // allocated.
            IntPtr pCrlContext = IntPtr.Zero;
            IntPtr pFileName = IntPtr.Zero;

            try
            {
                // CryptQueryObject takes the file name as a pointer to a Unicode string, so it is
                // copied to unmanaged memory and freed in the finally block.
                pFileName = Marshal.StringToHGlobalUni(fileName);

                if (!NativeMethods.CryptQueryObject(
                    CertQueryObjectFile,
                    pFileName,
                    CertQueryContentFlagCrl,
                    CertQueryFormatFlagBinary,
                    0,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    ref pCrlContext
                    ))
                {
                    // Read the error code right after the failed call, before any other call can
                    // overwrite it.
                    int error = Marshal.GetLastWin32Error();
                    throw new Win32Exception(error);
                }

                // The CRL_CONTEXT is only read while the native context is alive; all data is
                // copied into managed objects before the finally block frees it.
                var crlContext = (NativeMethods.CRL_CONTEXT)Marshal.PtrToStructure(pCrlContext, typeof(NativeMethods.CRL_CONTEXT));
                var crlInfo = (NativeMethods.CRL_INFO)Marshal.PtrToStructure(crlContext.pCrlInfo, typeof(NativeMethods.CRL_INFO));

                GetX509CertRevocationListFromCrlInfo(crlInfo);
            }
            finally
            {
                if (pFileName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFileName);
                }

                // The context comes from the native API and is released with CertFreeCRLContext,
                // never with Marshal.FreeHGlobal.
                if (!pCrlContext.Equals(IntPtr.Zero))
                {
                    NativeMethods.CertFreeCRLContext(pCrlContext);
                }
            }
        }

        /// <summary>
        ///   Access raw data from a byte array
        /// </summary>
        /// <param name="rawData"> The byte array containing raw CRL data. </param>
        public void Import(byte[] rawData)
        {
            // An empty array is not rejected here; CryptQueryObject then fails and a
            // Win32Exception is thrown.
            Guard.ArgumentNotNull(rawData, "rawData");

            if (IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsUnix())
            {
                ImportManaged(rawData);
                return;
            }

            GCHandle pinnedBytesHandle = default(GCHandle);
            GCHandle pinnedBlobHandle = default(GCHandle);
            IntPtr pCrlContext = IntPtr.Zero;

            try
            {
                // The array is pinned so the address stored in the blob stays valid while native
                // code reads it.
                pinnedBytesHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);

                var pBlob = new NativeMethods.CRYPTOAPI_BLOB
                                {
                                    cbData = rawData.Length,
                                    pbData = pinnedBytesHandle.AddrOfPinnedObject()
                                };

                // The blob struct is pinned as well, because CryptQueryObject takes a pointer to
                // it rather than the struct itself.
                pinnedBlobHandle = GCHandle.Alloc(pBlob, GCHandleType.Pinned);

                if (!NativeMethods.CryptQueryObject(
                    CertQueryObjectBlob,
                    pinnedBlobHandle.AddrOfPinnedObject(),
                    CertQueryContentFlagCrl,
                    CertQueryFormatFlagBinary,
                    0,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    ref pCrlContext
                    ))
                {
                    int error = Marshal.GetLastWin32Error();
                    throw new Win32Exception(error);
                }
                var crlContext = (NativeMethods.CRL_CONTEXT)Marshal.PtrToStructure(pCrlContext, typeof(NativeMethods.CRL_CONTEXT));
                var crlInfo = (NativeMethods.CRL_INFO)Marshal.PtrToStructure(crlContext.pCrlInfo, typeof(NativeMethods.CRL_INFO));

                GetX509CertRevocationListFromCrlInfo(crlInfo);
            }
            finally
            {
                // Handles are freed only if allocated, since an exception can occur before either
                // Alloc runs.
                if (pinnedBytesHandle.IsAllocated)
                {
                    pinnedBytesHandle.Free();
                }

                if (pinnedBlobHandle.IsAllocated)
                {
                    pinnedBlobHandle.Free();
                }

                if (!pCrlContext.Equals(IntPtr.Zero))
                {
                    NativeMethods.CertFreeCRLContext(pCrlContext);
                }
            }
        }

        /// <summary>
        ///   Checks whether the current <see cref="X509CertificateRevocationList" /> object contains the specified <see
        ///    cref="X509Certificate2" />
        ///   certificate.
        /// </summary>
        /// <param name="certToCheck"> The certificate to check </param>
        /// <returns> The value true if the specified <see cref="X509Certificate2" /> is found; otherwise, false. </returns>
        public bool ContainsCertificate(X509Certificate2 certToCheck)
        {
            if (certToCheck == null)
            {
                return false;
            }

            // Serial numbers are compared as strings, so they match only if both use the same hex
            // form. The entry list holds an uppercase big-endian form built by
            // GetCertSerialNumberFromEntry.
            X509CertificateRevocationEntry revocationEntry = RevocationEntries.FirstOrDefault(e => e.SerialNumber == certToCheck.SerialNumber);
            return revocationEntry != null;
        }

        /// <summary>
        ///   Gets a value indicating whether the revocation list has a delta CRL extension.
        /// </summary>
        public virtual bool HasDeltaCertificateRevocationList
        {
            get { return FindDeltaCrlExtension() != null; }
        }

        /// <summary>
        ///   Gets the URI that points to the delta CRL, if any.
        /// </summary>
        /// <remarks>
        ///   If there is no delta CRL URI found in the CRL extension, then the method will return null.
        /// </remarks>
        public virtual Uri DeltaCertificateRevocationListUri
        {
            get
            {
                X509Extension deltaCrlExt = FindDeltaCrlExtension();
                if (deltaCrlExt == null)
                {
                    return null;
                }

                // Only the first HTTP URI from the delta CRL extension is returned; any others are
                // ignored.
                return deltaCrlExt.GetCertificateRevocationListUris().FirstOrDefault();
            }
        }

        /// <summary>
        ///   Creates and returns a string representation of this CRL.
        /// </summary>
        public override string ToString()
        {
            // Entries are reported only as a count, and each extension is printed through
            // X509Extension.Format.
            string stringRepresentation = string.Empty;
            stringRepresentation += GetFieldDisplayString("Number Of Entries", RevocationEntries.Count);

            if (Extensions.Count > 0)
            {
                stringRepresentation += "[Extensions]" + Environment.NewLine;

                X509ExtensionEnumerator enumerator = Extensions.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var currExt = enumerator.Current;
                    stringRepresentation +=
                        string.Format(CultureInfo.InvariantCulture, "* {0}({1}):{2}", currExt.Oid.FriendlyName,
                                      currExt.Oid.Value, Environment.NewLine);
                    stringRepresentation += string.Format(CultureInfo.InvariantCulture, "  {0}{1}", currExt.Format(true),
                                                          Environment.NewLine);
                }
            }

            return stringRepresentation;
        }

        private static string GetFieldDisplayString(string fieldTitle, object fieldValue)
        {
            string str = string.Format(CultureInfo.InvariantCulture, "[{0}]{2}  {1}{2}{2}", fieldTitle, fieldValue,
                                       Environment.NewLine);
            return str;
        }

        /// <summary>
        /// Results are appended to the existing lists. Importing twice into one instance therefore
        /// holds the entries and extensions of both CRLs.
        /// </summary>
        private void GetX509CertRevocationListFromCrlInfo(NativeMethods.CRL_INFO crlInfo)
        {
            IntPtr pCurrEntry = crlInfo.rgCRLEntry;

            for (int i = 0; i < crlInfo.cCRLEntry; i++)
            {
                var currEntry = (NativeMethods.CRL_ENTRY)Marshal.PtrToStructure(pCurrEntry, typeof(NativeMethods.CRL_ENTRY));
                var revocationEntry = new X509CertificateRevocationEntry
                                          {
                                              SerialNumber = GetCertSerialNumberFromEntry(currEntry)
                                          };

                RevocationEntries.Add(revocationEntry);
                // Native arrays are walked by adding the managed size of each struct, so the
                // struct layouts must match the native ones exactly.
                pCurrEntry = (IntPtr)(pCurrEntry.ToInt64() + Marshal.SizeOf(typeof(NativeMethods.CRL_ENTRY)));
            }

            IntPtr pExtension = crlInfo.rgExtension;
            for (int i = 0; i < crlInfo.cExtension; i++)
            {
                Extensions.Add(GetX509ExtensionFromNativePointer(pExtension));
                pExtension = (IntPtr)(pExtension.ToInt64() + Marshal.SizeOf(typeof(NativeMethods.CERT_EXTENSION)));
            }
        }

        /// <summary>
        /// Reads a DER encoded CRL without crypt32, giving the same serial numbers (uppercase
        /// big-endian hex of the encoded integer) and extensions as the native path.
        /// </summary>
        private void ImportManaged(byte[] rawData)
        {
            Org.BouncyCastle.X509.X509Crl crl;
            try
            {
                crl = new Org.BouncyCastle.X509.X509CrlParser().ReadCrl(rawData);
            }
            catch (Exception ex)
            {
                throw new Win32Exception(ex.Message);
            }

            if (crl == null)
            {
                throw new Win32Exception("The data holds no CRL.");
            }

            var entries = crl.GetRevokedCertificates();
            if (entries != null)
            {
                foreach (Org.BouncyCastle.X509.X509CrlEntry entry in entries)
                {
                    RevocationEntries.Add(new X509CertificateRevocationEntry
                    {
                        SerialNumber = BitConverter.ToString(entry.SerialNumber.ToByteArray()).Replace("-", string.Empty)
                    });
                }
            }

            AddManagedExtensions(crl, crl.GetCriticalExtensionOids(), true);
            AddManagedExtensions(crl, crl.GetNonCriticalExtensionOids(), false);
        }

        private void AddManagedExtensions(Org.BouncyCastle.X509.X509Crl crl, System.Collections.ICollection oids, bool critical)
        {
            if (oids == null)
            {
                return;
            }

            foreach (string oid in oids)
            {
                Extensions.Add(new X509Extension(oid, crl.GetExtensionValue(new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid)).GetOctets(), critical));
            }
        }

        private static X509Extension GetX509ExtensionFromNativePointer(IntPtr nativeExtensionPtr)
        {
            var nativeExt = (NativeMethods.CERT_EXTENSION)Marshal.PtrToStructure(nativeExtensionPtr, typeof(NativeMethods.CERT_EXTENSION));
            // The extension bytes are copied out because the native memory is freed when the CRL
            // context is released.
            var value = new byte[nativeExt.Value.cbData];
            Marshal.Copy(nativeExt.Value.pbData, value, 0, value.Length);

            return new X509Extension(nativeExt.pszObjId, value, nativeExt.fCritical);
        }

        private static string GetCertSerialNumberFromEntry(NativeMethods.CRL_ENTRY currEntry)
        {
            string serialNumberHex = string.Empty;

            IntPtr pbData = currEntry.SerialNumber.pbData;
            // The native serial bytes are little-endian, so each byte is prepended to get
            // big-endian hex. For example, bytes 0x01, 0xAB give "AB01".
            for (int j = 0; j < currEntry.SerialNumber.cbData; j++)
            {
                // PadLeft keeps single-digit bytes two characters wide, so 0x0A becomes "0A" and
                // not "A".
                serialNumberHex = Marshal.ReadByte(pbData).ToString("X", CultureInfo.InvariantCulture).PadLeft(2, '0') + serialNumberHex;
                pbData = (IntPtr)(pbData.ToInt64() + Marshal.SizeOf(typeof(byte)));
            }

            return serialNumberHex;
        }

        private X509Extension FindDeltaCrlExtension()
        {
            // Delta CRL extensions are found by their OID value, not by friendly name, so lookup
            // does not depend on the system locale.
            const string deltaOid = "2.5.29.46"; /* szOID_FRESHEST_CRL */

            return Extensions
                .OfType<X509Extension>()
                .Where(ext => ext.Oid.Value == deltaOid)
                .FirstOrDefault();
        }
    }
}
