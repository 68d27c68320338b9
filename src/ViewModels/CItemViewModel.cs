namespace WelvaTo.ViewModels
{
    using ASWpfAppNavigator;

    /// <summary>
    /// The item view model.
    /// </summary>
    public class CItemViewModel : CViewModelBase
    {
        /// <summary>
        /// Property origin X
        /// </summary>
        private int _originX;

        /// <summary>
        /// Property origin Y
        /// </summary>
        private int _originY;

        /// <summary>
        /// Status of being selected
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Origin as text, "X , Y"
        /// </summary>
        private string _origin;

        /// <summary>
        /// Initializes a new instance of the <see cref="CItemViewModel"/> class.
        /// </summary>
        public CItemViewModel()
            : base(DCSMediator.Instance)
        {
            // Goes through the setters, so Origin becomes "0 , 0" and the UpdateOrigin hooks run.
            this.Name = "DCSControl";
            OriginX = 0;
            OriginY = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CItemViewModel"/> class.
        /// </summary>
        /// <param name="x">
        /// X coordinate
        /// </param>
        /// <param name="y">
        /// Y coordinate
        /// </param>
        public CItemViewModel(int x, int y)
            : base(DCSMediator.Instance)
        {
            this.Name = "DCSControl";
            OriginX = x;
            OriginY = y;
        }

        /// <summary>
        /// Gets or sets the item's origin X, integer
        /// </summary>
        public int OriginX
        {
            get
            {
                return _originX;
            }

            set
            {
                // There is no equality check. Every assignment raises the change notification and
                // calls the hook.
                _originX = value;
                OnPropertyChanged("OriginX");
                // Rebuilt from both coordinates, e.g. X 12 and Y 40 give "12 , 40". While a
                // constructor sets X before Y, this briefly pairs the new X with the old Y.
                Origin = OriginX.ToString() + " , " + OriginY.ToString();
                // Called after the notification. Subclasses use it to write the coordinate into
                // their layout model.
                UpdateOriginX(_originX);
            }
        }

        /// <summary>
        /// Gets or sets the item's origin Y, integer
        /// </summary>
        public int OriginY
        {
            get
            {
                return _originY;
            }

            set
            {
                _originY = value;
                OnPropertyChanged("OriginY");
                Origin = OriginX.ToString() + " , " + OriginY.ToString();
                UpdateOriginY(_originY);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CItemViewModel"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets the origin as text, "X , Y"
        /// </summary>
        public string Origin
        {
            get
            {
                return _origin;
            }

            set
            {
                _origin = value;
                OnPropertyChanged("Origin");
            }
        }

        /// <summary>
        /// Overrides run even while a derived constructor is still copying values in, so they must
        /// tolerate a null model.
        /// </summary>
        protected virtual void UpdateOriginX(int x)
        {
        }

        protected virtual void UpdateOriginY(int y)
        {
        }
    }
}
