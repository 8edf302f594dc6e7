using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IXVEVO.Doc
{
    /// <summary>
    /// The viewer's table of contents: the top-level nodes of a .toc file, with every manual joined to
    /// its help files, and the keyword index of all manuals.
    /// </summary>
    public class DocViewerTableOfContents
    {
        private List<DocumentNode> nodes = new List<DocumentNode>();
        private Translator translator;
        private bool altEntry;
        private CheetahIndex cheetahIndexes;

        public DocViewerTableOfContents()
        {
        }

        public DocViewerTableOfContents(Translator translator)
        {
            this.translator = translator;
        }

        /// <summary>
        /// When set, a manual with an ALTID is read from the ALTID's folder instead of the ID's.
        /// </summary>
        public bool ALTEntry
        {
            get { return altEntry; }
            set { altEntry = value; }
        }

        /// <summary>
        /// The keyword index of every manual, merged by Load.
        /// </summary>
        public CheetahIndex CheetahIndexes
        {
            get { return cheetahIndexes; }
        }

        /// <summary>
        /// Adds a node at the top level when its Category is empty, else under the category node whose
        /// ID equals its Category, at any depth.
        /// </summary>
        public void Insert(DocumentNode node)
        {
            if (string.IsNullOrEmpty(node.Category))
            {
                nodes.Add(node);
                return;
            }
            DocumentNode parent = FindCategory(nodes, node.Category);
            if (parent == null)
            {
                throw new Exception("Category " + node.Category + " not found");
            }
            parent.Nodes.Add(node);
        }

        private static DocumentNode FindCategory(List<DocumentNode> list, string id)
        {
            foreach (DocumentNode node in list)
            {
                if (node.Type == DocumentType.category && node.ID == id)
                {
                    return node;
                }
                DocumentNode found = FindCategory(node.Nodes, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the .toc file and joins each manual to its contents and keyword index in the
        /// translator's languages.
        /// </summary>
        public void Load(string tocFile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<DocumentNode>));
            using (StreamReader reader = new StreamReader(tocFile))
            {
                nodes = (List<DocumentNode>)serializer.Deserialize(reader);
            }
            cheetahIndexes = new CheetahIndex();
            JoinHelpFiles(nodes);
        }

        private void JoinHelpFiles(List<DocumentNode> list)
        {
            foreach (DocumentNode node in list)
            {
                switch (node.Type)
                {
                    case DocumentType.cheetah:
                        string id = (altEntry && !string.IsNullOrEmpty(node.ALTID)) ? node.ALTID : node.ID;
                        string folder = Path.Combine(Path.Combine(Helper.GetCurrentDirectory(), id),
                            Helper.GetEntryLangStr(id, translator.PrimaryLanguage, translator.SecondaryLanguage));
                        CheetahTableOfContents contents = new CheetahTableOfContents(id, Path.Combine(folder, "htmltoc.hhc"));
                        node.Name = contents.Node.Name;
                        node.Nodes = contents.Node.Nodes;
                        CheetahIndex.Merge(cheetahIndexes, CheetahIndex.GetCheetahIndex(Path.Combine(folder, "htmlindex.hhk"), id));
                        break;
                    case DocumentType.category:
                        node.Name = translator[node.Name];
                        JoinHelpFiles(node.Nodes);
                        break;
                    case DocumentType.pdf:
                        node.Name = translator[node.Name];
                        break;
                }
            }
        }

        /// <summary>
        /// One TreeNode a node, recursively, each tagged with its DocumentNode.
        /// </summary>
        public TreeNode[] ToTreeNodeArray()
        {
            return ToTreeNodeArray(nodes);
        }

        private static TreeNode[] ToTreeNodeArray(List<DocumentNode> list)
        {
            TreeNode[] treeNodes = new TreeNode[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                treeNodes[i] = new TreeNode(list[i].Name, ToTreeNodeArray(list[i].Nodes));
                treeNodes[i].ToolTipText = list[i].Description;
                treeNodes[i].Tag = list[i];
            }
            return treeNodes;
        }
    }
}
