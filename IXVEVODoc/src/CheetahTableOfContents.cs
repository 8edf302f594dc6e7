/*
 * Reads an HTML table of contents, a nested list of li items each holding an object tag with param
 * tags, and builds a tree of DocumentNode objects from it. CheetahTag wraps one regex match per
 * tag and gives its name, open or closing state, and attribute text. CheetahTableOfContents parses
 * the whole file into tags once, then walks them with a single shared enumerator. CreateTopEntry
 * reads the root item, CreateSubEntries recurses through nested lists, and CreateDocumentNode
 * reads each item's params. Since every step advances the same enumerator, the order of calls
 * decides which tag each method sees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace IXVEVO.Doc
{
    public class CheetahTag
    {
        private Match match;

        protected CheetahTag(Match aMatch)
        {
            this.match = aMatch;
        }

        /// <summary>
        /// Returns a new array containing all the xml tags found in the text specified
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static CheetahTag[] Parse(string text)
        {
            // This regular expression retrieves all xml tags except those with the /> closing syntax.
            // Hence, only those with <xxx ...> ... </xxx> styles.
            Regex r = new Regex("<(/?)([a-zA-Z]+)([^>]*)>");
            // Self-closing tags such as <br/> still match, keeping the slash in AttributeText with
            // IsOpen true. Markup starting with <! yields no tag, since names must begin with a
            // letter.
            MatchCollection matchCollection = r.Matches(text);
            CheetahTag[] cheetahTags = new CheetahTag[matchCollection.Count];
            for (int i = 0; i < matchCollection.Count; i++)
            {
                cheetahTags[i] = new CheetahTag(matchCollection[i]);
            }

            return cheetahTags;

        }



        public string Name
        {
            // Lowercased, so callers compare against "ul", "li", "object" and "param".
            get { return match.Groups[2].Value.ToLower(); }
        }

        public bool IsOpen
        {
            get { return match.Groups[1].Length == 0; }
        }

        public string AttributeText
        {
            get { return match.Groups[3].Value; }
        }

        public string Full
        {
            get { return match.Groups[0].Value; }
        }

        public int Index
        {
            get { return match.Index; }
        }

        public int Length
        {
            get { return match.Length; }
        }

    }

    public class CheetahTableOfContents
    {

        private string _id;
        private DocumentNode _node;
        /// <summary>
        /// Single cursor over _tags shared by every reading method; a MoveNext in any of them
        /// consumes that tag for all the others.
        /// </summary>
        private IEnumerator _tagEnumerator;
        private int _level;
        private int[] _categoryIndex;  //Holds the current index of the entry on each 'level'
        private CheetahTag[] _tags;
        string _file;
        static readonly Regex _paramValue_regex = new Regex("value=\"([^\"]*)\"");


        /// <summary>
        /// Loading runs immediately, so an unreadable or malformed file throws from the
        /// constructor.
        /// </summary>
        public CheetahTableOfContents(string id, string fileName)
        {
            _id = id;
            _file = fileName;
            _level = 0;
            _categoryIndex = new int[9];         
            Load(fileName);
        }

        /// <summary>
        /// The root node of file being loaded
        /// </summary>
        public DocumentNode Node
        {
            get { return _node; }
        }

        public string ID
        {
            get { return _id; }
        }        

        public void Load(string fileName)
        {
            Encoding fileEncoding = Helper.GetEncoding(fileName);

            string text = null;
            using (StreamReader sr = new StreamReader(fileName, fileEncoding))
            {
                text = sr.ReadToEnd();
            }


            if (text == null)
                throw new Exception("Table of contents file read fail");

            _tags = CheetahTag.Parse(text);
            _tagEnumerator = _tags.GetEnumerator();
            _node = CreateTopEntry(text);
        }

        private string GetUserGuideTitle(string file)
        {
            string title = null;
            try
            {
                Encoding fileEncoding = Helper.GetEncoding(file);
                using (StreamReader sr = new StreamReader(file, fileEncoding))
                {
                    // Matches "<h2>" and "<h2 ...>" alike.
                    Regex h2tag = new Regex("<h2[^>]*>");
                    Match h2tag_match = null;
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        h2tag_match = h2tag.Match(line);
                        if (h2tag_match.Success)
                        {
                            // The title is the text between the end of the h2 opening tag and the
                            // next <a on that line, e.g. <h2 class="t">Setup Guide<a name="x">
                            // gives "Setup Guide". If no <a follows, the search moves on to later
                            // lines.
                            int startPos = line.IndexOf(">", h2tag_match.Index);
                            int endPos = line.IndexOf("<a", startPos);

                            if(endPos > 0)
                            {
                                title = line.Substring(startPos + 1, endPos - startPos - 1);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any read failure, such as a missing userguide.html, gives null, and the name
                // from the contents file is then kept.
                return null;
            }

            return title;
        }

        private void CreateNodeFromCheetahTag(DocumentNode node)
        {

            while (_tagEnumerator.MoveNext())
            {
                CheetahTag tag = _tagEnumerator.Current as CheetahTag;
                switch (tag.Name)
                {
                    case "ul":
                        if (tag.IsOpen)
                        {
                            _level++;
                            CreateNodeFromCheetahTag(node);
                            continue;
                        }
                        else
                        {
                            _categoryIndex[_level] = 0;
                            _level--;
                            return;
                        }
                    case "li":
                        if (tag.IsOpen)
                        {
                            node = new DocumentNode();
                            node.Category = this._id;
                            _tagEnumerator.MoveNext();
                            _tagEnumerator.MoveNext();
                            node.Name = ParamValue();

                            _tagEnumerator.MoveNext();
                            node.ID = ParamValue();
                        }
                        break;
                }
            }

        }

        private DocumentNode CreateTopEntry(string text)
        {
            // The file's first tag is skipped without being checked.
            _tagEnumerator.MoveNext();
            CheetahTag tag;

            MoveNext();
            tag = _tagEnumerator.Current as CheetahTag;
            // Throws only for an open tag that isn't ul, which after MoveNext can only be an li.
            if (tag.Name != "ul" && tag.IsOpen)
                throw new Exception("First Node: found li, expected ul");

            MoveNext();
            tag = _tagEnumerator.Current as CheetahTag;
            if (tag.Name != "li" && tag.IsOpen)
                throw new Exception("Second node: Found ul, expected li");

            DocumentNode topEntry = CreateDocumentNode();

            // The title comes from userguide.html, whose path is made by replacing htmltoc.hhc in
            // the contents file's path.
            string userGuide = _file.Replace("htmltoc.hhc", "userguide.html");
            string title = GetUserGuideTitle(userGuide);
            if (title != null)
            {
                topEntry.Name = Helper.ReplaceEscapeCodes(title);
            }

            // Lands on the ul that opens the root's children, which CreateSubEntries steps past
            // with its first MoveNext.
            MoveNext();
            topEntry.Nodes = CreateSubEntries();

            return topEntry;
        }

        private bool MoveNext()
        {
            while (_tagEnumerator.MoveNext())
            {
                CheetahTag tag = _tagEnumerator.Current as CheetahTag;
                // && binds tighter than ||, so this stops at any ul, opening or closing, but only
                // at opening li tags.
                if (tag.Name == "ul" || tag.Name == "li" && tag.IsOpen)
                {
                    return true;
                }
            }
            return false;
        }

        private List<DocumentNode> CreateSubEntries()
        {
            DocumentNode documentNode = null;
            List<DocumentNode> docNodeList = new List<DocumentNode>();

            while (MoveNext())
            {
                CheetahTag tag = _tagEnumerator.Current as CheetahTag;
                // Each li adds a sibling, an opening ul gives the latest sibling a recursively
                // read child list, and a closing ul ends this level. E.g.
                // <ul><li>A<ul><li>B</ul><li>C</ul> gives A with child B, then C.
                if (tag.Name == "li")
                {
                    documentNode = CreateDocumentNode();
                    docNodeList.Add(documentNode);
                }
                else
                {
                    if (tag.IsOpen)
                    {
                        documentNode.Nodes = CreateSubEntries();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return docNodeList;
        }

        /// <summary>
        /// Assumes the li is followed by an object whose first param holds the name and second the
        /// ID; tags are then skipped to the next object tag, normally the closing one.
        /// </summary>
        private DocumentNode CreateDocumentNode()
        {
            DocumentNode node;
            _tagEnumerator.MoveNext();
            CheetahTag tag = _tagEnumerator.Current as CheetahTag;
            if (tag.Name != "object")
            {
                throw new Exception("Expected Object tag");
            }

            _tagEnumerator.MoveNext();
            node = new DocumentNode();
            node.Category = this._id;
            node.Name =  Helper.ReplaceEscapeCodes(ParamValue());

            _tagEnumerator.MoveNext();
            node.ID = ParamValue();           

            while (_tagEnumerator.MoveNext())
            {
                tag = _tagEnumerator.Current as CheetahTag;
                if (tag.Name == "object")
                {
                    break;
                }
            }

            return node;
        }

        private string ParamValue()
        {
            CheetahTag tag = _tagEnumerator.Current as CheetahTag;
            Match m = _paramValue_regex.Match(tag.AttributeText);
            // Empty string when the tag has no value="..." attribute.
            return m.Groups[1].Value;
        }

        private string StripChapterNumbersFromTitles(string title)
        {
            Regex reNumbers = new Regex(@"^\d{1,2}\s");
            title = reNumbers.Replace(title, "");
            return title;
        }

    }
}
