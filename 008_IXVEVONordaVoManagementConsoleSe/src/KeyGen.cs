/*
 * Builds the AES key that Common uses from text held in this assembly. KeyGenInstance creates one
 * shared instance with double-checked locking. GetKey has GetProperties scan each type of the
 * executing assembly whose namespace contains "Key". GetProperties creates an instance of each
 * such type and appends its public Key property value, followed by the namespace name. GetKey then
 * hashes the combined string with SHA-256 into 32 bytes. Adding, renaming or moving such types
 * changes the string and therefore the key, so data encrypted earlier no longer decrypts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.NordaVo.ManagementConsole.Security
{
    internal class KeyGen
    {
        private KeyGen()
        {
        }

        private static object syncRootForDownloaderInstance = new object();
        private static volatile KeyGen instance = null;

        /// <summary>
        /// KeyGenInstance
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public static KeyGen KeyGenInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForDownloaderInstance)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from creating separate instances; volatile makes the stored reference
                        // visible to other threads.
                        if (instance == null)
                        {
                            instance = new KeyGen();

                        }
                    }
                }

                return instance;
            }
        }


        /// <summary>
        /// GetKey
        /// </summary>
        /// <returns></returns>
        public byte[] GetKey()
        {
            try
            {

                string value = GetProperties("Key");
                // An empty scan result yields null, and Common's key then stays null.
                if (value != string.Empty)
                {
                    return GetHash(value);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;

        }


        /// <summary>
        /// GetHash
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private byte[] GetHash(string text)
        {
            try
            {
                SHA256CryptoServiceProvider shaCSP = new SHA256CryptoServiceProvider();
                return shaCSP.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// GetProperties
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <returns></returns>
        private string GetProperties(string nameSpace)
        {
            try
            {

                Assembly assem = Assembly.GetExecutingAssembly();
                string properties = string.Empty;

                foreach (Type type in assem.GetTypes())
                {
                    // Contains is a case-sensitive substring test, so a namespace such as
                    // Security.KeyStore would also match.
                    if (type != null && type.Namespace != null && type.Namespace.Contains(nameSpace))
                    {
                        // Each matching type needs a public parameterless constructor; otherwise
                        // CreateInstance throws and GetKey fails.
                        Object obj = Activator.CreateInstance(type);
                        if (obj != null)
                        {
                            foreach (PropertyInfo prop in type.GetProperties())
                            {
                                if (prop != null && prop.Name == "Key")
                                {
                                    properties += prop.GetValue(obj, null)?.ToString();
                                    // With two such types, the string becomes value1 + namespace1
                                    // + value2 + namespace2, in the order GetTypes returns them.
                                    properties += type.Namespace;
                                }
                            }
                        }
                    }
                }

                return properties;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
