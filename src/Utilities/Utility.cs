/*
 * Provides static helpers used across the DCS editor. It keeps the default folders for DCS files,
 * layouts and state machines, creating each one on demand. It converts images between WPF
 * BitmapImage, GDI+ Image and Base64 PNG text. It maps strings from data files to colour codes and
 * to DCS data, trigger and state enums, and builds display text for DCS data objects. The folder
 * getters share cached static fields, so a path is built once and later calls reuse it until a
 * setter replaces it.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DCSUIComponent;

namespace WelvaTo.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// Cached DCS root folder. Only the empty string means "not yet built"; any other value,
        /// including one given to the setter, is used as it is.
        /// </summary>
        private static string _DcsFilesPath = "";
        private static string _LayoutFilesPath = "";
        private static string _StateMachneFilesPath = "";
        /// <summary>
        /// Language code for localized resources; GetLanguageCode falls back to "en" whenever this
        /// is null or empty.
        /// </summary>
        private static string _languageCode = "en";

        /// <summary>
        /// Sets the current language code used when loading user defined resources etc
        /// </summary>
        public static void SetLanguageCode(string i_Code)
        {
            _languageCode = i_Code;
        }

        /// <summary>
        /// Gets the current language code used when loading user defined resources etc
        /// </summary>
        public static string GetLanguageCode()
        {
            if (string.IsNullOrEmpty(_languageCode))
            {
                _languageCode = "en";
            }
            return _languageCode;
        }

        /// <summary>
        /// On first use builds Documents\Automation Server System\DCS Files, creating the parent
        /// and then the subfolder. Every call checks that the folder still exists and recreates it
        /// if it was deleted. Setting "" through the setter makes the next call rebuild the
        /// default.
        /// </summary>
        public static string GetDefaultDcsFilesPath()
        {
            if (_DcsFilesPath == "")
            {
                _DcsFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Automation Server System");
                if (!Directory.Exists(_DcsFilesPath))
                {
                    Directory.CreateDirectory(_DcsFilesPath);
                }
                _DcsFilesPath = Path.Combine(_DcsFilesPath, "DCS Files");
            }
            if (!Directory.Exists(_DcsFilesPath))
            {
                Directory.CreateDirectory(_DcsFilesPath);
            }
            return _DcsFilesPath;
        }

        /// <summary>
        /// Replaces the cached root. Layout and state machine paths already cached are not rebuilt
        /// from it.
        /// </summary>
        public static void SetDefaultDcsFilesPath(string i_Path)
        {
            _DcsFilesPath = i_Path;
        }

        public static string GetDefaultLayoutsPath()
        {
            // The layout path is derived from the DCS root only while unset, giving e.g.
            // Documents\Automation Server System\DCS Files\Layouts. A root changed later does not
            // move it.
            if (_LayoutFilesPath == "")
            {
                _LayoutFilesPath = GetDefaultDcsFilesPath() + @"\Layouts";

            }
            if (!Directory.Exists(_LayoutFilesPath))
            {
                Directory.CreateDirectory(_LayoutFilesPath);
            }
            return _LayoutFilesPath;
        }

        public static void SetDefaultLayoutsPath(string i_Path)
        {
            _LayoutFilesPath = i_Path;
        }

        public static string GetDefaultStateMachinesPath()
        {
            // Same rule as the layouts folder: derived once from the DCS root, then reused and
            // recreated if missing.
            if (_StateMachneFilesPath == "")
            {
                _StateMachneFilesPath = GetDefaultDcsFilesPath() + @"\StateMachines";
            }
            if (!Directory.Exists(_StateMachneFilesPath))
            {
                Directory.CreateDirectory(_StateMachneFilesPath);
            }
            return _StateMachneFilesPath;

        }

        public static void SetDefaultStateMachinesPath(string i_Path)
        {
            _StateMachneFilesPath = i_Path;            
        }
        /// <summary>
        /// Encodes the image as a single PNG frame and returns it as Base64 text. A null image
        /// gives null instead of an exception.
        /// </summary>
        public static string BitmapImageToString(BitmapImage i_Bi)
        {
            if (i_Bi != null)
            {
                var bsEncoder = new PngBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(i_Bi) }
                };

                using (var output = new MemoryStream())
                {
                    bsEncoder.Save(output);
                    var outputBytes = output.ToArray();
                    return Convert.ToBase64String(outputBytes);
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes Base64 into a GDI+ Image. The MemoryStream is not disposed here, and the
        /// returned Image keeps reading from it.
        /// </summary>
        public static System.Drawing.Image StringToImage(string i_Base64String)
        {
            byte[] imageBytes = Convert.FromBase64String(i_Base64String);
            System.IO.MemoryStream ms = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            return System.Drawing.Image.FromStream(ms, true);
        }

        /// <summary>
        /// Goes through a WPF BitmapImage, so the GDI+ image is PNG-encoded once to build it and
        /// again to produce the text.
        /// </summary>
        public static string ImageToString(System.Drawing.Image i_Image)
        {
            BitmapImage bmap = ImageToBitmapImage(i_Image);
            return BitmapImageToString(bmap);
        }

        /// <summary>
        /// Round trip from WPF to GDI+ through PNG Base64 text.
        /// </summary>
        public static System.Drawing.Image BitmapImageToImage(BitmapImage i_BitmapImage)
        {
            return StringToImage(BitmapImageToString(i_BitmapImage));
        }

        /// <summary>
        /// Extension method on string. A null string gives null, while text that is not valid
        /// Base64 makes Convert throw.
        /// </summary>
        public static BitmapImage StringToBitmapImage(this string i_Base64String)
        {
            if (i_Base64String != null)
            {
                byte[] imageBytes = Convert.FromBase64String(i_Base64String);
                using (var ms = new MemoryStream(imageBytes))
                {
                    ms.Write(imageBytes, 0, imageBytes.Length);
                    // Rewinds the stream so BitmapImage reads from the start of the data just
                    // written.
                    ms.Seek(0, SeekOrigin.Begin);
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = ms;
                    // Decodes to a height of 200 pixels. With only the height set, WPF scales the
                    // width to keep the aspect ratio.
                    image.DecodePixelHeight = 200;
                    // OnLoad reads all pixels during EndInit, so the image stays valid after the
                    // using block disposes the stream. Freeze then lets it be used from other
                    // threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            return null;
        }

        public static BitmapImage ImageToBitmapImage(System.Drawing.Image i_Image)
        {
            if (i_Image != null)
            {
                // The stream is left open because the returned BitmapImage is set to read from it.
                var ms = new MemoryStream();
                i_Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Seek(0, SeekOrigin.Begin);

                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
            return null;
        }
        /// <summary>
        /// Renders a DrawingBrush resource into a square bitmap. Defaults give 32×32 pixels at 96
        /// dpi. Returns null when no WPF Application is running.
        /// </summary>
        public static BitmapImage LoadImageFromResourceBrush(string i_Resource, int i_Dpi = 96, int i_Size = 32)
        {
            if (Application.Current == null)
            {
                return null;
            }

            var brush = (DrawingBrush)Application.Current.FindResource(i_Resource);
            if (brush == null)
            {
                return null;
            }

            var rtb = new RenderTargetBitmap(i_Size, i_Size, i_Dpi, i_Dpi, PixelFormats.Pbgra32);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // The brush fills the whole i_Size square, so the drawing is stretched to the
                // target size.
                dc.DrawRectangle(brush, null, new Rect(0, 0, i_Size, i_Size));
            }
            rtb.Render(dv);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            var bi = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);

                bi.BeginInit();
                // OnLoad copies the PNG data during EndInit, before the using block disposes the
                // stream.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = stream;
                bi.EndInit();
            }
            return bi;
        }

        /// <summary>
        /// Accepts both a bare name ("Red") and the System.Drawing.Color.ToString form ("Color
        /// [Red]"). Matching is case-sensitive. Unknown names and null fall back to opaque black.
        /// </summary>
        public static string StringToColorCode(string colorName)
        {
            switch (colorName)
            {
                case "Green":
                case "Color [Green]":
                    return "#FF008000";
                case "Orange":
                case "Color [Orange]":
                    return "#FFFFA500";
                case "Red":
                case "Color [Red]":
                    return "#FFFF0000";
                case "Yellow":
                case "Color [Yellow]":
                    return "#FFFFFF00";
                case "Blue":
                case "Color [Blue]":
                    return "#FF0000FF";
                case "Gray":
                case "Color [Gray]":
                    return "#FF808080";
                default:
                    return "#FF000000";
            }
        }

        /// <summary>
        /// Case-insensitive because of ToUpper: "Integer" gives INT_LONG and "enum" gives STRING.
        /// Unknown types also give STRING, and a null argument throws on ToUpper.
        /// </summary>
        public static AS_DynamicCellSUpervisorData.DCS_DataType StringToDcsDataType(string strType)
        {
            switch (strType.ToUpper())
            {
                case "BOOL":
                case "BOOLEAN":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.BOOLEAN;
                case "CHAR":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.CHAR;
                case "FLOAT":
                case "DOUBLE":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.FLOAT_DOUBLE;
                case "INT":
                case "SHORT":
                case "INTEGER":
                case "LONG":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.INT_LONG;
                case "LIST":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.LIST;
                case "STRING":
                case "ENUM":
                    return AS_DynamicCellSUpervisorData.DCS_DataType.STRING;
            }
            return AS_DynamicCellSUpervisorData.DCS_DataType.STRING;
        }

        public static AS_DynamicCellSUpervisorData.DCS_TriggerCondition StringToDcsTriggerCondition(string condition)
        {
            // Case-insensitive. "EQ" and any unrecognised text both end in the EQ default, and
            // null throws on ToUpper.
            switch (condition.ToUpper())
            {
                case "ASSIGN":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.ASSIGN;
                case "NOT_EQ":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.NOT_EQ;
                case "GT":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.GREATER;
                case "LT":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.LESS;
                case "GTE":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.GREATER_EQ;
                case "LTE":
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.LESS_EQ;
                default:
                    return AS_DynamicCellSUpervisorData.DCS_TriggerCondition.EQ; //default equals
            }
        }

        public static AS_DynamicCellSUpervisorData.DCS_StateType StringToStateType(string strType)
        {
            // Unlike the two converters above, this one is case-sensitive: "normal" is not matched
            // and gives BACKGROUND, the same as any unknown text.
            switch (strType)
            {
                case "BACKGROUND":
                    return AS_DynamicCellSUpervisorData.DCS_StateType.BACKGROUND;
                case "NORMAL":
                    return AS_DynamicCellSUpervisorData.DCS_StateType.NORMAL;
                case "STARTUP":
                    return AS_DynamicCellSUpervisorData.DCS_StateType.STARTUP;
                case "EXIT":
                    return AS_DynamicCellSUpervisorData.DCS_StateType.EXIT;
            }
            return AS_DynamicCellSUpervisorData.DCS_StateType.BACKGROUND;
        }

        /// <summary>
        /// Two events match when their names are equal ignoring case and they hold the same number
        /// of data items. Each item of x also needs an entry in y with the same exact name.
        /// </summary>
        public static bool IsEqual(AS_DynamicCellSUpervisorData.AS_Event x, AS_DynamicCellSUpervisorData.AS_Event y)
        {
            if (x != null && y != null)
            {
                if (x.Name.ToUpper() != y.Name.ToUpper())
                {
                    return false;
                }
                if (x.EventDataList.Count != y.EventDataList.Count)
                {
                    return false;
                }
                foreach (var item in x.EventDataList)
                {
                    var data = y.EventDataList.FirstOrDefault(d => d.Name == item.Name);
                    if (data == null)
                    {
                        return false;
                    }
                    // Entries of LIST type count as equal once a same-named entry exists. Any
                    // other type is also compared with the != operator.
                    if (data.Type != AS_DynamicCellSUpervisorData.DCS_DataType.LIST)
                    {
                        if (item != data)
                        {
                            return false;
                        }
                            
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The order of the type checks decides the result. An event shows its name, system data
        /// its StrData, and dynamic data the value of its source.
        /// </summary>
        public static string GetDisplayValue(AS_DynamicCellSUpervisorData.AS_Data data)
        {
            if (data == null)
            {
                return String.Empty;
            }
            if (data is AS_DynamicCellSUpervisorData.AS_Event)
            {
                return data.Name;
            }
            if (data is AS_DynamicCellSUpervisorData.AS_SystemData)
            {
                return data.StrData;
            }
            if (data is AS_DynamicCellSUpervisorData.AS_DynamicData)
            {
                AS_DynamicCellSUpervisorData.AS_DynamicData dynamic = data as AS_DynamicCellSUpervisorData.AS_DynamicData;
                AS_DynamicCellSUpervisorData.AS_Data source = dynamic.sourceData;
                if (source != null)
                {
                    // A STRING or ENUM source shows its text value; any other source shows its
                    // name. A dynamic item with no source shows "".
                    if (source.ObjectType == AS_DynamicCellSUpervisorData.DCS_DataObjectType.STRING || source.ObjectType == AS_DynamicCellSUpervisorData.DCS_DataObjectType.ENUM)
                    {
                        return source.StrData;
                    }
                    else
                    {
                        return source.Name;
                    }
                }
                return String.Empty;
            }
            if (data.ObjectType == AS_DynamicCellSUpervisorData.DCS_DataObjectType.STRING)
            {
                return data.StrData;
            }

            // Fallback for other data types, e.g. an ENUM item named "Mode" is shown as
            // "Mode,ENUM".
            return data.Name + "," + data.ObjectType;
        }
    }
}
