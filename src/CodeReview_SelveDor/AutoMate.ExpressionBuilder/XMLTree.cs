/*
 * Parses expression-library XML into a tree of ExpressionGroup objects, each holding Expression
 * leaves. Each group element needs Name and ID attributes, and Prefix, Command, Graphic and
 * Default are optional. Expression elements give leaf text plus an optional HelpId, and nested
 * ExpressionGroup elements recurse. Prefixes inherit upward: a group with a blank Prefix uses the
 * nearest ancestor's, and an expression's FullText joins that prefix and its text with a dot.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AutoMate.ExpressionBuilder
{
    #region Tree Builder
    /// <summary>
    /// Creates an ExpressionGroup tree
    /// </summary>
    public static class TreeBuilder
    {
        /// <summary>
        /// Reads the whole file into a string and then parses it, so this behaves like BuildFromXML
        /// on the file's contents.
        /// </summary>
        public static ExpressionGroup BuildFromXMLFile(string filename)
        {
            // load XML and get the tree root
            XDocument doc = XDocument.Parse(File.ReadAllText(filename));
            XElement xmlRoot = doc.Root;
            // return the built tree
            return BuildTree(xmlRoot, null);
        }

        public static ExpressionGroup BuildFromXML(string xml)
        { 
            // load XML and get the tree root
            XDocument doc = XDocument.Parse(xml);
            XElement xmlRoot = doc.Root;
            // return the built tree
            return BuildTree(xmlRoot, null);
        }

        /// <summary>
        /// Builds a tree from a parents expressions and groups
        /// </summary>
        /// <param name="node">xml node</param>
        /// <param name="parent">the current tree's parent</param>
        /// <returns>the current tree</returns>
        internal static ExpressionGroup BuildTree(XElement node, ExpressionGroup parent)
        {

                // create an ExpressionGroup
                var expGroup = new ExpressionGroup()
                {
                    Name = node.Attribute("Name").Value,
                    ID = node.Attribute("ID").Value,
                    Default = (node.Attribute("Default") != null),
                    Parent = parent
                };

                try
                {
                    // A missing Prefix becomes the empty string, which GetPrefix treats as
                    // "inherit from the parent".
                    if (node.Attribute("Prefix") != null)
                        expGroup.Prefix = node.Attribute("Prefix").Value;
                    else
                        expGroup.Prefix = String.Empty;
                }
                catch
                {
                    expGroup.Prefix = String.Empty;
                }

                try
                {
                    if (node.Attribute("Command") != null)
                        expGroup.Command = node.Attribute("Command").Value;
                    else
                        expGroup.Command = String.Empty;
                }
                catch
                {
                    expGroup.Command = String.Empty;
                }

                try
                {
                    // Groups without a Graphic attribute get the "Folder" key, which the converter
                    // looks up in the vector dictionary.
                    if (node.Attribute("Graphic") != null)
                        expGroup.Graphic = node.Attribute("Graphic").Value;
                    else
                        expGroup.Graphic = "Folder";
                }
                catch
                {
                    expGroup.Graphic = "Folder";
                }

                //  get the current nodes expressions
                expGroup.Expressions = new List<Expression>();
                Expression exp;
                // Only direct Expression children are read. The element's Value is the
                // concatenated text of all its descendants, and HelpId stays null when absent.
                foreach (XElement xmlNode in node.Elements("Expression"))
                {
                    exp = new Expression();
                    exp.Text = xmlNode.Value;
                    exp.Parent = expGroup;
                    if (xmlNode.Attribute("HelpId") != null)
                        exp.HelpId = xmlNode.Attribute("HelpId").Value;

                    expGroup.Expressions.Add(exp);
                }

                // now recurse into the children expression groups and add to the group.
                expGroup.Children = node.Elements("ExpressionGroup")
                     .Select(child => BuildTree(child, expGroup))
                     .ToList();
           

            // By now the nested groups are built depth-first and copied into a list by ToList, so
            // Children holds fixed objects rather than a query that rebuilds them on each
            // enumeration.
            return expGroup;
        }
    }
    #endregion

    #region Expression and ExpressionGroup Classes
    /// <summary>
    /// A single expression used in the Expression Builder
    /// Example Expression: "Dialog"
    /// FullText would be "AutoMate.Dialog"
    /// </summary>
    public class Expression
    {
        /// <summary>
        /// Computed on every read from the parent chain, so changing a group's Prefix later changes
        /// the prefix of every expression beneath it.
        /// </summary>
        public string Prefix
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.GetPrefix();
                }
                else
                    return String.Empty;
            }
        }
 
        public ExpressionGroup Parent { get; set; }
        public string Text { get; set; }
        public string HelpId { get; set; }

        /// <summary>
        /// Example: "Dialog" under a group with a blank Prefix whose parent has Prefix "AutoMate"
        /// yields "AutoMate.Dialog". A blank or whitespace prefix yields just the text, without a
        /// dot.
        /// </summary>
        public string FullText
        {
            get
            {
                var prefix = Prefix;
                var sb = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(prefix))
                {

                    sb.AppendFormat("{0}.{1}", prefix, Text);

                }
                else
                {
                    sb.Append(Text);
                }

                return sb.ToString();
            }
        }
    }
    
    /// <summary>
    /// A grouping of Expressions
    /// Examples ExpressionGroup: "AutoMate" and "Counter"
    /// </summary>
    public class ExpressionGroup
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string Prefix { get; set; }
        public string Graphic { get; set; }
        public string Command { get; set; }
        public bool Default { get; set; }
        public ExpressionGroup Parent { get; set; }
        public IList<ExpressionGroup> Children { get; set; }
        public IList<Expression> Expressions { get; set; }

        /// <summary>
        /// Walks up while Prefix is blank. A root with a blank prefix returns its own value, which
        /// may be null, empty or whitespace; FullText treats all of these as no prefix.
        /// </summary>
        public string GetPrefix()
        {
            if (string.IsNullOrWhiteSpace(Prefix))
            {
                // inherit the parent's prefix
                if (Parent != null)
                {
                    return Parent.GetPrefix();
                }
            }
            return Prefix;
        }
    }
    #endregion
}
