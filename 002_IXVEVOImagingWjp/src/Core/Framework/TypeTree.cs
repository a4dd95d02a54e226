namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    using System;
    using System.Collections;

    /// <summary>
    /// This class maintains a hierarchy of types which can be used to lookup previously inserted values according
    /// to their type.
    /// </summary>
    internal class TypeTree
    {
        /// <summary>
        /// Root node for the type tree.
        /// </summary>
        private TypeTreeNode rootNode;

        /// <summary>
        /// For synchronization.
        /// </summary>
        private Object synchRoot;
        
        /// <summary>
        /// Initialize a new instance of the TypeTree class.
        /// </summary>
        /// <param name="rootType">The type that will serve as the root type for this hierarchy.</param>
        public TypeTree(Type rootType)
        {
            this.rootNode = new TypeTreeNode(rootType);
            this.synchRoot = new Object();
        }

        /// <summary>
        /// Adds a type and reference to item of that type to the hierarchy.
        /// </summary>
        /// <param name="type">The type to add.</param>
        /// <param name="item">A refernece to an item that will be the value in the hierarcy for the type.</param>
        public void Add(Type type, Object item)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            
            // Only the root type or its subclasses are accepted, so every node lies below the
            // root; interfaces a type implements do not count.
            if (!type.IsSubclassOf(this.rootNode.Type) && !type.Equals(this.rootNode.Type))
            {
                throw new ArgumentException("The supplied type is not a member of this type hierarchy.");
            }
            
            lock (synchRoot)
            {
                this.Add(this.rootNode, type, item);
            }        
        }

        /// <summary>
        /// Removes an item from the type tree.
        /// </summary>
        /// <param name="type">The type of the item to be removed.</param>
        /// <param name="item">The item to be removed.</param>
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

            lock (synchRoot)
            {
                // Remove only looks at the node for exactly this type; an item stored under
                // another type is not found. Removing an absent item does nothing.
                TypeTreeNode targetNode = FindTargetNode(this.rootNode, type);
                if (targetNode != null)
                {
                    targetNode.RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// Returns an arraylist of all items in the tree that the given type descends from.
        /// </summary>
        /// <param name="type">The type whose ancestry list of items should be returned.</param>
        /// <returns>An arraylist of all ancestry type matching items in the tree.</returns>
        public IList GetItemsForAncestors(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            ArrayList items = new ArrayList();
            
            lock (this.synchRoot)
            {
                // Collects items along the path from the root down to the node of the given type:
                // items registered for the type itself and for each base type on that path.
                this.FillItemsForType(this.rootNode, type, items);
            }
            
            return items;
        }

        /// <summary>
        /// Returns an arraylist of all items in the tree that match the given type.
        /// </summary>
        /// <param name="type">The type whose list of items should be returned.</param>
        /// <returns>An arraylist of all matching items in the tree.</returns>
        public IList GetItems(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            
            ArrayList items = new ArrayList();
            
            lock (this.synchRoot)
            {
                // Returns items of the first node found whose type is the given type or derives
                // from it, in depth-first order, not of every such node. Subclass nodes below it
                // are not included.
                TypeTreeNode targetNode = this.FindFirstNode(this.rootNode, type);
                if (targetNode != null)
                {
                    this.CopyItems(targetNode, items);
                }
            }
            
            return items;
        }

        /// <summary>
        /// Finds the "parent most" node that matches the supplied type. 
        /// </summary>
        /// <param name="node">The node to search with.</param>
        /// <param name="type">The type to find.</param>
        /// <returns>The node that matches the supplied type.</returns>
        private TypeTreeNode FindFirstNode(TypeTreeNode node, Type type)
        {
            // Since the root matches any of its own base types, asking for the root type or a base
            // of it returns only the root node's items.
            if (node.Type.Equals(type) || node.Type.IsSubclassOf(type))
            {
                // Found match, so return.
                return node;
            }
            
            foreach (TypeTreeNode currentNode in node.Children)
            {
                TypeTreeNode result = this.FindFirstNode(currentNode, type);
                if (result != null)
                {
                    return result;
                }
            }
            
            // No match found.
            return null;
        }
        
        /// <summary>
        /// Copies the items of all ancestor nodes that match the supplied type.  
        /// </summary>
        /// <param name="node">The node to search with.</param>
        /// <param name="type">The type to find.</param>
        /// <param name="items">An arraylist to contain the items of all matching nodes.</param>
        private void FillItemsForType(TypeTreeNode node, Type type, ArrayList items)
        {
            if (node.Type.Equals(type))
            {
                // Found match, so fill into given arraylist.
                CopyItems(node, items);
                return;
            }
                       
            // Only a type derived from this node's type can have matches further down; otherwise
            // the whole branch is skipped.
            if (!type.IsSubclassOf(node.Type))
            {
                // This node and all its children do not match the type.
                return;
            }
            
            // This node matches the type, so find any matches in list of children.
            CopyItems(node, items);
            foreach (TypeTreeNode currentNode in node.Children)
            {
                // Stops at the first matching child. This holds while sibling nodes never share an
                // ancestry line, which InsertNewNode maintains.
                if (type.IsSubclassOf(currentNode.Type) || type.Equals(currentNode.Type))
                {
                    FillItemsForType(currentNode, type, items);
                    
                    // A anscestor match was found.  There is no need to look at anymore
                    // siblings since there can only be one matching anscestor.
                    return;
                }
            }
        }

        /// <summary>
        /// Copies all items of a node to the items list.
        /// </summary>
        /// <param name="node">The node whose items are to be copied.</param>
        /// <param name="items">The list to copy the items into.</param>
        private void CopyItems(TypeTreeNode node, ArrayList items)
        {
            // Inefficient, but no need for this to be very efficient. 
            foreach (Object currentItem in node.Items)
            {
                items.Add(currentItem);
            }
        }

        /// <summary>
        /// Finds the target node for the specified type.
        /// </summary>
        /// <param name="node">The node to search from.</param>
        /// <param name="type">The type of the target node sought.</param>
        /// <returns>The node for the specified.</returns>
        private TypeTreeNode FindTargetNode(TypeTreeNode node, Type type)
        {
            // Returns the node only for an exact type match; a type with no node of its own gives
            // null, even if a base type has one.
            if (type.Equals(node.Type))
            {
                return node;
            }

            if (!type.IsSubclassOf(node.Type))
            {
                return null;
            }

            foreach (TypeTreeNode currentNode in node.Children)
            {               
                if (type.Equals(currentNode.Type))
                {
                    return currentNode;
                }

                if (type.IsSubclassOf(currentNode.Type))
                {
                    return FindTargetNode(currentNode, type);
                }
            }

            return null;
        }
        
        /// <summary>
        /// Adds the specified type to the hierarchy.
        /// </summary>
        /// <param name="node">The node to add it to.</param>
        /// <param name="type">The type to add.</param>
        /// <param name="item">The reference to the item of the specified type.</param>
        private void Add(TypeTreeNode node, Type type, Object item)
        {
            // Items of the same type share one node; adding the same item twice stores it twice.
            if (node.Type.Equals(type))
            {
                node.AddItem(item);
                return;
            }
            
            // Walks down through the first child the type derives from, so the item lands under
            // its most specific registered base type.
            TypeTreeNode child = this.RelatedChild(node, type);
            if (child == null)
            {
                this.InsertNewNode(node, type, item); 
            }
            else
            {
                this.Add(child, type, item);
            }
        }
        
        /// <summary>
        /// Gets the child node of the supplied node that matches the node of the supplied type.
        /// </summary>
        /// <param name="node">The node to find a child of.</param>
        /// <param name="type">The type of the child to find.</param>
        /// <returns>Gets the child node of the supplied node that matches the node of the supplied type.  
        /// Returns null if no child of the matching type exists.</returns>
        private TypeTreeNode RelatedChild(TypeTreeNode node, Type type)
        {
            foreach (TypeTreeNode currentNode in node.Children)
            {
                if (type.IsSubclassOf(currentNode.Type) || type.Equals(currentNode.Type))
                {
                    return currentNode;
                }
            }
            
            return null;
        }
   
        /// <summary>
        /// Adds the type and item a new child node to the given node.  Moves any of the node's children
        /// that are subclasses of the given type to be the children of the new node.  
        /// </summary>
        /// <param name="node">The node to add the new child node to.</param>
        /// <param name="type">The type of the new node.</param>
        /// <param name="item">The item to add to the new node.</param>
        private void InsertNewNode(TypeTreeNode node, Type type, Object item)
        {
            TypeTreeNode newNode = new TypeTreeNode(type);
            newNode.AddItem(item);
            
            // Existing siblings that derive from the new type are moved below it, keeping each
            // node's children unrelated to one another. For example, adding B under A, where C : B
            // is already a child of A, moves C under B.
            ArrayList childrenToStay = new ArrayList();
            foreach (TypeTreeNode lookingChild in node.Children)
            {
                if (lookingChild.Type.IsSubclassOf(type))
                {
                    childrenToStay.Add(lookingChild);
                }
            }
            
            foreach (TypeTreeNode staying in childrenToStay)
            {
                // Matching children are collected first and moved afterwards, because the children
                // list cannot be changed while it is enumerated.
                node.RemoveChild(staying);
                newNode.AddChild(staying);
            }
            
            node.AddChild(newNode);
        }
    }
}
