/*
 * Hosts an expression editor: a tree of expression groups and a list of expressions come from XML,
 * and double-clicking an expression or clicking an operator button inserts text into the edit box.
 * After insertion, the first argument of the inserted call is selected. The host program is
 * reached only through the public delegate fields, for insert, cancel, test, help lookup and group
 * commands. SetXMLData must build the view-model tree before AddXMLData can merge into it; if none
 * exists yet, AddXMLData falls back to SetXMLData. VectorImageConverter turns a graphic key string
 * into a brush from a packaged resource dictionary.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AutoMate.ExpressionBuilder
{
    /// <summary>
    /// Interaction logic for ExpressionBuilderUC.xaml
    /// </summary>
    public partial class ExpressionBuilderUC : UserControl
    {
        /// <summary>
        /// Topic name for the general help page, used when no expression is selected, when the host
        /// returns -1 for a specific topic, and by the percent button.
        /// </summary>
        internal const String EB_HELPNAME = "eb";

	#region Delegates/Events

	/// <summary>
	/// Host callbacks are plain delegate fields and each is null-checked before use, so the host
	/// may leave any of them unset; InvokeHelp treats a returned -1 as "no topic found".
	/// </summary>
	public delegate int HelpIDRequested(string FunctionName);
	public delegate void CommandRequested(string command);
	public delegate void InsertRequested();
	public delegate void CancelRequested();
	public delegate string TestRequested(string expression, out bool syntaxcorrect);

    /// <summary>
    /// Static, so every instance shares this command; each constructor call adds an F1 gesture to
    /// it.
    /// </summary>
    public static RoutedCommand HelpCommand = new RoutedCommand();

	public HelpIDRequested OnHelpIDRequested;
	public CommandRequested OnCommandRequested;
	public InsertRequested OnInsertRequested;
	public CancelRequested OnCancelRequested;
	public TestRequested OnTestRequested;

	#endregion

	#region ExpressionBuilderUC
        internal ExpressionGroupViewModel _treeViewModel;

        public ExpressionBuilderUC()
        {
            InitializeComponent();
            HelpCommand.InputGestures.Add(new KeyGesture(Key.F1));
            // Until SetXMLData runs, the control is its own data context; SetXMLData later
            // replaces it with the group collection.
            DataContext = this;
        }

        public string Title
        {
            get 
            {
                return AutoMate.ExpressionBuilder.Resources.ResourceStrings.Title;
            }
        }


        /// <summary>
        /// The edit box holds the expression without its enclosing percent signs; this property
        /// adds and strips them, e.g. text "Now()" reads back as "%Now()%".
        /// </summary>
        public string ResultExpression
        {
            get 
            {
                return "%" + expText.Text + "%";
            }
            set
            {
                // The handler is detached while the text is set in code, so only user edits enable
                // the Insert button.
                expText.TextChanged -= expText_TextChanged_1;
                // Trim removes every leading and trailing percent sign, so "%%A%" becomes "A".
                expText.Text = value.Trim('%');
                expText.SelectAll();
                expText.TextChanged += expText_TextChanged_1;
            }
        }

        void expText_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            btnInsert.IsEnabled = true;
        }

        public void SetXMLData(string xml)
        {
            // The XML is parsed before anything is assigned, so malformed input throws and leaves
            // the current tree and data context as they were.
            _treeViewModel = new ExpressionGroupViewModel(TreeBuilder.BuildFromXML(xml));
            // The data context becomes the root's child collection itself, so groups that
            // AddXMLData later adds to that ObservableCollection reach the bindings without
            // resetting the context.
            DataContext = _treeViewModel.Children;
        }

        void expList_DoubleClick(object sender, RoutedEventArgs e)
        {
            ExpressionViewModel exp = expList.SelectedItem as ExpressionViewModel;
            if (exp != null) 
            {
                InsertExpression(exp.FullText);
            }

        }

        private void InsertExpression(string expr)
        {
            // Focus first so the replacement goes into the edit box's current selection or caret
            // position.
            expText.Focus();
            expText.SelectedText = expr;

            int startindex, endindex;
            // Offsets are relative to the inserted text, e.g. "Left(text, count)" gives 5 and 9,
            // so "text" becomes the selection.
            GetSelectionInfo(expText.SelectedText, out startindex, out endindex);

            expText.CaretIndex += startindex;
            expText.SelectionStart = expText.CaretIndex;
            expText.SelectionLength = endindex-startindex;
        }

        /// <summary>
        /// Finds the first argument after the first "(", ending at whichever of "," or ")" comes
        /// first. With no "(", IndexOf returns -1 and the search starts at 0. "Now()" yields an
        /// empty selection at 4, between the parentheses.
        /// </summary>
        private void GetSelectionInfo(string text, out int startIndex, out int endIndex)
        {
            startIndex = text.IndexOf("(") + 1;
            int commaIndex = text.IndexOf(",", startIndex);
            int closingParenIndex = text.IndexOf(")", startIndex);

            if (commaIndex == -1 && closingParenIndex == -1)
            {
                // Neither delimiter is found (e.g. " + "), so the caret moves past the inserted
                // text with nothing selected.
                startIndex = endIndex = text.Length;  
            }
            else if(commaIndex == -1)
            {
                endIndex = closingParenIndex;
            }
            else if (closingParenIndex == -1)
            {
                endIndex = commaIndex;
            }
            else 
                endIndex = Math.Min(commaIndex, closingParenIndex);
         
        }

        void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {   
            // The filter is a case-insensitive substring match on Text and is replaced on every
            // keystroke; an empty filter matches every item.
            expList.Items.Filter = (item) => ((ExpressionViewModel)item).Text.ToLowerInvariant().Contains(txtFilter.Text.ToLowerInvariant());
        }

        private void expText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        void Operator_Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Operators are padded with spaces; they contain no parentheses, so the caret simply
            // lands after them.
            InsertExpression(" " + button.Content + " ");
        }

        void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            if (OnInsertRequested != null)
            {
                OnInsertRequested();
            }
        }

        void OnTreeNodeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExpressionGroupViewModel group = expTree.SelectedItem as ExpressionGroupViewModel;

            if (group != null)
            {
                // Only groups with a non-blank Command go to the host, and the event is then
                // marked handled so the double-click goes no further.
                if (!String.IsNullOrWhiteSpace(group.Command))
                {
                    RaiseCommandRequested(group.Command);
                    e.Handled = true;
                }

            }
        }

        void RaiseCommandRequested(string  command)
        {
            if (OnCommandRequested != null)
            {
                OnCommandRequested(command);
            }
        }

        public void AddXMLData(string xml)
        {
            if (_treeViewModel == null)
            {
                SetXMLData(xml);
                return; //expression tree added
            }

            ExpressionGroup toInsert = TreeBuilder.BuildFromXML(xml);

            // Only the new root's child groups are merged; expressions placed directly on the new
            // root are not added.
            foreach (ExpressionGroup g in toInsert.Children)
            {
                MergeExpressionGroup(_treeViewModel, g);
            }

            
        }

        /// <summary>
        /// Merges one group into the children of tree by ID. A match gains every expression whose
        /// Text it lacks, and its children are merged the same way, recursively. A group with no
        /// matching ID is appended as a new subtree.
        /// </summary>
        void MergeExpressionGroup(ExpressionGroupViewModel tree, ExpressionGroup toInsert)
        {
            if (tree == null || toInsert == null)
                return;

            foreach (ExpressionGroupViewModel group in tree.Children)
            {
                if (group.ID == toInsert.ID)
                {
                    // Add the expressions
                    foreach (Expression expression in toInsert.Expressions)
                    {
                        bool found = false;
                        foreach (ExpressionViewModel existing in group.Expressions)
                        {
                           // Duplicates are found by exact, case-sensitive comparison of Text.
                           if (existing.Text == expression.Text)
                               found = true;
                        }
                        if (!found)
                            group.Expressions.Add(new ExpressionViewModel(expression));
                    }

                    foreach (ExpressionGroup child in toInsert.Children)
                        MergeExpressionGroup(group, child);
                    return;
                }
            }

            // No child had the same ID, so the whole incoming subtree is wrapped and appended.
            tree.Children.Add(new ExpressionGroupViewModel(toInsert));


        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (OnCancelRequested != null)
            {
                OnCancelRequested();
            }
        }

        void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (OnTestRequested != null)
            {
                bool syntaxcorrect;
                // The host receives the raw box text, without the percent signs that
                // ResultExpression adds.
                string result = OnTestRequested(expText.Text, out syntaxcorrect);
                // The boolean is concatenated as text, so a result "5" with valid syntax shows as
                // "5True".
                MessageBox.Show(result+syntaxcorrect);
            }
        }

        void ExpressionBuilderUC_Loaded(object sender, RoutedEventArgs e)
        {
            expText.Focus();
        }

        public void InvokeHelp()
        {
            if (OnHelpIDRequested == null)
                return;


            // With no selected expression, the general help topic is requested.
            if (expList.SelectedIndex == -1)
            {
                OnHelpIDRequested(EB_HELPNAME);
            }
            else
            {

                ExpressionViewModel exp = expList.SelectedItem as ExpressionViewModel;
                if (exp != null)
                {
                    int helpID = -1;
                    // A specific HelpId is preferred; otherwise the expression's own text serves
                    // as the topic name.
                    if (!String.IsNullOrEmpty(exp.HelpId))
                        helpID = OnHelpIDRequested(exp.HelpId);
                    else
                        helpID = OnHelpIDRequested(exp.Text);

                    // A return value of -1 means the host knew no such topic, so it falls back to
                    // the general page.
                    if (helpID == -1)
                    {
                        OnHelpIDRequested(EB_HELPNAME);
                    }
                }
            }

        }

        void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InvokeHelp();
        }

        void Percent_Click(object sender, RoutedEventArgs e)
        {
            if (OnHelpIDRequested != null)
            {
                OnHelpIDRequested(EB_HELPNAME);
            }
        }

        void FilterCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            txtFilter.Focus();
            // The box is focused first and then emptied, ready for a new filter string.
            txtFilter.Clear();
        }
    }

    #endregion

    /// <summary>
    /// Maps a graphic key string to a brush from the packaged VectorGraphics resource dictionary,
    /// which the constructor loads once per converter instance.
    /// </summary>
    [ValueConversion(typeof(string), typeof(DrawingBrush))]
    public class VectorImageConverter : IValueConverter
    {
        internal ResourceDictionary resourceDictionary = new ResourceDictionary();

        public VectorImageConverter()
        {
            resourceDictionary.Source = new Uri("pack://application:,,,/AutoMate.ExpressionBuilder;component/Graphics/VectorGraphics.xaml");
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string vectorKey = value as string;
            // A null or non-string value gets the dictionary's "Empty" entry.
            if (vectorKey == null)
                return resourceDictionary["Empty"];

            // A key not found in the dictionary yields null rather than an exception.
            if (resourceDictionary.Contains(vectorKey))
                return resourceDictionary[vectorKey];
            else
                return null;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a brush cannot be turned back into its key.
            throw new NotImplementedException("No conversion for DrawingBrush to Vector Key");
        }

    }
}
