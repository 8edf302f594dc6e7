/*
 * Builds and queries a keyword index over the object tags of an HTML help file. GetCheetahIndex
 * reads the file and splits it into tags with CheetahTag.Parse. For each opening object tag,
 * ObjectParse consumes the following param tags to collect lower-case words and the target file.
 * Each word is then stored through Add against a KeyReference made of that file and the caller's
 * id. Indexes from several files can be combined with Merge, and Search answers a query of one or
 * more words by intersecting their reference lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace IXVEVO.Doc
{
    
    /// <summary>
    /// One hit: the file from an object's local param plus the id given to GetCheetahIndex; two
    /// references count as equal when both fields match.
    /// </summary>
    public struct KeyReference
    {
        public string File;
        public string ID;
    }

    public class CheetahIndex
    {
        /// <summary>
        /// Maps one word to the references that contain it; Add keeps each list free of repeated
        /// File/ID pairs, but Merge does not.
        /// </summary>
        protected Dictionary<string, List<KeyReference>> cheetahDictionary = new Dictionary<string, List<KeyReference>>();

        protected class IndexObject
        {
            public ArrayList words;
            public string file;
            
            public IndexObject()
            {
                words = new ArrayList();
            }
        }
        protected struct Param
        {
            public string Name;
            public string Value;
        }

        public static CheetahIndex GetCheetahIndex(string fileName, string id)
        {
            CheetahIndex cheetahIndex = new CheetahIndex();

            // Convert the file to a string
            Encoding encode = Helper.GetEncoding(fileName);

            string context;
            using (StreamReader sr = new StreamReader(fileName, encode))
            {
                context = sr.ReadToEnd();
            }

            // Parse the html file into object tags
            CheetahTag[] tags = CheetahTag.Parse(context);

            // Parse the object tags to get the index of keywords
            IEnumerator tagEnum = tags.GetEnumerator();
            while (tagEnum.MoveNext())
            {
                CheetahTag tag = (CheetahTag)tagEnum.Current;
                // ObjectParse advances this same enumerator up to the closing object tag, so this
                // loop resumes after it.
                if (tag.Name == "object" && tag.IsOpen)
                {
                    IndexObject obj = cheetahIndex.ObjectParse(ref tagEnum);
                    KeyReference keyRef;
                    keyRef.File = obj.file;
                    keyRef.ID = id;
                    foreach(string s in obj.words)
                    {
                        Add( cheetahIndex,s, keyRef );
                    }
                }
            }

            return cheetahIndex;

        }

        public static void Add(CheetahIndex c, string keyword, KeyReference newNode)
        {
            keyword = keyword.Trim();
            // Empty keywords add nothing. The keyword is split on whitespace, parentheses, commas
            // and slashes, so "print (setup)" is filed under "print" and "setup". Unlike
            // ObjectParse, nothing is lowercased or filtered by length here.
            if (keyword.Length <= 0) return;
            Regex re = new Regex(@"[\s(),/]+");
            string[] words = re.Split(keyword);

            foreach(string s in words)
            {
                if (c.cheetahDictionary.ContainsKey(s))
                {
                    List<KeyReference> tempNodes = c.cheetahDictionary[s];
                    bool dupe = false;
                    foreach(KeyReference key in tempNodes)
                    {
                        if (key.File == newNode.File && key.ID == newNode.ID)
                        {
                            dupe = true;
                            break;
                        }
                    }
                    if (!dupe)
                    {
                        c.cheetahDictionary[s].Add(newNode);
                    }
                }
                else
                {
                    List<KeyReference> keys = new List<KeyReference>();
                    keys.Add(newNode);
                    c.cheetahDictionary.Add(s, keys);
                }
            }
        }

        public KeyReference[] this[string keyword]
        {
            get 
            {
                // Gives null rather than an empty array when the keyword is absent; matching is
                // exact and case-sensitive.
                KeyReference[] refList = null;
                if (cheetahDictionary.ContainsKey(keyword))
                {
                    refList = cheetahDictionary[keyword].ToArray();
                }
                return refList;
            }
        }

        private KeyReference[] And(KeyReference[] set1, KeyReference[] set2)
        {
            List<KeyReference> result = new List<KeyReference>();
            // Loops over the shorter array and probes the longer one, so the result follows the
            // order of the shorter set. E.g. with 3 references in set1 and 2 in set2, each of the
            // 2 is checked against set1.
            if (set1.Length >= set2.Length)
            {
                foreach (KeyReference keyRef in set2)
                {
                    if (Contains(keyRef, set1)) result.Add(keyRef);
                }
            }
            else
            {
                foreach (KeyReference keyRef in set1)
                {
                    if (Contains(keyRef, set2)) result.Add(keyRef);
                }
            }
            return result.ToArray();
        }

        private bool Contains(KeyReference key, KeyReference[] keys)
        {
            foreach(KeyReference tempKey in keys)
            {
                if (tempKey.File == key.File && key.ID == tempKey.ID)
                {
                    return true;
                }
            }
            return false;
        }

        public KeyReference[] Search(string keyword)
        {
            keyword = keyword.Trim();
            // Empty input gives null. Words stored by GetCheetahIndex are lower case and this
            // lookup is case-sensitive, so a query must already be lower case to match.
            if (keyword.Length <= 0) return null;
            Regex re = new Regex(@"[\s(),/]+");
            string[] words = re.Split(keyword);

            if (words.Length == 1)
            {
                if (cheetahDictionary.ContainsKey(words[0]))
                {
                    return cheetahDictionary[words[0]].ToArray();
                }
                return null;
            }
            else if (words.Length > 1)
            {
                if (cheetahDictionary.ContainsKey(words[0]))
                {
                    List<KeyReference> returnTemp = new List<KeyReference>();
                    List<KeyReference> tempReferences = new List<KeyReference>();
                    KeyReference[] finalResult = null;
                    returnTemp.AddRange(cheetahDictionary[words[0]].ToArray());
                    // Each further word narrows returnTemp by intersection, e.g. "a b c" gives
                    // refs(a) ∩ refs(b), then ∩ refs(c). A word missing from the index returns
                    // null, while an empty intersection gives an empty array.
                    for (int i = 1; i < words.Length; i++)
                    {
                        if (cheetahDictionary.ContainsKey(words[i]))
                        {
                            tempReferences.Clear();
                            tempReferences.AddRange(cheetahDictionary[words[i]].ToArray());
                            finalResult = this.And(returnTemp.ToArray(), tempReferences.ToArray());

                            returnTemp.Clear();
                            returnTemp.AddRange(finalResult);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return finalResult;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Changes c1 in place and skips the duplicate check that Add makes. For keys new to c1,
        /// c2's list object itself is stored, so later additions through either index show up in
        /// both.
        /// </summary>
        public static void Merge(CheetahIndex c1, CheetahIndex c2)
        {
            foreach (KeyValuePair<string, List<KeyReference>> pair in c2.cheetahDictionary)
            {
                if (c1.cheetahDictionary.ContainsKey(pair.Key))
                {
                    c1.cheetahDictionary[pair.Key].AddRange(pair.Value);
                }
                else
                {
                    c1.cheetahDictionary.Add(pair.Key, pair.Value);
                }
            }
        }
        #region Parser Stuff
        /// <summary>
        /// Name params add their split words and local sets file. Any other param name, or any tag
        /// other than param or a closing object, throws.
        /// </summary>
        protected IndexObject ObjectParse(ref IEnumerator tagEnum)
        {
            IndexObject obj = new IndexObject();
            while (tagEnum.MoveNext())
            {
                CheetahTag tag = (CheetahTag)tagEnum.Current;
                if (tag.Name == "param")
                {
                    Param param = ParamParse(tagEnum);
                    switch (param.Name)
                    {
                        case "name":
                            Regex re = new Regex(@"[\s(),/]+");
                            string[] temp = re.Split(param.Value.ToLower());
                            foreach (string s in temp)
                            {
                                // One-character words and repeats are dropped, so "a set-up guide"
                                // keeps "set-up" and "guide".
                                if (!obj.words.Contains(s) && s.Length > 1)
                                {
                                    obj.words.Add(s);
                                }
                            }
                            break;
                        case "local":
                            obj.file = param.Value;
                            break;
                        default:
                            throw new Exception("Unexpected attribute value found for param Name:" + param.Name);

                    }

                }
                else if (tag.Name == "object" && !tag.IsOpen)
                {
                    break;
                }
                else
                {
                    throw new Exception("End of Object not found");
                }
            }
            return obj;
        }

        protected Param ParamParse(IEnumerator tagEnum)
        {
            Param param;
            // Expects name before value in the attribute text. If the pattern fails, both groups
            // are empty, Name becomes "", and ObjectParse throws on it.
            Regex re = new Regex("\\s*name=\"(.*)\"\\s*value=\"([^\"]*)\"");

            CheetahTag tag = (CheetahTag)tagEnum.Current;
            Match m = re.Match(tag.AttributeText);
            param.Name = m.Groups[1].Value.ToLower();
            param.Value = m.Groups[2].Value.ToLower();
            return param;
        }
        #endregion
    }

}
