using System;
using System.Collections;

namespace IXVEVO.Ralvidor.Common.Code
{
    /// <summary>
    /// Summary description for TypeTree.
    /// </summary>
	internal class TypeTree
	{
		/// <summary>
		/// Initializes a new instance of the TypeTree class. 
		/// </summary>
		/// <param name="rootType">The root of the type hierarchy</param>
		public TypeTree( Type rootType )
		{
			// Each node holds the items registered for exactly its type. Children are the nearest
			// registered subclasses, so every child's type derives from its parent's type.
			this.rootNode = new TypeTreeNode( rootType );
            this.synchRoot = new object();
		}

		/// <summary>
		/// Add an object to the hierarchy.
		/// </summary>
		/// <param name="type">The type of the object.</param>
		/// <param name="item">The object as an item to add to a type group</param>
		public void Add( Type type, object item )
		{
			if ( type == null )
			{
				throw new ArgumentNullException( "type" );
			}

			if ( item == null )
			{
				throw new ArgumentNullException( "item" );
			}

			// Only the root type or its subclasses are accepted. Interfaces implemented by the
			// root do not qualify.
			if ( !type.IsSubclassOf( this.rootNode.Type ) && !type.Equals( this.rootNode.Type ) )
			{
				throw new ArgumentException( "The supplied type is not a member " +
					"of this type hierarchy." );
			}

            lock (this.synchRoot)
            {
                this.Add(this.rootNode, type, item);
            }
		}

        /// <summary>
        /// Remove an object of the specified type from the hierarchy.
        /// </summary>
        /// <param name="type">the type</param>
        /// <param name="item">the object as a item</param>
        public void Remove(Type type, Object item)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            lock (this.synchRoot)
            {
                // Needs an exact node for the type. Nothing happens if the node is missing or the
                // item is absent, and the node stays in place even when it becomes empty.
                TypeTreeNode node = this.FindTargetNode(this.rootNode, type);

                if (node != null)
                {
                    node.RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// Gets items for <i>type</i> and it's ancestor nodes.
        /// </summary>
        /// <param name="type">The type </param>
        /// <returns>Collection of items for <i>type</i> and it's ancestors, empty if no items</returns>
        public IList GetItemsForAncestors(Type type)
        {
            if( type == null )
			{
				throw new ArgumentNullException( "type" );
			}

            ArrayList a = new ArrayList();
            lock( this.synchRoot ) 
            {
                // Collects items from the root down the chain of nodes that are ancestors of the
                // type, or equal to it. Subclass nodes are not included.
                this.FillItemsForType( this.rootNode, type, a );
            }

            return a;
        }

        /// <summary>
        /// Find the items for the specified type.
        /// </summary>
        /// <param name="type">The type of objects you are looking for</param>
        /// <returns>Collection of items for for <i>type</i>, empty if no items</returns>
        public IList GetItems(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            ArrayList items = new ArrayList();
            lock (this.synchRoot)
            {
                // Depth-first search that returns the first node equal to the type or derived from
                // it. Items come from that one node only, not from its subtree or its siblings.
                TypeTreeNode node = this.FindFirstNode(this.rootNode, type);

                if (node != null)
                {
                    CopyItems(node, items);
                }
            }

            return items;
        }

        private TypeTreeNode FindFirstNode(TypeTreeNode node, Type type)
        {
            // A registered subclass can therefore stand in when the exact type has no node.
            if (node.Type.Equals(type) || node.Type.IsSubclassOf(type))
            {
                return node;
            }

            foreach (TypeTreeNode child in node.Children)
            {
                TypeTreeNode childNode = this.FindFirstNode(child, type);
                if (childNode != null)
                {
                    return childNode;
                }
            }

            return null;
        }

        private void FillItemsForType(TypeTreeNode node, Type type, ArrayList items)
        {
            if (node.Type.Equals(type))
            {
                CopyItems(node, items);
                return;
            }

            if (!type.IsSubclassOf(node.Type))
            {
                return;
            }

            CopyItems(node, items);
            foreach (TypeTreeNode child in node.Children)
            {
                // Only the first matching child is followed. Since siblings are never related, at
                // most one child can match.
                if (type.IsSubclassOf(child.Type) || type.Equals(child.Type))
                {
                    this.FillItemsForType(child, type, items);
                    return;
                }
            }
        }

        private static void CopyItems(TypeTreeNode node, ArrayList items)
        {
            foreach (object o in node.Items)
            {
                items.Add(o);
            }
        }

        private TypeTreeNode FindTargetNode(TypeTreeNode node, Type type)
        {
            if (type.Equals(node.Type))
            {
                return node;
            }

            // Stops at once when the type lies outside this subtree.
            if (!type.IsSubclassOf(node.Type))
            {
                // type must not belong to this subtree
                return null;
            }

            foreach (TypeTreeNode child in node.Children)
            {
                if (type.Equals(child.Type))
                {
                    return child;
                }

                if (type.IsSubclassOf(child.Type))
                {
                    return this.FindTargetNode(child, type);
                }
            }

            // There isn't a node for that type, which is a subclass of this node's type
            return null;
        }
        
        private void Add(TypeTreeNode node, Type type, object item)
		{
			if ( node.Type.Equals( type ) )
			{
				node.AddItem( item );
			}
			else
			{
				// Descends into the child that is the type or one of its ancestors. If none
				// exists, a new node goes in at this level.
				TypeTreeNode child = RelatedChild( node, type );
				if ( child == null )
				{
					InsertNewNode( node, type, item );
				}
				else
				{
					Add( child, type, item );
				}
			}
		}
        
        private static TypeTreeNode RelatedChild(TypeTreeNode node, Type type)
		{
			foreach ( TypeTreeNode child in node.Children )
			{
				if ( type.IsSubclassOf( child.Type ) || type.Equals( child.Type ) )
				{
					return child;
				}
			}

			return null;
		}

        /// <summary>
        /// Existing children that derive from the new type are moved under the new node. This keeps
        /// each child a direct descendant of its parent's type. For example, adding A above B under
        /// the root moves B below A.
        /// </summary>
        private static void InsertNewNode( TypeTreeNode node, Type type, object item )
		{
			TypeTreeNode newNode = new TypeTreeNode( type );
			newNode.AddItem( item );
			ArrayList matchingChildren = new ArrayList();
			foreach ( TypeTreeNode child in node.Children )
			{
				if ( child.Type.IsSubclassOf( type ) )
				{
					matchingChildren.Add( child );
				}
			}
			// Matches are collected first because the Children list cannot be changed while it is
			// being enumerated.
			foreach ( TypeTreeNode child in matchingChildren )
			{
				node.RemoveChild( child );
				newNode.AddChild( child );
			}
			node.AddChild( newNode );
		}

        private readonly TypeTreeNode rootNode;
        private readonly object synchRoot;
	}
}
