#region *** Nameespaces ***
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
#endregion

namespace TriPhoto
{
    /// <summary>
    /// Représente un élément de type image.
    /// </summary>
    public class ImageElement : Image
    {
        #region *** Private members ***
        private ImageState imageState;
        private Border border;
        private DateTime datePriseDeVue = DateTime.Now;
        private Label dateLabel;
        private Border viewBorder;
        private Image viewImage;
        private CroppedBitmap crop;
        private double rotation = 0;
        private double OX;
        private double OY;
        private bool selected;
        private bool viewSelected;
        private bool inGray;
        private Uri uriSource;

        #endregion
        #region *** Public members ***

        /// <summary>
        /// retourne l'état de l'image.
        /// </summary>
        public ImageState ImageState
        {
            get { return this.imageState; }
            set
            {
                if (imageState == value) return;
                // The manager is called before the field changes, so during that call ImageState
                // still returns the previous state.
                ImageElementManager.Manager.MoveImageInState(this, value);
                imageState = value;
            }
        }
               

        /// <summary>
        /// Retourne l'image à montrer
        /// </summary>
        public Image ViewImage
        {
            get
            {
                if (viewImage == null)
                {
                    viewImage = new Image();

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = this.uriSource;
                    bitmap.EndInit();

                    // With OnLoad the pixels are decoded once here. The crop below spans the full
                    // picture and is kept so Rotate can start again from the unrotated pixels.
                    CachedBitmap cachedBitmap = new CachedBitmap(
                    bitmap,
                    BitmapCreateOptions.None,
                    BitmapCacheOption.OnLoad);


                    Int32Rect rect = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
                    crop = new CroppedBitmap(cachedBitmap, rect);

                    BitmapSource viewImageSource = new TransformedBitmap(crop, new RotateTransform(rotation));
                    if (inGray == true)
                    {
                        viewImageSource = new FormatConvertedBitmap(viewImageSource, PixelFormats.Gray8, BitmapPalettes.Gray256, 1.0);
                    }
                    viewImage.Source = viewImageSource;
                    // la marge
                    viewImage.Margin = new Thickness(10.0);
                    viewImage.Tag = this;
                    viewImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(viewImage_MouseDown);

                    // Création de la bordure
                    viewBorder = new Border();
                    viewBorder.Child = viewImage;
                    viewBorder.BorderBrush = Brushes.Gray;
                    viewBorder.Padding = new Thickness(0.0);
                    viewBorder.Margin = new Thickness(4.0);
                    viewBorder.BorderThickness = new Thickness(2.0);
                    viewBorder.CornerRadius = new CornerRadius(4.0);
                    viewBorder.Tag = this;
                    viewBorder.MouseEnter += new System.Windows.Input.MouseEventHandler(viewBorder_MouseEnter);
                    viewBorder.MouseLeave += new System.Windows.Input.MouseEventHandler(viewBorder_MouseLeave);
                }
                return viewImage;
            }
            set
            {
                viewBorder.MouseEnter -= new System.Windows.Input.MouseEventHandler(viewBorder_MouseEnter);
                viewBorder.MouseLeave -= new System.Windows.Input.MouseEventHandler(viewBorder_MouseLeave);
                viewBorder = null;
                viewImage = null;
                crop = null;
            }

        }

        /// <summary>
        /// Drag de l'image de la vue détaillée
        /// </summary>
        private void viewImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            List<ImageElement> l_tabData = new List<ImageElement>();
            ImageElement l_elt = (ImageElement)((Image)sender).Tag;
            l_tabData.Add(l_elt);
            // The drop target must read the DataFormats.Locale format as a List<ImageElement>, the
            // same as for a thumbnail drag.
            DataObject l_dataObject = new DataObject(DataFormats.Locale, l_tabData);
            DragDrop.DoDragDrop(this, l_dataObject, DragDropEffects.Move);
        }

        /// <summary>
        /// Drag de l'image
        /// </summary>
        private void ImageElement_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A drag starts only when the pointer leaves the thumbnail with the left button held.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Released) return;
            List<ImageElement> l_tabData = ImageElementManager.Manager.GetSelectedImagette();
            // This thumbnail is appended after the selected ones, so the dragged list is never
            // empty.
            l_tabData.Add(this);
            DataObject l_dataObject = new DataObject(DataFormats.Locale, l_tabData);
            DragDrop.DoDragDrop(this, l_dataObject, DragDropEffects.Move);
        }

        /// <summary>
        /// Retourne la bordure Vignette proprement dite
        /// </summary>
        public Border Border
        {
            get
            {
                if (border == null)
                {
                    // Création de la bordure
                    border = new Border();

                    // Encapsule dans un stackpanel
                    StackPanel l_stackPanel = new StackPanel();
                    // Création du label de date
                    dateLabel = new Label();
                    dateLabel.Content  = DatePriseDeVue.ToString();
                    // Rajoute d'abord la date
                    l_stackPanel.Children.Add(dateLabel);
                    // Puis l'image
                    l_stackPanel.Children.Add(this);
                    border.Child = l_stackPanel;
                    border.Tag = this;
                    border.MouseEnter += new System.Windows.Input.MouseEventHandler(border_MouseEnter);
                    border.MouseLeave += new System.Windows.Input.MouseEventHandler(border_MouseLeave);
                }
                return border;
            }
            set
            {
                viewBorder = null;
                viewImage = null;
            }
        }
        /// <summary>
        ///  retourne les info EXIF associées à l'image.
        /// </summary>
        public ImageExifMetadata ImageExifMetadata
        { get { return new ImageExifMetadata(uriSource); } }

        /// <summary>
        /// retourne l'uri de la source de l'image
        /// </summary>
        public Uri Uri { get { return uriSource; } }

        /// <summary>
        /// Retourne la date de prise de vue
        /// </summary>
        public DateTime DatePriseDeVue { get {return datePriseDeVue;} }

        /// <summary>
        /// redimensionne l'image en largeur
        /// </summary>
        /// <param name="in_maxWidth"></param>
        public void ComputeMaxWidthFromWidth(double in_maxWidth)
        {
            // This uses the aspect ratio of the thumbnail, for example 180x120 gives 1.5, so an
            // input of 100 gives a MaxWidth of 150. It needs the border, which the constructor
            // builds.
            double l_ratio = Source.Width / Source.Height;
            border.MaxWidth = in_maxWidth * l_ratio;
            return;
        }

        /// <summary>
        /// retourne la bordure de la vue détaillée de l'image
        /// </summary>
        public Border ViewImageBorder
        {
            get
            {
                if (viewBorder == null)
                {
                    // Reading ViewImage builds the view border as a side effect.
                    Image l_img = this.ViewImage;
                }
                return viewBorder;
            }
        }


        #endregion

        #region *** Private methods ***

        /// <summary>
        /// Evenement souris accessoire de la bordure
        /// </summary>
        void border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // déclare une animation
            ThicknessAnimation l_animationMargin = new ThicknessAnimation(
                new Thickness(4.0),
                new Duration(TimeSpan.FromSeconds(0.2)));
            AnimationClock l_clock = l_animationMargin.CreateClock();
            // The border shrinks back to its 4 px margin when the mouse leaves, the reverse of
            // MouseEnter.
            border.ApplyAnimationClock(Image.MarginProperty, l_clock);
        }

        /// <summary>
        /// Evenement souris accessoire de la bordure
        /// </summary>
        void border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // déclare une animation
            ThicknessAnimation l_animationMargin = new ThicknessAnimation(
                new Thickness(0.0),
                new Duration(TimeSpan.FromSeconds(0.2)));
            AnimationClock l_clock = l_animationMargin.CreateClock();
            border.ApplyAnimationClock(Image.MarginProperty, l_clock);
        }

        /// <summary>
        /// Evenement souris accessoire de la bordure vue détaillée
        /// </summary>
        void viewBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // déclare une animation
            ThicknessAnimation l_animationMargin = new ThicknessAnimation(
                new Thickness(4.0),
                new Duration(TimeSpan.FromSeconds(0.2)));
            AnimationClock l_clock = l_animationMargin.CreateClock();
            viewBorder.ApplyAnimationClock(Border.MarginProperty, l_clock);
        }

        /// <summary>
        /// Evenement souris accessoire de la bordure vue détaillée
        /// </summary>
        void viewBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // déclare une animation
            ThicknessAnimation l_animationMargin = new ThicknessAnimation(
                new Thickness(0.0),
                new Duration(TimeSpan.FromSeconds(0.2)));
            AnimationClock l_clock = l_animationMargin.CreateClock();
            viewBorder.ApplyAnimationClock(Border.MarginProperty, l_clock);
        }

        #endregion

        #region *** Image selection ***
        /// <summary>
        /// Surligne l'image.
        /// </summary>
        public bool Select
        {
            get { return this.selected; }
            set
            {
                if (value != this.selected)
                {
                    this.selected = value;
                    if (selected == true)
                    {
                        // The border must already exist. The constructor ensures this by reading
                        // Border.
                        this.border.Background = Brushes.YellowGreen;
                    }
                    else
                    {
                        this.border.Background = Brushes.White;
                    }
                }
            }
        }
        /// <summary>
        /// surligne l'image de la vue détaillée.
        /// </summary>
        public bool SelectViewImage
        {
            get { return this.viewSelected; }
            set
            {
                if (value != this.viewSelected)
                {
                    this.viewSelected = value;
                    if (viewSelected == true)
                    {
                        // This needs the view border, so ViewImage or ViewImageBorder must have
                        // been read first.
                        this.viewBorder.BorderBrush = Brushes.Yellow;
                    }
                    else
                    {
                        this.viewBorder.BorderBrush = Brushes.Gray;
                    }
                }
            }
        }
        #endregion

        #region *** Constructeurs ***
        public ImageElement(string in_path)
        {
            // Charger must run before the first read of Border. The date label copies
            // DatePriseDeVue when the border is built and is never refreshed afterwards.
            Charger(in_path);
            Border.Background = Brushes.White;
            Border.Padding = new Thickness(6.0);
            Border.Margin = new Thickness(4.0);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(ImageElement_MouseLeave);
        }

        /// <summary>
        /// Charge l'image
        /// </summary>
        public void Charger(String in_imagePath)
        {
            // An absolute path is required. A relative path makes the Uri constructor throw.
            uriSource = new Uri(in_imagePath, UriKind.Absolute);
            // DelayCreation defers decoding so the embedded thumbnail can be read without loading
            // the full picture.
            BitmapFrame l_frame = BitmapFrame.Create(uriSource, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
            ImageExifMetadata l_exifData = null;
            if (l_frame.Thumbnail != null)
            {
                this.Source = l_frame.Thumbnail;
                l_exifData = new ImageExifMetadata (l_frame);
            }
            else
            {
                // il faut la créer en la limitant à 180 de large max
                BitmapImage l_image = new BitmapImage();
                l_image.BeginInit();
                l_image.UriSource = uriSource;
                // Only the width is limited, so the height follows the picture's aspect ratio.
                l_image.DecodePixelWidth = 180;
                l_image.EndInit();
                this.Source = l_image;
                l_exifData = new ImageExifMetadata(uriSource);
            }
                // récupération de la date de prise de vue
            if (l_exifData.DateImageTaken != null)
                datePriseDeVue = (DateTime)l_exifData.DateImageTaken;
        }

        #endregion

        #region *** Direct modification ***

        /// <summary>
        /// Change le mode de couleur
        /// </summary>
        public void ToBlackAndWhite()
        {
            if (!inGray)
            {
                // This wraps whatever is shown now, which keeps the current rotation.
                BitmapSource currentImage = (BitmapSource)this.ViewImage.Source;
                this.ViewImage.Source = new FormatConvertedBitmap(currentImage, PixelFormats.Gray8, BitmapPalettes.Gray256, 1.0);
                inGray = true;
            }
        }

        /// <summary>
        /// Change le mode de couleur
        /// </summary>
        public void ToColor()
        {
            if (inGray)
            {
                // This relies on the grey conversion being the outermost layer of the source, as
                // ViewImage, Rotate and ToBlackAndWhite always build it.
                FormatConvertedBitmap currentImage = this.ViewImage.Source as FormatConvertedBitmap;
                this.ViewImage.Source = currentImage.Source;
                inGray = false;
            }
        }

        /// <summary>
        /// Change le mode de couleur
        /// </summary>
        public void ChangeColorMode()
        {
            if (inGray)
            {
                ToColor();
            }
            else
            {
                ToBlackAndWhite();
            }
        }

        /// <summary>
        /// rotation de l'image horaire
        /// </summary>
        public void RotateClockWise()
        {
            // The C# % keeps the sign of the left operand, so rotation stays between -270 and 270.
            // For example, 270 + 90 = 360, which becomes 0. TransformedBitmap accepts only
            // multiples of 90 degrees, and turns a positive angle clockwise.
            rotation = (rotation + 90) % 360;
            Rotate();
        }

        /// <summary>
        /// rotation de l'image antihoraire
        /// </summary>
        public void RotateUnClockWise()
        {
            rotation = (rotation - 90) % 360;
            Rotate();
        }

        /// <summary>
        /// Transformations communes
        /// </summary>
        private void Rotate()
        {
            // This rebuilds from crop rather than from the current source, so a grey conversion is
            // never stacked twice. It requires ViewImage to have been built, since crop is only
            // set there.
            BitmapSource viewImageSource = new TransformedBitmap(crop, new RotateTransform(rotation));
            if (inGray == true)
            {
                viewImageSource = new FormatConvertedBitmap(viewImageSource, PixelFormats.Gray8, BitmapPalettes.Gray256, 1.0);
            }
            viewImage.Source = viewImageSource;
        }
        #endregion

        /// <summary>
        /// Sauvegarde l'image dans le répertoire choisi
        /// </summary>
        /// <param name="in_path"></param>
        /// <param name="in_applyRotation"></param>
        /// <returns></returns>
        public bool CopieTo(string in_path, bool in_applyRotation)
        {
            string l_newPath = String.Format(@"{0}\{1}",in_path, System.IO.Path.GetFileName(uriSource.LocalPath));
            // The original file is copied when no processing is asked for, or when there is
            // nothing to apply. Otherwise the file is re-encoded.
            if ((!in_applyRotation)||((rotation == 0)&&(inGray == false)))
            {
                // va copier le fichier de départ.
                try
                {
                    // on copie seulement si le fichier images n'existe pas
                    if (!File.Exists(l_newPath))
                        File.Copy(uriSource.OriginalString, l_newPath);

                }
                catch (Exception)
                {
                    return false;
                }
            }
            // sinon on applique les traitements
            else
            {
                // on efface le fichier image s'il existe.
                try
                {
                    // In this branch an existing file is replaced, so with duplicate file names
                    // the last image wins.
                    if (File.Exists(l_newPath))
                        File.Delete(l_newPath);

                    // Decode the source image.
                    BitmapDecoder decoder = BitmapDecoder.Create(
                        new Uri(uriSource.OriginalString, UriKind.Absolute),
                        BitmapCreateOptions.None,
                        BitmapCacheOption.Default);
                    // Only the first frame is processed. The rotation is applied before the grey
                    // conversion.
                    BitmapSource rotatedImage = new TransformedBitmap(decoder.Frames[0],new RotateTransform(rotation));

                    // Get the color context, null when the picture carries no colour profile.
                    ReadOnlyCollection<ColorContext> colors = decoder.Frames[0].ColorContexts;
                    // Convert to gray collors
                    if (inGray == true)
                    {
                        rotatedImage = new FormatConvertedBitmap(rotatedImage, PixelFormats.Gray8, BitmapPalettes.Gray256, 1.0);
                    }
                    // Create encoder.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    // Save.
                    // Open a file stream for writing.
                    using (FileStream stream = new FileStream(l_newPath, FileMode.Create))
                    {
                        // Set encoder parameters.
                        encoder.FlipHorizontal = false;
                        encoder.FlipVertical = false;
                        // The output is always JPEG at the top quality level, whatever the source
                        // format or file extension.
                        encoder.QualityLevel = 100;
                        encoder.Rotation = Rotation.Rotate0;

                        // Create thumbnail.
                        BitmapSource thumbnail = new TransformedBitmap(rotatedImage, new ScaleTransform(0.1, 0.1));
                        // Create frame.
                        BitmapFrame frame = BitmapFrame.Create(
                            rotatedImage,
                            thumbnail,
                            decoder.Frames[0].Metadata.Clone() as BitmapMetadata,
                            colors);
                        // Add frame.
                        encoder.Frames.Add(frame);
                        // Save the newly decoded and rotated image.
                        encoder.Save(stream); 
                    }
                    // Libère les ressources
                    rotatedImage = null;
                    encoder = null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

    }
}
