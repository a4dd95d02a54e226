/*
 * Holds one type in a type hierarchy tree, together with the items registered for exactly that
 * type and its child nodes. It only stores and exposes these lists; placing children under the
 * right parent is left to its caller.
 */
using System;
using System.Collections;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// Summary description for TypeTreeNode.
    /// </summary>
	internal class TypeTreeNode
	{
		public TypeTreeNode( Type type )
		{
			this.type = type;
			this.children = new ArrayList();
			this.items = new ArrayList();
		}

		internal Type Type
		{
			get
			{
				return this.type;
			}
		}
		internal ICollection Items
		{
			get
			{
				return this.items;
			}
		}
		internal ICollection Children
		{
			get
			{
				return this.children;
			}
		}

		internal void AddChild( TypeTreeNode child )
		{
			this.children.Add( child );
		}
		internal void RemoveChild( TypeTreeNode child )
		{
			this.children.Remove( child );
		}

		internal void AddItem( object item )
		{
			this.items.Add( item );
		}
		internal void RemoveItem( object item )
		{
			// Removes only the first equal occurrence; an item that is absent is ignored.
			this.items.Remove( item );
		}

		Type type;
		ArrayList items;
		ArrayList children;
	}
}
