using System;
using System.ServiceModel;

using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
   /// <summary>
   /// DiscoveryMethodThread wraps an individual discovery method in a seperate
   /// thread, collects its results and status and plucks the event headers from 
   /// those results.
   /// </summary>
   public class DiscoveryMethodThread
   {
      private DiscoverySettings settings;
      private CredentialList credentials;

      private IDiscoveryMethod discoveryMethod;
      private NetworkNodeCollection discoveredNodes;


      /// <summary>
      /// Both flags are written only by Start and are never reset, so an instance serves a single
      /// run.
      /// </summary>
      private bool exception;
      private bool finished;

      /// <summary>
      /// Retrieves the settings that this discovery is a part of.
      /// </summary>
      public DiscoverySettings Settings
      {
         get
         {
            return this.settings;
         }
      }

      /// <summary>
      /// Retrieves an interface to the discovery method this thread is running.
      /// </summary>
      public IDiscoveryMethod DiscoveryMethod
      {
         get
         {
            return this.discoveryMethod;
         }
      }

      /// <summary>
      /// Retrieves the NetworkNodeCollection of the nodes that this thread discovered.
      /// </summary>
      public NetworkNodeCollection DiscoveredNodes
      {
         get
         {
            return this.discoveredNodes;
         }
      }

      /// <summary>
      /// Returns true if this thread witnessed any exceptions while it was 
      /// running the discovery method.
      /// </summary>
      public bool Exception
      {
         get
         {
            return this.exception;
         }
      }

      /// <summary>
      /// Returns true if this thread has completed executing the discovery method.
      /// </summary>
      public bool Finished
      {
         get
         {
            return this.finished;
         }
      }

      /// <summary>
      /// The ctor.
      /// </summary>
      /// <param name="method">The discovery method that this thread will run.</param>
      /// <param name="settings">The settings containing the settings specific to this method's discovery.</param>
      /// <param name="credentials">The credentials used by the discovery method.</param>
      public DiscoveryMethodThread(IDiscoveryMethod method, DiscoverySettings settings, CredentialList credentials)
      {
         this.discoveryMethod = method;
         this.settings = settings;
         this.credentials = credentials;
      }           

      /// <summary>
      /// Runs the discovery method and collects its results.
      /// This function should never throw any exceptions.
      /// </summary>
      public void Start()
      {
         NetworkNodeCollection tempNodeCollection = null;
         try
         {
            // Runs on the caller's thread and blocks until the method returns, so callers must
            // start it on their own thread.
            tempNodeCollection = this.discoveryMethod.StartDiscovery(this.settings, this.credentials);
         }
         catch (DiscoveryException)
         {
            this.exception = true;
         }
         catch (Exception)
         {
            // Any exception only sets the flag, so Start never throws to its caller.
            this.exception = true;
         }

         // DiscoveredNodes is null when the method threw, and may also be null or empty on
         // success. Finished is set in every case, so it does not mean success.
         this.discoveredNodes = tempNodeCollection;
         //
         //A discovery may be finished but report no nodes.
         //
         this.finished = true;

      }
   }
}
