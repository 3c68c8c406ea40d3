/*
 * A WPF window that shows one image's EXIF metadata as label text. Assigning the ImageExifMetadata
 * property stores the object and at once calls updateUI, which writes each label through the
 * Convert helpers. Those helpers turn enum values into resource strings, and nullable decimals
 * into aperture, focal length and exposure text. Until the property is first assigned, the labels
 * keep whatever the XAML gives them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TriPhoto
{
    /// <summary>
    /// Interaction logic for ExifMetaData.xaml
    /// </summary>
    public partial class ExifMetaData : Window
    {
        /// <summary>
        /// Stays null until the property setter runs, and while it is null updateUI returns without
        /// touching any label.
        /// </summary>
        private ImageExifMetadata exifMetaData = null;
           
        /// <summary>
        /// This property can only be set, never read. Every assignment redraws the labels, even
        /// when the same object is assigned again. Assigning null stores null and leaves the labels
        /// as they were.
        /// </summary>
        public ImageExifMetadata ImageExifMetadata
        {
            set { exifMetaData = value; 
                // maj du ui
                updateUI();
                }
        }
        public ExifMetaData()
        {
            InitializeComponent();
        }

        private void updateUI()
        {
            if (exifMetaData == null)
                return;
            // A failure on any label stops the rest. Labels filled earlier keep their new text,
            // while later ones keep their previous content. A missing camera model or software
            // name is null and leaves its label empty.
            try
            {
                // Joins the two dimensions with " x ", so a width of 4000 and a height of 3000
                // show as "4000 x 3000".
                WithHeightLabel.Content = exifMetaData.Width.ToString() + " x " + exifMetaData.Height.ToString();
                DateLabel.Content = exifMetaData.DateImageTaken.ToString();
                CameraLabel.Content = exifMetaData.CameraModel;
                CreationSoftLabel.Content = exifMetaData.CreationSoftware;
                // convert du diaphragme
                OuvertureLentilleLabel.Content = ConvertLensAperture(exifMetaData.LensAperture);
                // distance focal
                DistanceFocalLabel.Content = ConvertFocalLength(exifMetaData.FocalLength);
                VitesseLabel.Content = exifMetaData.IsoSpeed.ToString();
                TempsExpositionLabel.Content = ConvertTimeExposure(exifMetaData.ExposureTime);
                ModeLabel.Content = ConvertExpositionMode(exifMetaData.ExposureMode);
                ExpositionCompensationLabel.Content = exifMetaData.ExposureCompensation.ToString();
                BalanceBlancLabel.Content = ConvertWhiteBlanc(exifMetaData.WhiteBalanceMode);
                ColorLabel.Content = ConvertColor(exifMetaData.ColorRepresentation);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Only sRGB and Uncalibrated get their own text. Every other value, including one cast
        /// from an undefined number, falls to the Unknown resource.
        /// </summary>
        public string ConvertColor(ColorRepresentation in_color)
        {
            switch (in_color)
            {
                case ColorRepresentation.sRGB:
                    return Properties.Resources.sRGB;             
                case ColorRepresentation.Uncalibrated:
                    return Properties.Resources.Uncalibrated;                
                default:
                    return Properties.Resources.Unknown;
            }
        }

        /// <summary>
        /// Returns null when there is no value. Values of 1 or more, and values of 0 or less, are
        /// printed as they are, so 2.5 gives "2.5 sec". The check on 0 also keeps the division
        /// below from dividing by zero.
        /// </summary>
        public string ConvertTimeExposure(decimal? in_exposure)
        {
            try
            {
                if (in_exposure.HasValue)
                {
                    if (in_exposure.Value >= 1 || in_exposure.Value <= 0)
                        return string.Format("{0} sec", in_exposure.Value.ToString());
                    // A fraction of a second becomes a rounded reciprocal. For example, 0.004
                    // gives 250, which shows as "1/250 sec", and 0.003 gives 333.33, which shows
                    // as "1/333 sec". decimal.Round rounds halves to the even neighbour, so 0.4
                    // gives 2.5, which rounds to 2.
                    decimal retEx = decimal.Round(1 / in_exposure.Value);
                    return string.Format("1/{0} sec", retEx.ToString());
                }
                else
                {
                    return null;
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
        /// <summary>
        /// Each named mode maps to the resource of the same name. Unknown and any value not listed
        /// both return the Unknown resource.
        /// </summary>
        public string ConvertWhiteBlanc(WhiteBalanceMode in_whiteBalance)
        {
            switch (in_whiteBalance)
            {
                case WhiteBalanceMode.D55:
                    return Properties.Resources.D55;                
                case WhiteBalanceMode.D65:
                    return Properties.Resources.D65;                
                case WhiteBalanceMode.D75:
                    return Properties.Resources.D75;                
                case WhiteBalanceMode.Daylight:
                    return Properties.Resources.Daylight;
                case WhiteBalanceMode.Flash:
                    return Properties.Resources.Flash;
                case WhiteBalanceMode.Fluorescent:
                    return Properties.Resources.Fluorescent;
                case WhiteBalanceMode.Other:
                    return Properties.Resources.Other;
                case WhiteBalanceMode.StandardLightA:
                    return Properties.Resources.StandardLightA;
                case WhiteBalanceMode.StandardLightB:
                    return Properties.Resources.StandardLightB;
                case WhiteBalanceMode.StandardLightC:
                    return Properties.Resources.StandardLightC;
                case WhiteBalanceMode.Tungsten:
                    return Properties.Resources.Tungsten;
                case WhiteBalanceMode.Unknown:
                    return Properties.Resources.Unknown;
                default:
                    return Properties.Resources.Unknown;
            }
        }
        /// <summary>
        /// Covers eight named modes. Any other value shows the Unknown resource.
        /// </summary>
        public string ConvertExpositionMode(ExposureMode in_exposureMode)
        {
            switch (in_exposureMode)
            {
                case ExposureMode.AperturePriority:
                    return Properties.Resources.AperturePriority;                
                case ExposureMode.HighSpeedMode:
                    return Properties.Resources.HighSpeedMode;
                case ExposureMode.LandscapeMode:
                    return Properties.Resources.LandscapeMode;                
                case ExposureMode.LowSpeedMode:
                    return Properties.Resources.LowSpeedMode;
                case ExposureMode.Manual:
                    return Properties.Resources.Manual;
                case ExposureMode.NormalProgram:
                    return Properties.Resources.NormalProgram;
                case ExposureMode.PortraitMode:
                    return Properties.Resources.PortraitMode;
                case ExposureMode.ShutterPriority:
                    return Properties.Resources.ShutterPriority;
                default:
                    return Properties.Resources.Unknown;
            }
        }
        /// <summary>
        /// The format string has optional tens digits and a fixed single decimal, so 2.8 gives
        /// "F2.8", 5 gives "F5.0" and 0.5 gives "F.5". The decimal separator follows the current
        /// culture. With no value it returns an empty string, which leaves the label empty just as
        /// a null would.
        /// </summary>
        public string ConvertLensAperture(decimal? in_lensAperture)
        {
            if (in_lensAperture.HasValue)
                return string.Format("F{0:##.0}", in_lensAperture);
            return String.Empty;
        }
        /// <summary>
        /// A decimal keeps its scale when printed, so 50 gives "50mm" while 50.0 gives "50.0mm".
        /// With no value it returns an empty string.
        /// </summary>
        public string ConvertFocalLength(decimal? in_focalLenth)
        {
            if (in_focalLenth.HasValue)
                return string.Format("{0}mm", in_focalLenth);
            return String.Empty;
        }
    }
}
