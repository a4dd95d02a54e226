/*
 * Reads a binary-encoded certificate revocation list through the Windows CryptoAPI, from either a
 * file path or a byte array, and copies its version, issuer, update times, signature algorithm,
 * revoked entries and extensions into managed properties. Both Import overloads get a native CRL
 * context from CryptQueryObject and hand its CRL_INFO to GetX509CertRevocationListFromCrlInfo for
 * the copy. They then free the context, so nothing native is kept. Number, AuthorityKeyId and the
 * delta-list properties are recomputed on each read from the stored extension bytes. ToString,
 * GetHashCode and Equals dereference IssuerName and SignatureAlgorithm, so an Import must have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security;
using System.Runtime.InteropServices;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{ 
    /// <summary>
    /// An X509 certificate revocation list
    /// </summary>
    public class X509CertificateRevocationList
    {
        
        /// <summary>
        /// The constructor.
        /// </summary>
        public X509CertificateRevocationList()
        {
            // Both collections exist before any Import because the import step appends to them
            // rather than assigning them.
            this.RevocationEntries = new System.Collections.Generic.List<X509CertificateRevocationEntry>();
            this.Extensions = new X509ExtensionCollection();
        }


        /// <summary>
        /// Creates the list from a CRL file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public X509CertificateRevocationList(string fileName)
            : this()
        {
            // Any CryptoAPI failure surfaces from this constructor as a Win32Exception.
            Import(fileName);
        }


        /// <summary>
        /// Creates the list from raw CRL data.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        public X509CertificateRevocationList(byte[] rawData)
            : this()
        {
            Import(rawData);
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the name of the issuer.
        /// </summary>
        /// <value>The name of the issuer.</value>
        public X500DistinguishedName IssuerName
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the this update.
        /// </summary>
        /// <value>The this update.</value>
        public DateTime ThisUpdate
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the next update.
        /// </summary>
        /// <value>The next update.</value>
        public DateTime NextUpdate
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the revocation entries.
        /// </summary>
        /// <value>The revocation entries.</value>
        public System.Collections.Generic.IList<X509CertificateRevocationEntry> RevocationEntries
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public X509ExtensionCollection Extensions
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the signature algorithm.
        /// </summary>
        /// <value>The signature algorithm.</value>
        public Oid SignatureAlgorithm
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a value indicating whether this instance has delta certificate revocation list.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has delta certificate revocation list; otherwise, <c>false</c>.
        /// </value>
        public bool HasDeltaCertificateRevocationList
        {
            get
            {
                // True when any extension carries the freshest-CRL OID; the URI itself comes from
                // DeltaCertificateRevocationListUri.
                return (FindDeltaCrlExtension() != null);
            }
        }


        /// <summary>
        /// Gets the delta certificate revocation list URI.
        /// </summary>
        /// <value>The delta certificate revocation list URI.</value>
        public Uri DeltaCertificateRevocationListUri
        {
            get
            {
                X509Extension deltaCrlExtension = FindDeltaCrlExtension();
                if (deltaCrlExtension == null)
                {
                    return null;
                }

                // Returns null when the extension exists but yields no URI.
                return deltaCrlExtension.GetCertificateRevocationListUris().FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the authority key id.
        /// </summary>
        /// <value>The authority key id.</value>
        public string AuthorityKeyId
        {
            get
            {
                string authKeyId = null;

                X509Extension authorityKeyIdExtension = FindAuthorityKeyIdExtension();
                if (authorityKeyIdExtension != null)
                {
                    // Skips the first four raw bytes, renders the rest as hyphen-separated hex and
                    // turns each hyphen into a colon. For example, bytes AB 01 after the skipped
                    // prefix give "AB:01". The result stays null when the extension is absent.
                    authKeyId = Regex.Replace(BitConverter.ToString(authorityKeyIdExtension.RawData, 4), "[^0-9A-F]", ":", RegexOptions.IgnoreCase);
                }

                return authKeyId;
            }
        }


        /// <summary>
        /// Gets the number.
        /// </summary>
        /// <value>The number.</value>
        public long Number
        {
            get
            {
                // -1 marks a list that has no CRL Number extension.
                long number = -1;

                var crldNumberExtension = FindCrlNumberExtension();
                if (crldNumberExtension != null)
                {
                    // Skips the first two raw bytes, joins the remaining hex pairs and parses them
                    // as one hexadecimal integer. For example, bytes 01 2C become "012C", which is
                    // 300. More than eight remaining bytes overflow Int64 and throw.
                    number = Int64.Parse(Regex.Replace(BitConverter.ToString(crldNumberExtension.RawData, 2), "[^0-9A-F]", string.Empty, RegexOptions.IgnoreCase), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }

                return number;
            }
        }


        /// <summary>
        /// Imports the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void Import(string fileName)
        {
            IntPtr hContext = IntPtr.Zero;
            try
            {
                // CryptQueryObject takes the path as a pointer to a native UTF-16 string, hence
                // the copy into unmanaged memory.
                IntPtr ptrFileName = Marshal.StringToHGlobalUni(fileName);
                // Only CRL content in binary format is requested, so other content types or
                // formats make the call fail. On success, hContext receives a CRL context that
                // this method must free.
                if (!NativeMethods.
                    CryptQueryObject(NativeMethods.CERT_QUERY_OBJECT_FILE,
                                     ptrFileName,
                                     NativeMethods.CERT_QUERY_CONTENT_FLAG_CRL,
                                     NativeMethods.CERT_QUERY_FORMAT_FLAG_BINARY,
                                     0,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     ref hContext))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // hContext points at a CRL_CONTEXT whose pCrlInfo leads to the decoded CRL fields.
                NativeMethods.CRL_CONTEXT crlContext = (NativeMethods.CRL_CONTEXT)Marshal.PtrToStructure(hContext, typeof(NativeMethods.CRL_CONTEXT));

                NativeMethods.CRL_INFO nativeCrlInfo = (NativeMethods.CRL_INFO)Marshal.PtrToStructure(crlContext.pCrlInfo, typeof(NativeMethods.CRL_INFO));

                // This copy must finish before the finally block frees the context, because every
                // pointer inside nativeCrlInfo refers to memory owned by that context.
                GetX509CertRevocationListFromCrlInfo(nativeCrlInfo);
            }
            finally
            {
                if (!hContext.Equals(IntPtr.Zero))
                {
                    // Runs on both success and failure once a context was obtained; a zero handle
                    // means the query never produced one.
                    NativeMethods.CertFreeCRLContext(hContext);
                }
            }

        }


        /// <summary>
        /// Imports the specified raw data.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when a null reference is passed to a method that does not accept it as a valid argument. </exception>
        /// <exception cref="System.ComponentModel.Win32Exception">Thrown when a defined Windows error occur.</exception>
        public void Import(byte[] rawData)
        {


            Guard.ArgumentNotNull(rawData, "rawData");
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::Import():");
            // Default handles report IsAllocated as false, so if an Alloc throws, the finally
            // block frees only what was actually pinned.
            GCHandle rawDataHandle = new GCHandle();
            GCHandle searchBlobHandle = new GCHandle();

            IntPtr hContext = IntPtr.Zero;
            try
            {

                // Pinned so the garbage collector cannot move the array while native code reads it
                // through pbData.
                rawDataHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);

                // cbData and pbData describe the pinned array, so native code reads exactly
                // rawData.Length bytes from it.
                NativeMethods.CRYPTOAPI_BLOB searchData = new NativeMethods.CRYPTOAPI_BLOB { cbData = rawData.Length, pbData = rawDataHandle.AddrOfPinnedObject() };
                // CryptQueryObject expects a pointer to the blob structure, so the structure is
                // boxed and pinned too, and its address is passed instead of the array's.
                searchBlobHandle = GCHandle.Alloc(searchData, GCHandleType.Pinned);
                if (!NativeMethods.
                    CryptQueryObject(NativeMethods.CERT_QUERY_OBJECT_BLOB,
                                     searchBlobHandle.AddrOfPinnedObject(),
                                     NativeMethods.CERT_QUERY_CONTENT_FLAG_CRL,
                                     NativeMethods.CERT_QUERY_FORMAT_FLAG_BINARY,
                                     0,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     IntPtr.Zero,
                                     ref hContext))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // From here the steps match the file overload: the context is read through to
                // CRL_INFO and copied out before the finally block frees it.
                NativeMethods.CRL_CONTEXT crlContext = (NativeMethods.CRL_CONTEXT)Marshal.PtrToStructure(hContext, typeof(NativeMethods.CRL_CONTEXT));

                NativeMethods.CRL_INFO nativeCrlInfo = (NativeMethods.CRL_INFO)Marshal.PtrToStructure(crlContext.pCrlInfo, typeof(NativeMethods.CRL_INFO));

                GetX509CertRevocationListFromCrlInfo(nativeCrlInfo);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::Import():");
            }
            finally
            {
                // Releases both pins and the CRL context in every outcome, including a failed
                // query.
                if (rawDataHandle.IsAllocated)
                {
                    rawDataHandle.Free();
                }
                if (searchBlobHandle.IsAllocated)
                {
                    searchBlobHandle.Free();
                }
                if (!hContext.Equals(IntPtr.Zero))
                {
                    NativeMethods.CertFreeCRLContext(hContext);
                }
            }
        }


        /// <summary>
        /// Determines whether [contains certificate] [the specified cert to check].
        /// </summary>
        /// <param name="certToCheck">The cert to check.</param>
        /// <returns>
        /// 	<c>true</c> if [contains certificate] [the specified cert to check]; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsCertificate(X509Certificate2 certToCheck)
        {
            // A null certificate is treated as not revoked.
            if (certToCheck == null)
                return false;
            else
            {
                // Does a linear scan comparing serial numbers as exact, case-sensitive strings.
                // Entries hold uppercase big-endian hex as built by GetCertSerialNumberFromEntry,
                // so the certificate's SerialNumber must use the same form to match.
                X509CertificateRevocationEntry revocationEntry =  RevocationEntries.FirstOrDefault(e=> e.SerialNumber == certToCheck.SerialNumber);
                return (revocationEntry != null);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string fieldSeparator = String.Empty;

            fieldSeparator += (GetFieldDisplayString("Version", Version));
            // Format(false) renders the issuer name on a single line.
            fieldSeparator += (GetFieldDisplayString("Issuer", this.IssuerName.Format(false)));
            fieldSeparator += (GetFieldDisplayString("This Update", this.ThisUpdate));
            fieldSeparator += (GetFieldDisplayString("Next Update", this.NextUpdate));
            fieldSeparator += (GetFieldDisplayString("Signature Algorithm", String.Format(CultureInfo.InvariantCulture, "{0}({1})", this.SignatureAlgorithm.FriendlyName, this.SignatureAlgorithm.Value)));
            fieldSeparator += (GetFieldDisplayString("Number Of Entries", RevocationEntries.Count));

            // CRL Number and Authority Key Id are listed only when their extensions exist, so the
            // -1 and null fallbacks never appear in the text.
            if (FindCrlNumberExtension() != null)
            {
                fieldSeparator += (GetFieldDisplayString("CRL Number", Number));
            }

            if (FindAuthorityKeyIdExtension() != null)
            {
                fieldSeparator += (GetFieldDisplayString("Authority Key Id", AuthorityKeyId));
            }

            // Each extension is listed with its friendly name and OID value, followed by its
            // formatted value on the next line.
            if (Extensions.Count > 0)
            {
                fieldSeparator += "[Extensions]" + Environment.NewLine;
                X509ExtensionEnumerator extensionEnumerator = Extensions.GetEnumerator();
                while (extensionEnumerator.MoveNext())
                {
                    X509Extension currExtension = extensionEnumerator.Current;
                    fieldSeparator += String.Format(CultureInfo.InvariantCulture, "* {0}({1}):{2}", currExtension.Oid.FriendlyName, currExtension.Oid.Value, Environment.NewLine);
                    // Format(true) asks for multi-line rendering of the extension value.
                    fieldSeparator += String.Format(CultureInfo.InvariantCulture, "  {0}{1}", currExtension.Format(true), Environment.NewLine);
                }
            }

            return fieldSeparator;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current CRLInfo.
        /// </returns>
        public override int GetHashCode()
        {
            // Fields are combined by XOR, which ignores order, so the same serial numbers or
            // extension names in a different sequence give the same hash.
            int hashCode = Version.GetHashCode()
                            ^ IssuerName.Name.GetHashCode()
                            ^ ThisUpdate.GetHashCode()
                            ^ NextUpdate.GetHashCode()
                            ^ SignatureAlgorithm.Value.GetHashCode();

            foreach (X509CertificateRevocationEntry currEntry in RevocationEntries)
            {
                var serialNumberHashCode = currEntry.SerialNumber.GetHashCode();
                hashCode = hashCode ^ serialNumberHashCode;
            }

            X509ExtensionEnumerator extensionEnumerator = Extensions.GetEnumerator();
            while (extensionEnumerator.MoveNext())
            {
                // Extensions contribute only their friendly names, not their values.
                var extensionHashCode = extensionEnumerator.Current.Oid.FriendlyName.GetHashCode();
                hashCode = hashCode ^ extensionHashCode;
            }

            return hashCode;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Requires an exact type match, so an instance of a derived type never equals this
            // one.
            Type objType = obj.GetType();
            if (objType != typeof(X509CertificateRevocationList))
            {
                return false;
            }

            X509CertificateRevocationList otherCertRevocationList = obj as X509CertificateRevocationList;
            // Revocation entries and extensions are compared by count only, while Number and
            // AuthorityKeyId compare the values decoded from their extensions.
            if (this.Version.Equals(otherCertRevocationList.Version) &&
                this.IssuerName.Name.Equals(otherCertRevocationList.IssuerName.Name) &&
                this.ThisUpdate.Equals(otherCertRevocationList.ThisUpdate) &&
                this.NextUpdate.Equals(otherCertRevocationList.NextUpdate) &&
                this.SignatureAlgorithm.Value.Equals(otherCertRevocationList.SignatureAlgorithm.Value) &&
                this.Extensions.Count == otherCertRevocationList.Extensions.Count &&
                this.RevocationEntries.Count == otherCertRevocationList.RevocationEntries.Count &&
                this.Number == otherCertRevocationList.Number &&
                this.AuthorityKeyId == otherCertRevocationList.AuthorityKeyId)
            {
                return true;
            }
            return false;
        }

        private static string GetFieldDisplayString(string fieldTitle, object fieldValue)
        {
            // For example, ("Version", 2) yields "[Version]", a newline, two spaces and "2", then
            // two newlines.
            return String.Format(CultureInfo.InvariantCulture, "[{0}]{2}  {1}{2}{2}", fieldTitle, fieldValue, Environment.NewLine);
        }

        private static X509Extension GetX509ExtensionFromNativePointer(IntPtr nativeExtensionPtr)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::GetX509ExtensionFromNativePointer():");
            // Reads one native CERT_EXTENSION and copies its value bytes into a managed array, so
            // the returned extension stays valid after the CRL context is freed.
            NativeMethods.CERT_EXTENSION nativeExtension = (NativeMethods.CERT_EXTENSION)Marshal.PtrToStructure(nativeExtensionPtr, typeof(NativeMethods.CERT_EXTENSION));
            byte[] extData = new Byte[nativeExtension.Value.cbData];
            Marshal.Copy(nativeExtension.Value.pbData, extData, 0, extData.Length);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::GetX509ExtensionFromNativePointer():");
            return new X509Extension(nativeExtension.pszObjId, extData, nativeExtension.fCritical);
        }

        private static string GetCertSerialNumberFromEntry(NativeMethods.CRL_ENTRY currEntry)
        {
            string serialNumber = string.Empty;
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::GetCertSerialNumberFromEntry():");
            
            // The loop reads cbData bytes starting at pbData; an empty blob gives an empty serial
            // number.
            IntPtr serialNumberBlobDataPtr = currEntry.SerialNumber.pbData;
            for (int currSerialNumberIndex = 0; currSerialNumberIndex < currEntry.SerialNumber.cbData; currSerialNumberIndex++)
            {
                // Each byte is prepended, which reverses the little-endian native order into
                // big-endian hex: bytes 0A 1B yield "0A" and then "1B0A". PadLeft keeps
                // single-digit bytes two characters wide, so 0x05 becomes "05".
                serialNumber = Marshal.ReadByte(serialNumberBlobDataPtr).ToString("X", CultureInfo.InvariantCulture).PadLeft(2, '0') + serialNumber;
                serialNumberBlobDataPtr = new IntPtr(serialNumberBlobDataPtr.ToInt64() + Marshal.SizeOf(typeof(Byte)));
            }
            
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::GetCertSerialNumberFromEntry():");
            return serialNumber;
        }

        private static string GetReasonCodeFromEntry(NativeMethods.CRL_ENTRY currEntry)
        {
            string reasonCodeValue = string.Empty;
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::GetReasonCodeFromEntry():");
            // Looks for the reason-code extension among this entry's own extensions; a zero
            // pointer means the entry has none, and an empty string is returned.
            var reasonCodePtr = NativeMethods.CertFindExtension(NativeMethods.szOID_CRL_REASON_CODE,
                            currEntry.cExtension,
                            currEntry.rgExtension);

            if (!reasonCodePtr.Equals(IntPtr.Zero))
            {
                X509Extension currX509Extension = GetX509ExtensionFromNativePointer(reasonCodePtr);

                if (currX509Extension != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "GetReasonCodeFromEntry():format extn");
                    // Format(false) gives the platform's single-line text for the reason code.
                    reasonCodeValue = currX509Extension.Format(false);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "GetReasonCodeFromEntry(): format extn end"); 
                }
            }

            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::GetReasonCodeFromEntry():");
            return reasonCodeValue;
        }


        private static DateTime GetDateTimeFromFiletime(NativeMethods.FILETIME fileTime)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::GetDateTimeFromFiletime():");
            // GetBytes gives four bytes, and resizing to eight pads them with zeros, so ToInt64
            // reads the high part zero-extended on a little-endian machine.
            byte[] highDateTimeBytes = BitConverter.GetBytes(fileTime.dwHighDateTime);
            Array.Resize(ref highDateTimeBytes, 8);
            // The cast to uint stops a low part with its top bit set from sign-extending over the
            // high part. For example, high 1 and low 0 give 4294967296, which FromFileTimeUtc
            // reads as 100-nanosecond ticks since 1601 UTC.
            long totalTimeBytes = (BitConverter.ToInt64(highDateTimeBytes, 0) << 32) | (uint)fileTime.dwLowDateTime;
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::GetDateTimeFromFiletime():");
            // FromFileTimeUtc returns a UTC DateTime and throws for a negative value.
            return DateTime.FromFileTimeUtc(totalTimeBytes);
        }

        private void GetX509CertRevocationListFromCrlInfo(NativeMethods.CRL_INFO crlInfo)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "Begin::GetX509CertRevocationListFromCrlInfo():");
            // Scalar fields are overwritten on each import, while entries and extensions below are
            // appended to the existing lists, so importing twice into one instance accumulates
            // both.
            this.Version = crlInfo.dwVersion;

            this.ThisUpdate = GetDateTimeFromFiletime(crlInfo.ThisUpdate);

            this.NextUpdate = GetDateTimeFromFiletime(crlInfo.NextUpdate);

            this.SignatureAlgorithm = new Oid(crlInfo.SignatureAlgorithm.pszObjId);

            // The issuer is copied out of native memory as its encoded bytes and then decoded by
            // X500DistinguishedName.
            byte[] issuerByteBlob = new byte[crlInfo.Issuer.cbData];

            Marshal.Copy(crlInfo.Issuer.pbData, issuerByteBlob, 0, crlInfo.Issuer.cbData);

            this.IssuerName = new X500DistinguishedName(issuerByteBlob);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "GetX509CertRevocationListFromCrlInfo(): list of crl entries get");
            // rgCRLEntry is a native array of cCRLEntry CRL_ENTRY structures; the pointer advances
            // by the marshaled structure size after each one.
            IntPtr currEntry = crlInfo.rgCRLEntry;
            for (int currEntryIndex = 0; currEntryIndex < crlInfo.cCRLEntry; currEntryIndex++)
            {
                NativeMethods.CRL_ENTRY Entry = (NativeMethods.CRL_ENTRY)Marshal.PtrToStructure(currEntry, typeof(NativeMethods.CRL_ENTRY));

                // Each entry becomes a managed X509CertificateRevocationEntry holding the serial
                // number, reason text and UTC revocation date.
                this.RevocationEntries.Add(new X509CertificateRevocationEntry
                {
                    SerialNumber = GetCertSerialNumberFromEntry(Entry),
                    ReasonCode = GetReasonCodeFromEntry(Entry),
                    RevocationDate = GetDateTimeFromFiletime(Entry.RevocationDate)
                }
                );
                currEntry = new IntPtr(currEntry.ToInt64() + Marshal.SizeOf(typeof(NativeMethods.CRL_ENTRY)));
            }
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "GetX509CertRevocationListFromCrlInfo(): list of crl entries got");
            // Extensions are walked the same way, stepping by the marshaled size of
            // CERT_EXTENSION.
            IntPtr currNativeExtension = crlInfo.rgExtension;
            for (int currNativeExtensionIndex = 0; currNativeExtensionIndex < crlInfo.cExtension; currNativeExtensionIndex++)
            {
                this.Extensions.Add(GetX509ExtensionFromNativePointer(currNativeExtension));
                currNativeExtension = new IntPtr(currNativeExtension.ToInt64() + Marshal.SizeOf(typeof(NativeMethods.CERT_EXTENSION)));
            }
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Computer, "End::GetX509CertRevocationListFromCrlInfo():");
        }

 
        private X509Extension FindDeltaCrlExtension()
        {
            // The delta-list extension is matched by OID value, and the first match wins.
            return Extensions.OfType<X509Extension>().Where(ext => ext.Oid.Value == NativeMethods.szOID_FRESHEST_CRL).FirstOrDefault();
        }


        private X509Extension FindAuthorityKeyIdExtension()
        {
            // Matched by the friendly name the platform resolves for the OID, not by the OID
            // value; the first match wins.
            return Extensions.OfType<X509Extension>().Where(ext => ext.Oid.FriendlyName == "Authority Key Identifier").FirstOrDefault();
        }


        private X509Extension FindCrlNumberExtension()
        {
            // Uses the same friendly-name matching as FindAuthorityKeyIdExtension.
            return Extensions.OfType<X509Extension>().Where(ext => ext.Oid.FriendlyName == "CRL Number").FirstOrDefault();
        }

    }
}
