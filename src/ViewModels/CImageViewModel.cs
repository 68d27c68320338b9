namespace WelvaTo.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Media.Imaging;
    using DCSUIComponent;
    using WelvaTo.Behavior;

    /// <summary>
    /// The image view model.
    /// </summary>
    public class CImageViewModel : CItemViewModel, IDragable
    {
        #region Fields
        /// <summary>
        /// Width property of this viewmodel
        /// </summary>
        private int _width;

        /// <summary>
        /// Height property of this viewmodel
        /// </summary>
        private int _height;

        /// <summary>
        /// imagesource string of this viewmodel
        /// </summary>
        private string _imageString;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CImageViewModel"/> class.
        /// </summary>
        public CImageViewModel()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CImageViewModel"/> class.
        /// </summary>
        /// <param name="item">
        /// DCSUIItem object.
        /// </param>
        public CImageViewModel(DCSUIImage item)
        {
            if (item != null)
            {
                // CurrentImage is attached last, so origin and size are copied without being
                // written back or posting 207.
                this.OriginX = item.OriginX;
                this.OriginY = item.OriginY;
                this.Width = item.Width;
                this.Height = item.Height;
                // Holds base64 image data, which ConvertStringToImage decodes. The model is not
                // attached yet, so the setter does not write it back.
                this.ImageString = item.ImageSource;
                this.CurrentImage = item;
            }
        }

        #endregion Constructor

        #region Public Properties
        public DCSUIImage CurrentImage { get; set; }

        /// <summary>
        /// Gets or sets the width, integer
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
                this.OnPropertyChanged("Width");
                UpdateWidth(_width);
            }
        }

        /// <summary>
        /// Gets or sets the height, integer
        /// </summary>
        public int Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
                this.OnPropertyChanged("Height");
                UpdateHeight(_height);
            }
        }

        /// <summary>
        /// Gets or sets the image source string
        /// </summary>
        public string ImageString
        {
            get
            {
                return _imageString;
            }

            set
            {
                _imageString = value;
                OnPropertyChanged("ImageString");
                OnPropertyChanged("ImageControl");
                UpdateImage(_imageString);
            }
        }

        public BitmapImage ImageControl
        {
            get
            {
                // Decodes ImageString again on every read and returns a new BitmapImage each time.
                return this.GetImage();
            }
        }

        private BitmapImage GetImage()
        {
            try
            {
                // Null or empty data gives no image.
                if (!string.IsNullOrEmpty(this.ImageString))
                {
                    return ConvertStringToImage(this.ImageString);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any failure, such as text that is not valid base64 or bytes that are not an
                // image, gives null so the binding shows nothing instead of throwing.
                return null;
            }
        }
        #endregion Public Properties
        #region
        /// <summary>
        /// Origin, width, height and image are written to the model and post 207 only when the
        /// value actually changes.
        /// </summary>
        protected override void UpdateOriginX(int x)
        {
            if (this.CurrentImage != null && this.CurrentImage.OriginX != x)
            {
                this.CurrentImage.OriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentImage != null && this.CurrentImage.OriginY != y)
            {
                this.CurrentImage.OriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateWidth(int width)
        {
            if (this.CurrentImage != null && this.CurrentImage.Width != width)
            {
                this.CurrentImage.Width = width;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateHeight(int height)
        {
            if (this.CurrentImage != null && this.CurrentImage.Height != height)
            {
                this.CurrentImage.Height = height;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateImage(string data)
        {
            if (this.CurrentImage != null && this.CurrentImage.ImageSource != data)
            {
                this.CurrentImage.ImageSource = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private BitmapImage ConvertStringToImage(string data)
        {
            // Throws FormatException on invalid base64. GetImage catches it.
            byte[] binaryData = System.Convert.FromBase64String(data);

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // The MemoryStream is handed to the bitmap and not closed here.
            bi.StreamSource = new MemoryStream(binaryData);
            bi.EndInit();

            return bi;
        }

        #region IDrageable
        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {
            
        }
        #endregion
        #endregion
    }
}
