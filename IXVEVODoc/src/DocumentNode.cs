using System;
using System.Collections.Generic;

namespace IXVEVO.Doc
{
    /// <summary>
    /// One entry of the table of contents: a category, a manual, a PDF or a page of a manual.
    /// The public read/write properties are what XmlSerializer reads from and writes to a .toc file.
    /// </summary>
    public class DocumentNode
    {
        private string name;
        private string description;
        private string keywords;
        private string category;
        private string id;
        private string altId;
        private DocumentType type;
        private List<DocumentNode> nodes = new List<DocumentNode>();

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Keywords
        {
            get { return keywords; }
            set { keywords = value; }
        }

        /// <summary>
        /// The ID of the category node above this one; for a page of a manual, the manual's ID.
        /// </summary>
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string ALTID
        {
            get { return altId; }
            set { altId = value; }
        }

        public DocumentType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// The child nodes; an empty list where there are none.
        /// </summary>
        public List<DocumentNode> Nodes
        {
            get { return nodes; }
            set { nodes = value; }
        }
    }
}
