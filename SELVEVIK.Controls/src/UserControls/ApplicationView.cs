namespace SELVEVIK.Controls.UserControls
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// Describes one application view: the content of its left, fill and bottom panes, its icons
    /// and title, its identifier and the functionality it requires. Every setter returns early,
    /// raising nothing, when the new value equals the current one.
    /// </summary>
    public class ApplicationView : INotifyPropertyChanged
    {
        #region Variables

        private System.Windows.Controls.UserControl leftPaneContent;
        private System.Windows.Controls.UserControl fillPaneContent;
        private System.Windows.Controls.UserControl bottomPaneContent;

        private ImageSource icon;

        private ImageSource textIcon;

        private int numberIdentifier;

        private string title;

        private ViewFunctionality requiredFunctionality;

        private ViewIdentifier id;

        #endregion // Variables

        #region Properties

        /// <summary>
        /// Gets or sets the content of the left pane
        /// </summary>
        /// <value>
        /// The content of the left pane.
        /// </value>
        public System.Windows.Controls.UserControl LeftPaneContent
        {
            get
            {
                return this.leftPaneContent;
            }

            set
            {
                // Pane contents are compared by reference, so assigning a different control
                // instance always counts as a change.
                if (this.leftPaneContent == value)
                {
                    return;
                }

                this.leftPaneContent = value;
                this.OnPropertyChanged("LeftPaneContent");
            }
        }

        /// <summary>
        /// Gets or sets the content of the fill pane.
        /// </summary>
        /// <value>
        /// The content of the fill pane.
        /// </value>
        public System.Windows.Controls.UserControl FillPaneContent
        {
            get
            {
                return this.fillPaneContent;
            }

            set
            {
                if (this.fillPaneContent == value)
                {
                    return;
                }

                this.fillPaneContent = value;
                this.OnPropertyChanged("FillPaneContent");
            }
        }

        /// <summary>
        /// Gets or sets the content of the bottom pane.
        /// </summary>
        /// <value>
        /// The content of the bottom pane.
        /// </value>
        public System.Windows.Controls.UserControl BottomPaneContent
        {
            get
            {
                return this.bottomPaneContent;
            }

            set
            {
                if (this.bottomPaneContent == value)
                {
                    return;
                }

                this.bottomPaneContent = value;
                this.OnPropertyChanged("BottomPaneContent");
            }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                // Images are compared by reference too, so a separate ImageSource showing the same
                // picture still counts as a change.
                if (this.icon == value)
                {
                    return;
                }

                this.icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Gets or sets the text icon image source.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource TextIcon
        {
            get
            {
                return this.textIcon;
            }

            set
            {
                if (this.textIcon == value)
                {
                    return;
                }

                this.textIcon = value;
                this.OnPropertyChanged("TextIcon");
            }
        }

        /// <summary>
        /// Gets or sets the identification number
        /// </summary>
        /// <value>
        /// The identification number.
        /// </value>
        public int NumberIdentifier
        {
            get
            {
                return this.numberIdentifier;
            }

            set
            {
                if (this.numberIdentifier == value)
                {
                    return;
                }

                this.numberIdentifier = value;
                this.OnPropertyChanged("NumberIdentifier");
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                // Ordinal comparison is case-sensitive: changing "Home" to "home" counts as a
                // change, and null and an empty string are different values.
                if (String.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the required functionality to activate the tab.
        /// </summary>
        /// <value>
        /// The required functionality.
        /// </value>
        public ViewFunctionality RequiredFunctionality
        {
            get
            {
                return this.requiredFunctionality;
            }

            set
            {
                if (this.requiredFunctionality == value)
                {
                    return;
                }

                this.requiredFunctionality = value;
                this.OnPropertyChanged("RequiredFunctionality");
            }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public ViewIdentifier Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // Setting the identifier it already has raises nothing.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationView"/> class.
        /// </summary>
        /// <param name="id">The ViewIdentifier</param>
        public ApplicationView(ViewIdentifier id)
        {
            // Assigned through the setter, but no handler can be attached yet, so no notification
            // reaches anyone here.
            this.Id = id;
        }

        #endregion // Constructor

        #region EventHandlers

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The arguments are built first; the handler is copied so an unsubscribe between the check
        /// and the call cannot leave it null.
        /// </summary>
        private void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when a property changed
        /// </summary>
        /// <param name="propertyName">Name of the property changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Virtual, so a derived view can override how change notifications are raised.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
