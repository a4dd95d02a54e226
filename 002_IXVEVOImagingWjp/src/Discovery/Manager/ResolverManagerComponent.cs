/*
 * Holds the registered resolver methods in a list kept sorted by each method's CompareTo(null)
 * value, and resolves a node by running, in that order, every method whose managed unit type is
 * related to the node's. Register is the only writer of the list; before its first call,
 * GetResolverMethods, GetResolverMethodsForMut and ResolveNode return null. ResolveNode hands each
 * result on as the node for the next method and stops calling methods once the one named
 * "ResolverMethodDevice" returns a node.
 */
namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
    using IXVEVO.Imaging.Wjp.Discovery;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using System;
    using System.Collections.Generic;
    public class ResolverManagerComponent : IResolverManagerPlus, IResolverManager
    {
        /// <summary>
        /// The name of this event manager.
        /// </summary>
        public static string COMPONENT_NAME = "ResolverManagerComponent";

        /// <summary>
        /// Tracer object from the instrumentation framework.
        /// </summary>
        private static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ResolverManagerComponent));

        /// <summary>
        /// Null until the first Register call; ordered ascending by CompareTo(null), with a
        /// newcomer placed before earlier entries of equal value.
        /// </summary>
        private List<IResolverMethod> resolverMethodList;
        private bool _enablePCConnectDiscovery;
        /// <summary>
        /// Defaults to false; while false, ResolveNode drops the second matching method from its
        /// run.
        /// </summary>
        public bool EnablePCConnectDiscovery { get { return _enablePCConnectDiscovery; } set {_enablePCConnectDiscovery = value; } }
        /// <summary>
        /// Constructor
        /// </summary>
        public ResolverManagerComponent()
        {
            OnStart();
        }

        ~ResolverManagerComponent()
        {
            OnStop();
        }

        protected void OnStart()
        {

        }

        protected void OnStop()
        {

        }

        #region IResolverManager members

        public List<string> GetResolverMethods()
        {
            // An unset or empty list gives null rather than an empty list; otherwise names come
            // back in the list's priority order.
            if (resolverMethodList == null || resolverMethodList.Count < 1)
            {
                return null;
            }
                
            List<string> returnList = new List<string>();

            foreach (IResolverMethod method in resolverMethodList)
            {
                returnList.Add(method.MethodName);
            }

            return returnList;
        }

        public List<Guid> GetResolverMethodsByComponentID()
        {
            return null;
        }
        /// <summary>
        /// A method matches when its type equals the requested one or either type derives from the
        /// other, so a method for base type B serves a node of derived type D and the reverse; a
        /// null ManagedUnitType never matches. The result is a new list in priority order, null
        /// rather than empty when nothing matches.
        /// </summary>
        public List<IResolverMethod> GetResolverMethodsForMut(Type managedUnitType)
        {
            List<IResolverMethod> removeList = null;

            if (managedUnitType == null)
            {
                return null;
            }
            if (resolverMethodList == null || resolverMethodList.Count == 0)
            {
                return null;
            }
                
            foreach (IResolverMethod method in resolverMethodList)
            {
                if (method.ManagedUnitType != null)
                {
                    if (method.ManagedUnitType.IsSubclassOf(managedUnitType) ||
                        managedUnitType.IsSubclassOf(method.ManagedUnitType) ||
                        method.ManagedUnitType.Equals(managedUnitType)
                        )
                    {
                        if (removeList == null)
                        {
                            removeList = new List<IResolverMethod>();
                        }

                        removeList.Add(method);
                    }
                }
            }

            return removeList;
        }

        public IResolverMethod GetResolverMethod(Guid methodUuid)
        {

            return null;
        }
        
        public NetworkNode ResolveNode(NetworkNode node, CredentialList credentials)
        {
            // Allow the use of the older ResolveNode call.
            return ResolveNode(node, credentials, null, null);
        }

        public NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            if (node == null)
            {
                return null;
            }
            bool nodeResolved = false;
            bool deviceMethodSuccessful = false;
            List<IResolverMethod> methodList = GetResolverMethodsForMut(node.ManagedUnitType);
            // Removes the element at index 1, the second matching method in priority order;
            // because GetResolverMethodsForMut built a new list, the registered list is unchanged.
            if (!_enablePCConnectDiscovery && methodList != null && methodList.Count > 1)
            {
                methodList.RemoveAt(1);
            }
            if (methodList == null)
            {
                return null;
            }

            foreach (IResolverMethod method in methodList)
            {
                try
                {
                    // Once the device method has produced a node, the remaining methods are
                    // skipped, though the loop still runs to the end.
                    if (!deviceMethodSuccessful)
                    {
                        NetworkNode newNode = method.ResolveNode(node, credentials, oidCollection, hpSupportedDeviceModelCollection);
                        if (newNode != null)
                        {
                            // The returned node replaces the one passed in, so later methods
                            // receive it and the method's name is recorded on it.
                            node = newNode;
                            if (node.ResolverMethods == null)
                            {
                                node.ResolverMethods = new List<string>();
                            }
                            node.AddResolverMethod(method.MethodName);
                            nodeResolved = true;
                            if (method.MethodName == "ResolverMethodDevice")
                            {
                                deviceMethodSuccessful = true;
                            }
                        }
                    }
                }
                catch (DiscoveryException ex)
                {
                    // Only DiscoveryException is caught, leaving the node as it was before that
                    // method; other exceptions leave ResolveNode.
                    Tracer.Warning("An exception was caught in ResolveNode()", ex);

                }

            }

            // Null comes back when no method returned a node; otherwise the last returned node is
            // stamped with the local time.
            if (nodeResolved)
            {
                node.TimeResolvedLast = DateTime.Now;
                return node;
            }
            return null;
        }


        public void Register(IResolverMethod resolverMethod)
        {
            Tracer.Debug("Register() - registering resolver method : " + resolverMethod.MethodName);

            if (resolverMethodList == null)
            {
                resolverMethodList = new List<IResolverMethod>();
            }

            // Insert into the list in correct position 
            // order is High -> Medium -> Low
            // Search to find the index of the last resolver that
            // has higher priority then this method.
            if (resolverMethodList.Count == 0)
            {
                // First one alway added to list.
                resolverMethodList.Add(resolverMethod);
                return;
            }
            int index;
            try
            {
                for (index = 0; index < resolverMethodList.Count; index++)
                {
                    // A newcomer is inserted before the first entry whose value is equal or
                    // higher. With existing values 1 and 3, a new 2 breaks at index 1 and is
                    // inserted there, giving 1, 2, 3; a new 5 passes both entries, reaches the
                    // last index and is appended, giving 1, 3, 5.
                    if (((IComparable)resolverMethod).CompareTo(null) < ((IComparable)resolverMethodList[index]).CompareTo(null) || ((IComparable)resolverMethod).CompareTo(null) == ((IComparable)resolverMethodList[index]).CompareTo(null))
                    {
                        break;
                    }

                    if (index >= resolverMethodList.Count - 1)
                    {
                        resolverMethodList.Add(resolverMethod);
                        return;
                    }
                }
                resolverMethodList.Insert(index, resolverMethod);
            }
            catch (Exception e)
            {
                // When the list already has entries, a method that isn't IComparable, or whose
                // CompareTo throws, is logged here and left unregistered.
                Tracer.Error("Register() - Error Sorting Resolver Methods during Register", e);
            }

        }
        #endregion
    }
}
