/*
 * Builds an XML document in memory by wrapping one XmlDocument: callers take RootNode, hang child
 * elements under it through the add methods, and read the text back with format. All elements are
 * created by the same owned document, so nodes returned here can be appended to each other without
 * importing.
 */
using System;
using System.Xml;

namespace MPSBilling
{
    /// <summary>
    /// Document Object Model.
    /// </summary>
    [Serializable]
    public class DOM
    {
        private XmlDocument _doc;

        public virtual XmlNode RootNode
        {
            get
            {
                XmlDocument objXDoc = Document;
                XmlNode node = objXDoc.DocumentElement;
                // The root is created lazily, only when the document has no document element. An
                // existing document element is returned as is, skipping any declaration before it.
                if (node == null)
                {
                    XmlDeclaration decl = objXDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    // DocumentElement is null at this point, so InsertBefore with a null reference
                    // appends the declaration, placing it ahead of the root appended next.
                    objXDoc.InsertBefore(decl, objXDoc.DocumentElement);
                    node = objXDoc.CreateElement("");
                    objXDoc.AppendChild(node);
                }
                return node;
            }
        }

        public virtual XmlDocument Document
        {
            get
            {
                return _doc;
            }
        }

        public DOM()
        {
            _doc = new XmlDocument();
        }

        public virtual string format()
        {
            // OuterXml serializes the whole document, including a declaration added by RootNode,
            // but does not itself create a root.
            string _InnerString = _doc.OuterXml;
            if (_InnerString != null)
            {
                return _InnerString;
            }
            return "";
        }    //format是個虛方法

        public virtual XmlElement addTextNode(XmlNode node, string nodeName, string nodeText)
        {
            XmlElement newNameNode = _doc.CreateElement((string)nodeName);
            // InnerText escapes markup, so text such as "a<b" is stored as text and written out as
            // "a&lt;b".
            newNameNode.InnerText = (string)nodeText;
            node.AppendChild(newNameNode);
            return newNameNode;
        }

        public virtual XmlNode addNamedNode(XmlNode node, string nodeName)
        {
            XmlElement newNameNode = _doc.CreateElement((string)nodeName);
            node.AppendChild(newNameNode);
            return newNameNode;
        }

        /// <summary>
        /// Same as addNamedNode but typed as XmlElement throughout, so results can be chained into
        /// further calls.
        /// </summary>
        public virtual XmlElement addNamedElement(XmlElement node, string nodeName)
        {
            XmlElement newNameNode = _doc.CreateElement((string)nodeName);
            node.AppendChild(newNameNode);
            return newNameNode;
        }

        public virtual XmlElement createNamedNode(string nodeName)
        {
            // The element is left unattached; pass it to addCreatedNamedNode to place it in the
            // tree.
            return _doc.CreateElement(nodeName);
        }

        /// <summary>
        /// 把預設好的節點附加到node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="createdNode"></param>
        /// <returns></returns>
        public virtual XmlElement addCreatedNamedNode(XmlNode node, XmlNode createdNode)
        {
            node.AppendChild(createdNode);
            // Returns the parent rather than the appended node; the cast throws if the parent is
            // not an element, such as the document itself.
            return (XmlElement)node;
        }
    }
}
