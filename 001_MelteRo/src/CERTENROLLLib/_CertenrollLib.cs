/*
 * Declares embedded COM interop types from the Windows certificate enrollment library, enough to
 * decode a PKCS#10 request and read the alternative names in its extensions. A caller decodes the
 * request text, walks X509Extensions, decodes an alternative-names extension from that extension's
 * RawData, and reads each name's strValue. With TypeIdentifier these types match the library's own
 * by GUID, so GUIDs and DispIds must equal the type library's exactly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{

    [ComImport, Guid("728AB342-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    public interface IX509CertificateRequestPkcs10 : CERTENROLLLib.IX509CertificateRequest
    {
        /// <summary>
        /// Encoding defaults to XCN_CRYPT_STRING_BASE64 (1), bare Base64; text wrapped in a header
        /// needs another value such as BASE64REQUESTHEADER. Decode before reading X509Extensions,
        /// which reads the decoded request.
        /// </summary>
        [DispId(0x60030004)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void InitializeDecode([In, MarshalAs(UnmanagedType.BStr)] string strEncodedData, [In] CERTENROLLLib.EncodingType Encoding = CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64);

        [DispId(0x60030016)]
        CERTENROLLLib.CX509Extensions X509Extensions
        {
            [DispId(0x60030016)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport, Guid("728AB30D-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    public interface IX509Extension
    {
        [DispId(0x60020001)]
        CERTENROLLLib.CObjectId ObjectId
        {
            [DispId(0x60020001)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IndexerName exposes the COM RawData property as a C# indexer taking the output encoding,
        /// so ext[EncodingType.XCN_CRYPT_STRING_BASE64] returns the extension value as Base64 text.
        /// </summary>
        [IndexerName("RawData")]
        [DispId(0x60020002)]
        string this[[In] CERTENROLLLib.EncodingType Encoding]
        {
            [DispId(0x60020002)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [ComImport, Guid("728AB315-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    public interface IX509ExtensionAlternativeNames : CERTENROLLLib.IX509Extension
    {
        /// <summary>
        /// Encoding comes first here, the reverse of the request's InitializeDecode; it should
        /// match the encoding used to read RawData.
        /// </summary>
        [DispId(0x60030001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void InitializeDecode([In] CERTENROLLLib.EncodingType Encoding, [In, MarshalAs(UnmanagedType.BStr)] string strEncodedData);

        [DispId(0x60030002)]
        CERTENROLLLib.CAlternativeNames AlternativeNames
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0x60030002)]
            get;
        }
    }

    [ComImport, Guid("728AB313-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    public interface IAlternativeName
    {
        [DispId(0x60020004)]
        string strValue
        {
            [DispId(0x60020004)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.EncodingType")]
    public enum EncodingType
    {
        XCN_CRYPT_STRING_BASE64HEADER = 0x00000000,
        XCN_CRYPT_STRING_BASE64 = 0x00000001,
        XCN_CRYPT_STRING_BINARY = 0x00000002,
        XCN_CRYPT_STRING_BASE64REQUESTHEADER = 0x00000003,
        XCN_CRYPT_STRING_HEX = 0x00000004,
        XCN_CRYPT_STRING_HEXASCII = 0x00000005,
        XCN_CRYPT_STRING_BASE64_ANY = 0x00000006,
        XCN_CRYPT_STRING_ANY = 0x00000007,
        XCN_CRYPT_STRING_HEX_ANY = 0x00000008,
        XCN_CRYPT_STRING_BASE64X509CRLHEADER = 0x00000009,
        XCN_CRYPT_STRING_HEXADDR = 0x0000000a,
        XCN_CRYPT_STRING_HEXASCIIADDR = 0x0000000b,
        XCN_CRYPT_STRING_HEXRAW = 0x0000000c,
        XCN_CRYPT_STRING_BASE64URI = 0x0000000d,
        /// <summary>
        /// The low byte selects the format and higher values are flags OR-ed onto it; for example
        /// BASE64 | NOCRLF = 0x40000001, and masking with 0xff gives back 1.
        /// </summary>
        XCN_CRYPT_STRING_ENCODEMASK = 0x000000ff,
        XCN_CRYPT_STRING_CHAIN = 0x00000100,
        XCN_CRYPT_STRING_TEXT = 0x00000200,
        XCN_CRYPT_STRING_PERCENTESCAPE = 0x08000000,
        XCN_CRYPT_STRING_HASHDATA = 0x10000000,
        XCN_CRYPT_STRING_STRICT = 0x20000000,
        XCN_CRYPT_STRING_NOCRLF = 0x40000000,
        /// <summary>
        /// unchecked is needed because 0x80000000 exceeds int.MaxValue; the cast keeps the bit
        /// pattern and yields int.MinValue.
        /// </summary>
        XCN_CRYPT_STRING_NOCR = unchecked((int)0x80000000)
    }
}
