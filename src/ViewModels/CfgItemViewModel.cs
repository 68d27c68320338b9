namespace WelvaTo.ViewModels
{
    using System;
    using System.Collections.Generic;
    using WAIASDCSUIManager;

    /// <summary>
    /// The cfg item view model.
    /// </summary>
    internal class CfgItemViewModel : TreeViewItemViewModel, WelvaTo.Behavior.IDragable
    {
        /// <summary>
        /// Gets the current config item model
        /// </summary>
        public AsCfgItem CurrentCfgItem { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CfgItemViewModel"/> class.
        /// </summary>
        /// <param name="item">
        /// C++ AS Cfg ITem
        /// </param>
        /// <param name="parent">
        /// Parent view of the control.
        /// </param>
        public CfgItemViewModel(AsCfgItem item, CategoryViewModel parent)
            : base(parent, false)
        {
            // A leaf: it has no children to load, so it starts without the placeholder child.
            this.CurrentCfgItem = item;
        }

        /// <summary>
        /// Gets the name of item.
        /// </summary>
        /// <value>
        /// The name of the item.
        /// </value>
        public string ItemName
        {
            get
            {
                // A node without a config item shows an empty name rather than failing the
                // binding.
                if (this.CurrentCfgItem != null)
                {
                    return this.CurrentCfgItem.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the display name of the item.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        public string Display
        {
            get
            {
                if (this.CurrentCfgItem != null)
                {
                    // Name and value type joined, e.g. Name "Speed" and ValueType "Int" give
                    // "Speed , Int".
                    return this.CurrentCfgItem.Name + " , " + this.CurrentCfgItem.ValueType;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get 
            {
                // False when there is no config item, so such a node reads as not editable.
                return this.CurrentCfgItem != null && this.CurrentCfgItem.Editable; 
            }
        }

        /// <summary>
        /// Gets the image string of whether the config item is editable
        /// </summary>
        /// <value>
        /// The image string.
        /// </value>
        public string ImageString
        {
            get
            {
                // Computed on each read, so it follows the item's Editable flag at the time of
                // reading.
                return this.GetImageString();
            }
        }
        
        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        Type WelvaTo.Behavior.IDragable.DataType
        {
            // Same type the layout item view models report, so tree items and placed items share
            // one drag data type.
            get { return typeof(CViewModelBase); }
        }

        /// <summary>
        /// Gets the image string.
        /// </summary>
        /// <returns>
        /// The image string
        /// </returns>
        private string GetImageString()
        {
            // Empty string for a missing item, so no icon is shown. Otherwise one of two resource
            // paths relative to the application.
            if (this.CurrentCfgItem == null)
            {
                return string.Empty;
            }
            else
            {
                if (!this.CurrentCfgItem.Editable)
                {
                    return "/Resources/IconNoEdit16.png";
                }
                else
                {
                    return "/Resources/IconEdit16.png";
                }
            }
        }

        /// <summary>
        /// Removes the specified data.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        void WelvaTo.Behavior.IDragable.Remove(object data)
        {
            
        }
    }
}
