/*
 * Defines DiscoveryException subclasses with fixed messages. WmiPnpEntity throws NotAnEntity and
 * WrongKindOfEntity and PnPCollection throws EntityNotFound; callers catching DiscoveryException
 * absorb them all.
 */
using System;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class WrongWmiClassException : DiscoveryException
	{
		/// <summary>
		/// The message is "Expected Class = " followed by the given class name.
		/// </summary>
		public WrongWmiClassException ( String expectedClass ) : base( "Expected Class = " + expectedClass )
		{
		}
	}

	public class NotAnEntity : DiscoveryException
	{
		public NotAnEntity () : base ( "Not an Entity" )
		{
		}
	}

	public class WrongKindOfEntity : DiscoveryException
	{
		public WrongKindOfEntity () : base ( "Wrong Kind of Entity" )
		{
		}
	}

	public class EntityNotFound : DiscoveryException
	{
		public EntityNotFound () : base ( "Entity Not Found" )
		{
		}
	}
}
