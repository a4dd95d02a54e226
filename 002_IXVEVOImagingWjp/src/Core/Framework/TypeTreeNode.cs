namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    using System;
    using System.Collections;

    /// <summary>
    /// This class represents a node in the TypeTree hierarchy.  The primary purpose of this 
    /// class is to store a type and a group of items (references to objects) of that type.
    /// </summary> 
    internal class TypeTreeNode
    {
        /// <summary>
        /// The type that this node represents. 
        /// </summary>
        private Type type;
        
        /// <summary>
        /// An arraylist of items that this node contains.
        /// </summary>
        private ArrayList items;
        
        /// <summary>
        /// An arraylist of child nodes.
        /// </summary>
        private ArrayList children;

        /// <summary>
        /// Initializes a new instance of the TypeTreeNode class.
        /// </summary>
        /// <param name="type">The type that this node represents.</param>
        public TypeTreeNode(Type type)
        {            
            this.type = type;
            this.children = new ArrayList();
            this.items = new ArrayList();
        }

        /// <summary>
        /// Gets the type that this node represents.
        /// </summary>
        internal Type Type
        {
            get { return this.type; }
        }        

        /// <summary>
        /// Gets the collection of items that belong to this node.
        /// </summary>
        internal ICollection Items
        {
            // Returns the live list, not a copy; callers must not change it and should read it
            // under the tree's lock.
            get { return this.items; }
        }
        
        /// <summary>
        /// Gets the collection of children that belong to this node.
        /// </summary>
        internal ICollection Children
        {
            get { return this.children; } 
        }


        /// <summary>
        /// Adds a child node to this node.
        /// </summary>
        /// <param name="child">The child to add.</param>
        internal void AddChild(TypeTreeNode child)
        {
            this.children.Add(child);
        }
        
        /// <summary>
        /// Removes a child node from this node.
        /// </summary>
        /// <param name="child">The child to remove.</param>
        internal void RemoveChild(TypeTreeNode child)
        {
            this.children.Remove(child);
        }
    
        /// <summary>
        /// Adds an item to this node.
        /// </summary>
        /// <param name="item">The item to add.</param>
        internal void AddItem(Object item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Removes an item from this node.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        internal void RemoveItem(Object item)
        {
            // Removes only the first equal entry, so an item added twice needs two removals.
            this.items.Remove(item);
        }
    }
}
