#region *** Namespaces ***
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
#endregion

namespace TriPhoto
{
    /// <summary>
    /// Programme d'exposition (balise EXIF ExposureProgram) : chaque valeur est son code EXIF.
    /// </summary>
    public enum ExposureMode
    {
        Manual = 1,
        NormalProgram = 2,
        AperturePriority = 3,
        ShutterPriority = 4,
        LowSpeedMode = 5,
        HighSpeedMode = 6,
        PortraitMode = 7,
        LandscapeMode = 8
    }

    /// <summary>
    /// Source de lumière (balise EXIF LightSource) : chaque valeur est son code EXIF.
    /// </summary>
    public enum WhiteBalanceMode
    {
        Unknown = 0,
        Daylight = 1,
        Fluorescent = 2,
        Tungsten = 3,
        Flash = 4,
        StandardLightA = 17,
        StandardLightB = 18,
        StandardLightC = 19,
        D55 = 20,
        D65 = 21,
        D75 = 22,
        Other = 255
    }

    /// <summary>
    /// Espace de couleur (balise EXIF ColorSpace) : chaque valeur est son code EXIF.
    /// </summary>
    public enum ColorRepresentation
    {
        sRGB = 1,
        Uncalibrated = 65535
    }

    /// <summary>
    /// Informations EXIF d'une image, lues dans ses métadonnées WPF. Une valeur absente, ou une
    /// image sans EXIF (PNG, GIF, JPEG sans EXIF), donne null, ou 0 pour les énumérations.
    /// </summary>
    public class ImageExifMetadata
    {
        #region *** Private members ***
        private BitmapMetadata metadata;
        #endregion

        #region *** Constructeurs ***
        public ImageExifMetadata(Uri in_uri)
            : this(BitmapFrame.Create(in_uri, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None))
        {
        }

        public ImageExifMetadata(BitmapFrame in_frame)
        {
            metadata = in_frame.Metadata as BitmapMetadata;
        }
        #endregion

        #region *** Public members ***
        /// <summary>
        /// Largeur en pixels (PixelXDimension)
        /// </summary>
        public uint? Width { get { return QueryNumber(40962); } }

        /// <summary>
        /// Hauteur en pixels (PixelYDimension)
        /// </summary>
        public uint? Height { get { return QueryNumber(40963); } }

        /// <summary>
        /// Date de prise de vue (DateTimeOriginal)
        /// </summary>
        public DateTime? DateImageTaken
        {
            get
            {
                DateTime l_date;
                if (DateTime.TryParseExact(QueryExif(36867) as string, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out l_date))
                    return l_date;
                return null;
            }
        }

        /// <summary>
        /// Modèle de l'appareil
        /// </summary>
        public string CameraModel
        {
            get
            {
                try { return metadata.CameraModel; }
                catch (Exception) { return null; }
            }
        }

        /// <summary>
        /// Logiciel qui a créé l'image
        /// </summary>
        public string CreationSoftware
        {
            get
            {
                try { return metadata.ApplicationName; }
                catch (Exception) { return null; }
            }
        }

        /// <summary>
        /// Ouverture (FNumber)
        /// </summary>
        public decimal? LensAperture { get { return QueryRational(33437); } }

        /// <summary>
        /// Distance focale en mm (FocalLength)
        /// </summary>
        public decimal? FocalLength { get { return QueryRational(37386); } }

        /// <summary>
        /// Temps d'exposition en secondes (ExposureTime)
        /// </summary>
        public decimal? ExposureTime { get { return QueryRational(33434); } }

        /// <summary>
        /// Correction d'exposition (ExposureBiasValue)
        /// </summary>
        public decimal? ExposureCompensation { get { return QueryRational(37380); } }

        /// <summary>
        /// Sensibilité ISO
        /// </summary>
        public uint? IsoSpeed { get { return QueryNumber(34855); } }

        public ExposureMode ExposureMode { get { return (ExposureMode)Convert.ToInt32(QueryExif(34850)); } }

        public WhiteBalanceMode WhiteBalanceMode { get { return (WhiteBalanceMode)Convert.ToInt32(QueryExif(37384)); } }

        public ColorRepresentation ColorRepresentation { get { return (ColorRepresentation)Convert.ToInt32(QueryExif(40961)); } }
        #endregion

        #region *** Private methods ***
        /// <summary>
        /// Lit une balise du bloc EXIF : sous /app1 dans un JPEG, à la racine en TIFF et HD Photo.
        /// Retourne null quand la balise, ou le bloc, manque.
        /// </summary>
        private object QueryExif(int in_tag)
        {
            try
            {
                string l_root = (metadata.Format == "jpg") ? "/app1/ifd/exif" : "/ifd/exif";
                return metadata.GetQuery(string.Format("{0}/{{ushort={1}}}", l_root, in_tag));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private uint? QueryNumber(int in_tag)
        {
            object l_value = QueryExif(in_tag);
            if (l_value == null)
                return null;
            return Convert.ToUInt32(l_value);
        }

        /// <summary>
        /// Un rationnel arrive en une valeur de 64 bits : numérateur dans les 32 bits bas,
        /// dénominateur dans les 32 bits hauts, signés pour un SRATIONAL.
        /// </summary>
        private decimal? QueryRational(int in_tag)
        {
            object l_value = QueryExif(in_tag);
            decimal l_num;
            decimal l_den;
            if (l_value is ulong)
            {
                l_num = (uint)(ulong)l_value;
                l_den = (uint)((ulong)l_value >> 32);
            }
            else if (l_value is long)
            {
                l_num = (int)(long)l_value;
                l_den = (int)((long)l_value >> 32);
            }
            else
            {
                return null;
            }
            if (l_den == 0)
                return null;
            return l_num / l_den;
        }
        #endregion
    }
}
