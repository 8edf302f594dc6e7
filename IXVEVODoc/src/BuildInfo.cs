/*
 * Reads a spreadsheet of documentation entries and turns each row into a DocumentNode inserted
 * into a DocViewerTableOfContents. Load reads the named range "hp" through GetBuildInfo. It checks
 * for an ALT_Entry column to decide whether rows carry a second ID, then hands each row to
 * BuildDocumentNode. While building nodes, the IDs of xml and pdf rows are collected into two
 * lists. Those lists are exposed as CheetahEntries and PdfEntries, so those properties and
 * TableOfContents hold data only after Load has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

namespace IXVEVO.Doc
{
    public class BuildInfo
    {
        private DocViewerTableOfContents tableOfContents;
        /// <summary>
        /// IDs of xml rows, main and alternate, in row order; pdfEntries does the same for pdf
        /// rows.
        /// </summary>
        private List<string> cheetahEntries;
        private List<string> pdfEntries;

        public BuildInfo()
        {
        }

        public void Load(FileInfo fileName)
        {
            bool isDualBranded;

            // read all pages from the excel and check for the ALT_Entry column
            DataTable allPages = GetBuildInfo(fileName, "hp");
            if(allPages.Columns.Contains("ALT_Entry"))
            {
                isDualBranded = true;
            }
            else
            {
                isDualBranded = false;
            }
            // Created anew on every call, so a second Load replaces the earlier results instead of
            // adding to them.
            this.tableOfContents = new DocViewerTableOfContents();
            this.cheetahEntries = new List<string>();
            this.pdfEntries = new List<string>();
            
            DocumentNode docNode = null;
            DataRowCollection rows = allPages.Rows;
            int i = 0;
            try
            {
                for (i = 0; i < rows.Count; i++)
                {
                    docNode = BuildDocumentNode(rows[i], isDualBranded);
                    this.tableOfContents.Insert(docNode);
                }
            }
            catch (Exception ex)
            {
                // i is zero-based, so a failure on the first data row is reported as row 1; the
                // new exception keeps only the original message text.
                throw new Exception(ex.Message + " at row " + (i + 1));
            }
        }

        public string[] CheetahEntries
        {
            // ToArray hands out a new array on each call, so changes to it never reach the
            // internal list.
            get { return this.cheetahEntries.ToArray(); }
        }
        public string[] PdfEntries
        {
            get { return this.pdfEntries.ToArray(); }
        }

        public DocViewerTableOfContents TableOfContents
        {
            get { return this.tableOfContents; }
        }

        private DocumentNode BuildDocumentNode(DataRow row, bool isDualBranded)
        {
            DocumentNode documentNode = new DocumentNode();
            documentNode.Name = row["Title"].ToString();
            documentNode.Description = row["Mouse_Over"].ToString();
            documentNode.Keywords = row["Keywords"].ToString();
            documentNode.Category = row["Category"].ToString();

            string id = row["Entry"].ToString();
            // A leading lowercase p is dropped, e.g. "p12" becomes "12".
            documentNode.ID = RemoveLeadingP(id);

            // Lowercased so that XML, Xml and xml select the same case; any other value, including
            // an empty cell, throws, and Load then reports the row number.
            string entryType = row["Entry_Type"].ToString().ToLower();
            switch (entryType)
            {
                case "category":
                    documentNode.Type = DocumentType.category;
                    break;
                case "xml":
                    documentNode.Type = DocumentType.cheetah;
                    this.cheetahEntries.Add(documentNode.ID);
                    break;
                case "pdf":
                    documentNode.Type = DocumentType.pdf;
                    this.pdfEntries.Add(documentNode.ID);                   
                    break;
                default:
                    throw new Exception("Entry Type not defined.");
            }

            if (isDualBranded)
            {
                // An empty cell reads as an empty string, and "shared" also means no alternate.
                // Any other value becomes ALTID and is listed under the same entry type as the
                // main ID. Category rows get an ALTID but join neither list.
                switch (row["ALT_Entry"].ToString().ToLower())
                {
                    case "shared":
                    case null:
                    case "":
                        break;
                    default:
                        documentNode.ALTID = RemoveLeadingP(row["ALT_Entry"].ToString());
                        if (entryType == "xml")
                        {
                            this.cheetahEntries.Add(documentNode.ALTID);
                        }
                        else if(entryType == "pdf")
                        {
                            this.pdfEntries.Add(documentNode.ALTID);
                        }
                        break;
                }
            }

            return documentNode;
        }


        private static DataTable GetBuildInfo(FileInfo file, string namedRange)
        {
            // namedRange becomes the table name in the SELECT, so it must name a range that exists
            // in the workbook.
            string cnnstr = "Provider=Microsoft.Jet.OleDb.4.0; data source=" +
                file.FullName + "; Extended Properties=Excel 8.0;";

            OleDbConnection cnn = new OleDbConnection(cnnstr);
            string sqlSelect = "SELECT * FROM " + namedRange;
            OleDbDataAdapter adapter = new OleDbDataAdapter(sqlSelect, cnn);

            DataTable pages = new DataTable();
            // Fill opens the closed connection and closes it again. The first row of the range
            // supplies the column names that BuildDocumentNode looks up.
            adapter.Fill(pages);

            return pages;
        }

        /// <summary>
        /// Removes Leading p from entry (for backwards compatibility)
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private static string RemoveLeadingP(string entry)
        {
            // Only a lowercase p at index 0 is stripped, so "P12" stays as it is; entry must not
            // be empty.
            if (entry[0] == 'p')
            {
                entry = entry.Substring(1);
            }
            return entry;
        }

    }


}
