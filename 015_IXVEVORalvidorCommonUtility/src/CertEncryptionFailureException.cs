/********************************************************************************
 * This file defines an custom exception that is thrown during the failure
 * of certificate based encryption using PKI.
 ********************************************************************************/
using System;
using System.Runtime.Serialization;

namespace IXVEVO.Ralvidor.Common.Utility
{
   /// <summary>
   /// Thrown for all certificate encryption failures.
   /// </summary>
   [Serializable]
   public class CertEncryptionFailureException : Exception
   {
      /// <summary>
      /// Standard constructor.
      /// </summary>
      public CertEncryptionFailureException ()
      {
      }

      /// <summary>
      /// Message-based constructor.
      /// </summary>
      /// <param name="msg">The error message, or a tag indicating it.</param>
      public CertEncryptionFailureException (string msg)
         : base (msg)
      {
      }

      /// <summary>
      /// Error-based constructor, for chaining.
      /// </summary>
      /// <param name="msg">The error message, or a tag indicating it.</param>
      /// <param name="innerException">The exception that caused this one.</param>
      public CertEncryptionFailureException (string msg, Exception innerException)
         : base (msg, innerException)
      {
      }

      /// <summary>
      /// Creates a new instance for de-serialization.
      /// </summary>
      protected CertEncryptionFailureException (SerializationInfo info, StreamingContext context)
         : base (info, context)
      {
      }
   }
}
