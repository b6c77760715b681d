/*
 * Builds a WPF window around the expression builder control, loads its tree from Expressions.xml
 * beside the executable and wires each callback to a minimal response. Insert shows the result and
 * closes the window, Cancel closes it, and Help shows the function name. The LoadVariables command
 * adds a Variables group, and Test echoes the expression marked as correct. All callbacks are set
 * before Run, which blocks until the window closes.
 */
using System;
using System.IO;
using System.Windows;

namespace AutoMate.ExpressionBuilder.Example
{
    #region Program
    /// <summary>
    /// A host that shows the Expression Builder in a window
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment; without it, creating the
        /// Application or Window throws.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var builder = new ExpressionBuilderUC();
            var window = new Window { Title = builder.Title, Content = builder, Width = 640, Height = 480 };

            // The file is resolved against the executable's directory, so starting from another
            // working directory still finds it.
            builder.SetXMLData(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Expressions.xml")));

            builder.OnInsertRequested = () =>
            {
                MessageBox.Show(builder.ResultExpression, builder.Title);
                window.Close();
            };
            builder.OnCancelRequested = () => window.Close();
            builder.OnHelpIDRequested = (functionName) =>
            {
                MessageBox.Show(functionName, builder.Title);
                return 0;
            };
            builder.OnCommandRequested = (command) =>
            {
                if (command == "LoadVariables")
                {
                    builder.AddXMLData(
                        "<ExpressionGroup Name=\"Expressions\" ID=\"root\">" +
                        "<ExpressionGroup Name=\"Variables\" ID=\"variables\">" +
                        "<Expression>UserName</Expression><Expression>Today</Expression>" +
                        "</ExpressionGroup></ExpressionGroup>");
                }
            };
            builder.OnTestRequested = (string expression, out bool syntaxcorrect) =>
            {
                // An out parameter must be assigned on every path; here every expression is
                // reported as valid.
                syntaxcorrect = true;
                return expression;
            };

            application.Run(window);
        }
    }
    #endregion
}
