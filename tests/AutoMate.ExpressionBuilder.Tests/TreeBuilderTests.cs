/*
 * Tests TreeBuilder against one shared XML tree with a root, a fully attributed AutoMate group
 * holding a nested Counter and Text chain, and a bare Functions group. One test reads the tree
 * through ExpressionGroupViewModel. One checks defaults and prefix inheritance on the raw groups.
 * One compares trees parsed from a string and from a file through a flattened text form.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AutoMate.ExpressionBuilder.Tests
{
    public class TreeBuilderTests
    {
        #region Test Data
        /// <summary>
        /// Only AutoMate sets attributes, so Functions exercises every default; Counter has no
        /// prefix and sits between AutoMate and Text, which brings its own.
        /// </summary>
        const string Xml =
            "<ExpressionGroup Name=\"Root\" ID=\"root\">" +
            "  <ExpressionGroup Name=\"AutoMate\" ID=\"automate\" Prefix=\"AutoMate\" Default=\"true\" Command=\"LoadAutoMate\" Graphic=\"Gear\">" +
            "    <Expression HelpId=\"dialog_help\">Dialog</Expression>" +
            "    <ExpressionGroup Name=\"Counter\" ID=\"counter\">" +
            "      <Expression>Count</Expression>" +
            "      <ExpressionGroup Name=\"Text\" ID=\"text\" Prefix=\"Str\">" +
            "        <Expression>Left(text, count)</Expression>" +
            "      </ExpressionGroup>" +
            "    </ExpressionGroup>" +
            "  </ExpressionGroup>" +
            "  <ExpressionGroup Name=\"Functions\" ID=\"functions\">" +
            "    <Expression>Now()</Expression>" +
            "  </ExpressionGroup>" +
            "</ExpressionGroup>";
        #endregion

        [Fact]
        public void ViewModelShowsGroupsAndExpressionsAsTheXmlGivesThem()
        {
            // as ExpressionBuilderUC.SetXMLData joins it
            var groups = new ExpressionGroupViewModel(TreeBuilder.BuildFromXML(Xml)).Children;

            // The root group itself is not listed; only its two direct subgroups appear, in
            // document order.
            Assert.Equal(new[] { "AutoMate", "Functions" }, groups.Select(g => g.Name));
            var automate = groups[0];
            Assert.Equal("automate", automate.ID);
            Assert.True(automate.Default);
            Assert.Equal("LoadAutoMate", automate.Command);
            Assert.Equal("Gear", automate.Graphic);
            Assert.Equal("Counter", automate.Children.Single().Name);

            var dialog = automate.Expressions.Single();
            Assert.Equal("Dialog", dialog.Text);
            Assert.Equal("dialog_help", dialog.HelpId);
            // Prefix and text are joined with a dot: AutoMate and Dialog give AutoMate.Dialog.
            Assert.Equal("AutoMate.Dialog", dialog.FullText);
            Assert.Same(automate, dialog.Parent);
        }

        [Fact]
        public void MissingAttributesGetTheirDefaultsAndPrefixesAreInherited()
        {
            ExpressionGroup root = TreeBuilder.BuildFromXML(Xml);
            ExpressionGroup counter = root.Children[0].Children[0];
            ExpressionGroup functions = root.Children[1];

            // Functions sets none of these attributes, so they fall back to Folder, empty, empty
            // and false.
            Assert.Equal("Folder", functions.Graphic);
            Assert.Equal(String.Empty, functions.Prefix);
            Assert.Equal(String.Empty, functions.Command);
            Assert.False(functions.Default);

            // the nearest ancestor with a prefix gives it; a group's own prefix wins
            Assert.Equal("AutoMate.Count", counter.Expressions[0].FullText);
            Assert.Equal("Str.Left(text, count)", counter.Children[0].Expressions[0].FullText);
            // No group above Now() has a prefix, so it keeps its text with no dot added.
            Assert.Equal("Now()", functions.Expressions[0].FullText);
            Assert.Null(functions.Expressions[0].HelpId);
        }

        [Fact]
        public void BuildFromXMLFileGivesTheSameTree()
        {
            // GetTempFileName creates an empty file that WriteAllText overwrites; finally deletes
            // it even when the assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Xml);

                Assert.Equal(Flatten(TreeBuilder.BuildFromXML(Xml)), Flatten(TreeBuilder.BuildFromXMLFile(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Writes a group as ID(full texts, then children) recursively, so trees match only on IDs,
        /// full texts and nesting; Functions gives functions(Now()). Names and other attributes are
        /// not compared.
        /// </summary>
        static string Flatten(ExpressionGroup group)
        {
            return group.ID + "(" + String.Join(",", group.Expressions.Select(e => e.FullText))
                + String.Concat(group.Children.Select(Flatten)) + ")";
        }
    }
}
