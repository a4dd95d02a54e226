using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    public class PostcardSecretGenerator : ISecretGenerator
    {
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(PostcardSecretGenerator));

        private IPostcardEntityRepository postcardRepo;
        private IKeyNegotiator keyNegotiator;

        /// <param name="postcardRepo">storage instance of IPostcardEntityRepository</param>
        /// <param name="keyNegotiator">keynegotiator instance of IKeyNegotiator</param>
        public PostcardSecretGenerator(IPostcardEntityRepository postcardRepo, IKeyNegotiator keyNegotiator)
        {
            this.postcardRepo = postcardRepo;
            this.keyNegotiator = keyNegotiator;
        }

        /// <summary>
        /// To generate or Retrieve the PostcardEntity based on the postcard.
        /// </summary>
        /// <param name="postcardContent">postcard</param>
        /// <returns>Postcard Entity Object.</returns>
        /// <exception cref="PostcardException">Throws PostcardException if the content is invalid</exception>
        /// <exception cref="InvalidSignatureException">Throws InvalidSignatureException if signature validation fails.</exception>
        /// <exception cref="InitiateKeyNegotiationException">Throws InitiateKeyNegotiationException if no keys are found for key negotiation.</exception>
        public PostcardEntity RetrieveSecret(PostcardContent postcardContent)
        {
            Guard.ArgumentNotNull(postcardContent, "postcardContent");

            byte[] sharedSecret = null;

            PostcardEntity entity = null;


            string entityId = postcardContent.PostcardSignedInfoValue.EntityId;

            entity = postcardRepo.GetPostcard(entityId);

            // For an unknown entity, a secret is negotiated and a new row is stored under the
            // request's entity id and key id.
            if (entity == null)
            {
                tracer.InfoMsg("shared secret not found for entityId: " + entityId + ", starting key negotiation.");

                sharedSecret = GenerateSecret(postcardContent);
                entity = new PostcardEntity();
                entity.SetSecret(sharedSecret);
                entity.EntityId = entityId;
                entity.KeyId = postcardContent.PostcardSignedInfoValue.KeyId;
                postcardRepo.CreatePostcard(entity);
            }
            else
            {
                sharedSecret = entity.GetSecret();
                tracer.InfoMsg("shared secret fetched from database for entityId: " + entityId);

                // A null stored KeyId makes Equals throw NullReferenceException, so every stored
                // entity is expected to carry a key id.
                string keyIdInStorage = entity.KeyId;
                string requestKeyId = postcardContent.PostcardSignedInfoValue.KeyId;

                // The key id is matched without regard to case, so "ABC" and "abc" count as the
                // same key, and the stored secret is returned with no negotiation.
                if (keyIdInStorage.Equals(requestKeyId, StringComparison.OrdinalIgnoreCase))
                {
                    return entity;
                }

                tracer.DebugMsg("Request keyId and previous session negotiated keyId are different. so starting key negotiation.");

                // A changed key id can only be renegotiated if the request carries keys; otherwise
                // the caller is told to start key negotiation.
                if (postcardContent.PostcardSignedInfoValue.Keys.Count > 0)
                {
                    sharedSecret = GenerateSecret(postcardContent);
                    // The key id and the secret are replaced together before the update, so the
                    // stored row never pairs a new key id with the old secret.
                    entity.KeyId = requestKeyId;
                    entity.SetSecret(sharedSecret);
                    tracer.InfoMsg("shared secret generated for entityId: " + entityId);
                    postcardRepo.UpdatePostcard(entity);
                }
                else
                {
                    tracer.ErrorMsg("No keys found in the request for key negotiation.");
                    throw new InitiateKeyNegotiationException("");
                }
            }
            return entity;
        }

        /// <summary>        
        /// The mechanism to retrieve the PostcardEntity from repository. 
        /// </summary>
        /// <param name="entityId">The entityId</param>
        /// <returns>PostcardEntity</returns>
        /// <exception cref="SharedKeyNotFoundException"></exception>
        public PostcardEntity GetSecret(string entityId)
        {
            PostcardEntity entity = postcardRepo.GetPostcard(entityId);
            if (entity == null)
            {
                throw new SharedKeyNotFoundException();
            }
            return entity;
        }

        /// <summary>
        /// This generates the entityKey to be used for API security between the devices and cloud.
        /// </summary>
        /// <param name="cloudId">Cloud ID</param>
        /// <param name="entityId">entity ID</param>
        /// <param name="applicationId">application ID</param>
        /// <returns>EntityKey to be encoded as base64 string.</returns>
        /// <exception cref="PostcardException"></exception>
        public string GenerateEntityKey(string cloudId, string entityId, string applicationId)
        {
            if (cloudId == null || String.IsNullOrEmpty(cloudId))
            {
                tracer.ErrorMsg("invalid cloud ID.");
                throw new PostcardException("invalid cloud ID.");
            }

            if (entityId == null || String.IsNullOrEmpty(entityId))
            {
                tracer.ErrorMsg("invalid entity ID.");
                throw new PostcardException("invalid entity ID.");
            }

            if (applicationId == null || String.IsNullOrEmpty(applicationId))
            {
                tracer.ErrorMsg("invalid application ID.");
                throw new PostcardException("invalid application ID.");
            }            

            PostcardEntity entity = postcardRepo.GetPostcard(entityId);

            if (entity == null)
            {
                // Without a stored secret there is nothing to key the HMAC with, so the caller
                // must complete negotiation before asking for entity keys.
                throw new SharedKeyNotFoundException("Entity ID not found " + entityId);
            }

            // The HMAC key is the entity's shared secret and the message is the UTF-8 bytes of
            // cloudId followed by applicationId. Because the two ids are joined with no separator,
            // "ab"+"c" and "a"+"bc" give the same key.
            string entityKey = Convert.ToBase64String(GenerateKey(Encoding.UTF8.GetBytes(cloudId + applicationId), entity.GetSecret()));
            tracer.DebugMsg("EntityKey generated for entityId: {0}, applicationId: {1}", null, new object[] { entityId, applicationId });
            return entityKey;
        }

        /// <summary>
        /// Computes HMAC-SHA256 of content under key and always returns 32 bytes. Any failure is
        /// wrapped in a PostcardException.
        /// </summary>
        private static byte[] GenerateKey(byte[] content, byte[] key)
        {
            byte[] hash = null;
            try
            {
                var parameters = new KeyParameter(key);
                IMac mac = MacUtilities.GetMac("HmacSHA256");
                mac.Init(parameters);
                mac.BlockUpdate(content, 0, content.Length);
                hash = MacUtilities.DoFinal(mac);
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("Exception while generating key", e);
                throw new PostcardException("Exception while generating key", e);
            }
            return hash;
        }

        /// <summary>
        /// To generate the shared secret based on the postcard. 
        /// This will be invoked in once for each cloud or entity. 
        /// This will not be invoked for each API call to cloud.
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns>Shared secret in byte array.</returns>        
        /// <exception cref="InvalidSignatureException">Throws InvalidSignatureException if signature validation fails.</exception>
        protected byte[] GenerateSecret(PostcardContent postcardContent)
        {
            // The negotiator's salt is hashed with SHA-256 and cut or padded to
            // PostcardSecretKeySize, so every shared secret has the same length.
            byte[] ask = GenerateSHA256Hash(keyNegotiator.ValidateKeysAndGenerateSalt(postcardContent), PostcardConstants.PostcardSecretKeySize);
            tracer.DebugMsg("Shared secret generated.");
            return ask;
        }

        /// <summary>
        /// Generates the Hash for the given content. 
        /// If size is greater than zero, 
        /// This function will create a byte array with size given at the beginning. 
        /// The convention is; 
        /// In the created array, 
        /// the first few bytes are identical to the generated hash, 
        /// rest of the bytes are zeros.
        /// </summary>
        /// <param name="content">content</param>
        /// <param name="size">size of the byte array. pass zero if not needed.</param>
        /// <returns>generated hash in SHA256.</returns>
        /// <exception cref="PostcardException">Throws PostcardException if hashing fails.</exception>
        private static byte[] GenerateSHA256Hash(byte[] content, int size)
        {
            byte[] hashContent = null;
            using (HashAlgorithm hashAlgorithm = SHA256.Create())
            {
                try
                {
                    hashContent = hashAlgorithm.ComputeHash(content);
                }
                catch (IOException e)
                {
                    tracer.ErrorMsg("Exception occured while generating ask with sha-256 algorithm: " + e);
                    throw new PostcardException(e.Message, e);
                }
            }
            // When size is below 32, the hash is truncated. When size is above 32, Array.Copy
            // throws ArgumentException, because it copies size bytes from a 32-byte source. A size
            // of zero or less returns the full hash.
            if (size > 0)
            {
                byte[] array = new byte[size];
                Array.Copy(hashContent, array, size);
                return array;
            }
            return hashContent;
        }
    }
}
