using IXVEVO.Ralvidor.Common.Diagnostic;
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Helpers
{
    /// <summary>
    /// postcard helper class
    /// </summary>
    public sealed class PostcardHelper
    {
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(PostcardHelper));
        private PostcardHelper()
        {
        }

        /// <summary>
        /// Retrieves the current path for a given filepath relative to the execution path of the application
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns>The current path</returns>
        public static string GetCurrentPath(string fileName)
        {
            // CodeBase is a file URI. GetDirectoryName turns it into a path beginning with
            // "file:\", which the replace below strips.
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            // Falls back to the bare file name when no directory can be derived.
            if (appPath == null)
            {
                tracer.WarningMsg("GetCurrentPath() appPath was null. Return fileName.");
                return fileName;
            }
            appPath = appPath.Replace(@"file:\", string.Empty);
            string currentPath = Path.Combine(appPath, fileName);
            tracer.DebugMsg("GetCurrentPath() current path = {0}", null, currentPath);
            return currentPath;
        }

        /// <summary>
        /// Generates random bytes without zero bytes, so the byte array has no leading zeros.
        /// AV0 assumes byte array is stored in big endian format and canot have leading zeros(and if leading zeros present, are considered as padding and discarded).
        /// </summary>
        /// <param name="size">The size of the byte array</param>
        /// <returns>byte array</returns>
        public static byte[] GenerateRandomBytesWithoutLeadingZero(int size)
        {
            // A negative size throws OverflowException here. A size of 0 returns an empty array.
            byte[] bytes = new byte[size];

            using (RandomNumberGenerator create = RandomNumberGenerator.Create())
            {
                // Every byte is non-zero, not only the first, so the value keeps its full length
                // when read as a big-endian number.
                create.GetNonZeroBytes(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// Performs a Regex replace on regex expressions ‘=’ or {‘[‘ or ‘]’ or ‘’’ or ‘{‘ or ‘}’}
        /// with an empty string to form a canonical string used for generating signatures
        /// for Json containing string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Canonize(string input)
        {
            // Strips double and single quotes, colon, comma, CR, LF, tab, space, braces and
            // brackets. For example, {"a":"b c"} becomes abc. Sender and receiver must canonize
            // identically or the signatures will not match.
            string canonizedString = Regex.Replace(input, "[\":,\r\n\t {}\\[\\]\']", string.Empty);
            return canonizedString;
        }

        /// <summary>
        /// Obtains the Certificates from the Device's Certificate Store After Validating the CERT.
        /// </summary>
        /// <param name="commonName"></param>
        /// <returns></returns>
        public static X509Certificate2 GetPostcardCert(String commonName)
        {
            if (null == commonName)
            {
                tracer.ErrorMsg("AV0, GetPostcardCert called with null common Name.");
                throw new ArgumentNullException("commonName");
            }
            X509Store store = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);

                // FindBySubjectName matches any subject containing the string. With validOnly set
                // to false, expired or untrusted certificates are returned too.
                X509Certificate2Collection x509Certificate2Collection1 = store.Certificates.Find(X509FindType.FindBySubjectName, commonName, false);
                tracer.InfoMsg("AV0, GetPostcardCert certs found with commonName={0} as subject={1}", null, commonName, x509Certificate2Collection1 == null ? "none" : x509Certificate2Collection1.Count.ToString());
                if (x509Certificate2Collection1 != null)
                {
                    foreach (X509Certificate2 certificate2 in x509Certificate2Collection1)
                    {
                        if (certificate2 != null && certificate2.SubjectName != null & certificate2.SubjectName.Name != null)
                        {
                            tracer.InfoMsg("AV0, GetPostcardCert Found Postcard Certificate {0}", null, certificate2.SubjectName.Name);
                        }
                        else
                            tracer.InfoMsg("AV0, GetPostcardCert Found Postcard Certificate with SubjectName.Name null");
                        // Returns the first match, so when several certificates match, store order
                        // decides which one is used.
                        return certificate2;
                    }
                }
                tracer.ErrorMsg("AV0, GetPostcardCert Postcard Certificate with CN Name {0} Not Found in Certificate Store.", null, commonName);
                // A missing certificate yields null, not an exception. The callers shown
                // dereference the result directly.
                return null;
            }
            catch (SecurityException secEx)
            {
                tracer.ErrorMsg("AV0, GetPostcardCert Error={0} occurred retrieving Postcard Cert={1} from Certificate Store.", null, secEx.Message, commonName);
                // Store errors are logged and rethrown with their original type.
                throw;
            }
            catch (CryptographicException cryptoEx)
            {
                tracer.ErrorMsg("AV0, GetPostcardCert Error={0} occurred retrieving Postcard Cert={1} from Certificate Store.", null, cryptoEx.Message, commonName);
                throw;
            }
            catch (ArgumentException argEx)
            {
                tracer.ErrorMsg("AV0, GetPostcardCert Error={0} occurred retrieving Postcard Cert={1} from Certificate Store.", null, argEx.Message, commonName);
                throw;
            }
            finally
            {
                // Close runs on every path, including the early return of a found certificate.
                if (null != store)
                    store.Close();
            }
        }
    }
}
