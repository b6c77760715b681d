/*
 * Wraps the ExpressionGroup and Expression model objects for WPF binding. Building an
 * ExpressionGroupViewModel from a root group recursively wraps its whole subtree and sets Parent
 * links on child groups and expressions. Group property setters write through to the wrapped model
 * and then raise PropertyChanged. On expressions, only Text is writable; Prefix, HelpId and
 * FullText read straight from the model.
 */
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace AutoMate.ExpressionBuilder
{
    #region Main View Model

    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The check guards against the case where nothing has subscribed, in which case the event
        /// is null.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Provides functionality for accessing ExpressionGroups
    /// </summary>
    public class ExpressionGroupViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// The wrapped model object; every property reads and writes it, so the model and the view
        /// model never hold separate copies.
        /// </summary>
        ExpressionGroup _expGroup;

        /// <summary>
        /// Both collections are ObservableCollections so that items added later, as AddXMLData
        /// does, notify bound views.
        /// </summary>
        public ObservableCollection<ExpressionGroupViewModel> Children { get; set; }
        public ObservableCollection<ExpressionViewModel> Expressions { get; set; }
        public ExpressionGroupViewModel Parent { get; set; }

        public ExpressionGroupViewModel(ExpressionGroup expGroup)
            : this(expGroup, null)
        {
        }

        /// <summary>
        /// Private so that only the public root constructor, with a null parent, and this recursion
        /// can set Parent.
        /// </summary>
        private ExpressionGroupViewModel(ExpressionGroup expGroup, ExpressionGroupViewModel parent)
        {
            this.Parent = parent;
            _expGroup = expGroup;

            // Recurses depth-first, passing this as each child's parent, so the entire model tree
            // is wrapped at construction and later model changes to child lists are not mirrored.
            this.Children = new ObservableCollection<ExpressionGroupViewModel>(from child in expGroup.Children select new ExpressionGroupViewModel(child, this));
            // Expressions get their Parent through the object initializer, since their constructor
            // takes only the model.
            this.Expressions = new ObservableCollection<ExpressionViewModel>(from expression in expGroup.Expressions select new ExpressionViewModel(expression) { Parent = this });
        }

        public bool Default
        {
            get { return _expGroup.Default; }
            set
            {
                _expGroup.Default = value;
                RaisePropertyChanged("Default");
            }
        }

        public string Command
        {
            get { return _expGroup.Command; }
            set
            {
                _expGroup.Command = value;
                RaisePropertyChanged("Command");
            }

        }

        public string Name
        {
            get { return _expGroup.Name; }
            set
            {
                _expGroup.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string ID
        {
            get { return _expGroup.ID; }
            set
            {
                _expGroup.ID = value;
                RaisePropertyChanged("ID");
            }
        }

        public string Graphic
        {
            get { return _expGroup.Graphic; }
            set
            {
                _expGroup.Graphic = value;
                RaisePropertyChanged("Graphic");
            }
        }

    #endregion
    }
    #endregion

    #region Expression
    /// <summary>
    /// Exposes one Expression to bindings; FullText is what the editor inserts, and Text is what
    /// filtering, duplicate checks and help lookup use.
    /// </summary>
    public class ExpressionViewModel : ViewModelBase
    {
        Expression _expression;

        public ExpressionViewModel(Expression exp)
        {
            _expression = exp;
        }

        public ExpressionGroupViewModel Parent { get; set; }

        public string Prefix
        {
            get { return _expression.Prefix; }
        }

        public string HelpId
        {
            get
            {
                return _expression.HelpId;
            }
        }

        public string FullText
        {
            get
            {
                return _expression.FullText;
            }
        }    

        public string Text
        {
            get { return _expression.Text; }
            set
            {
                _expression.Text = value;
                RaisePropertyChanged("Text");
            }
        }
    }
    #endregion
}
