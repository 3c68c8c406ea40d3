/*
 * Keeps a photo-sorting session: image thumbnails move between four state panels (not classified,
 * to delete, to determine, keep), and each state is backed by an ImageDirectory. Selected images
 * are shown in a main Grid, either one at a time or side by side in compare mode, with a popup
 * Canvas for a large view. The same directory set is written to and read from an XML project file,
 * and Transfert hands it to each directory's own transfer. The panels and the grid are held in
 * shared fields that the setters must fill before Clear, LoadProject, AnalyseDirectory or
 * MoveImageInState run, because those methods use them without checks. Long operations report
 * through LoadBegin, LoadProgress and LoadEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Input;

namespace TriPhoto
{
    /// <summary>
    /// Holds one ImageDirectory for each of the to-determine, to-delete and not-classified states,
    /// plus a list of keep directories. One of those keep directories is the current one and
    /// receives every image moved to the keep state.
    /// </summary>
    sealed internal class ImageElementManager
    {
        /// <summary>
        /// The percentage runs from 0 to 100 and comes with a line of text. LoadProject,
        /// AnalyseDirectory and Transfert raise it between LoadBegin and LoadEnd.
        /// </summary>
        public delegate void LoadProgressEvent(int in_pourcent, string in_text);
        public delegate void LoadBeginEvent();
        public delegate void LoadEndEvent();
        /// <summary>
        /// Each event is raised only after a null check, so having no subscriber is allowed.
        /// </summary>
        public event LoadProgressEvent LoadProgress;
        public event LoadBeginEvent LoadBegin;
        public event LoadEndEvent LoadEnd;

        /// <summary>
        /// A_GARDER holds the IKeepTooltip resource while GARDER holds the Keep resource, so the
        /// two names differ. The constructor names its keep directory with GARDER, but Clear names
        /// its fresh one with A_GARDER, and LoadProject compares loaded names with both.
        /// </summary>
        private string A_GARDER = TriPhoto.Properties.Resources.IKeepTooltip;

        private string GARDER = TriPhoto.Properties.Resources.Keep;

        /// <summary>
        /// These resource strings name the fixed directories. LoadProject recognises a loaded
        /// directory only by an exact match with them.
        /// </summary>
        private string A_DETERMINER = TriPhoto.Properties.Resources.ToDetermine;
        private string A_SUPPRIMER = TriPhoto.Properties.Resources.ToDelete;
        private string NON_CLASSE = TriPhoto.Properties.Resources.NotClassified;

        /// <summary>
        /// Width given to ComputeMaxWidthFromWidth for thumbnails in the keep, to-delete and
        /// to-determine panels. The not-classified panel uses its own Width instead.
        /// </summary>
        private const int MAX_WIDTH = 100;

        /// <summary>
        /// Every child of these panels must be a Border whose Tag is its ImageElement, because
        /// GetInsertIndex and GetSelectElementOfChildren cast it that way.
        /// </summary>
        private Panel listImageNonClasser;
        private Panel listImageASupprimer;
        private Panel listImageADeterminer;
        private Panel listImageAGarder;
        /// <summary>
        /// Its children are the images' ViewImageBorder elements. Single mode keeps one child in
        /// cell 0,0, and compare mode adds cells as it needs them.
        /// </summary>
        private Grid principaleView;
        /// <summary>
        /// Holds at most one enlarged Image at a time; a double-click adds it or clears it.
        /// </summary>
        private Canvas popupView;

        private bool compareMode;

        /// <summary>
        /// Chooses how a full grid grows: false adds a column next, true adds a row. Unshow and
        /// Clear reset it to false.
        /// </summary>
        private bool rowOrColunm;

        /// <summary>
        /// The scanned source folder. It is copied into each directory's DirectoryBase, and a keep
        /// directory created later takes its value at that moment.
        /// </summary>
        private string directoryBase;
        /// <summary>
        /// Keep directories only. SaveProject writes them after the three fixed directories.
        /// </summary>
        private List<ImageDirectory> directoryList = new List<ImageDirectory>();
        /// <summary>
        /// The current keep directory. AddDirectory, SetDefaultDirectory and LoadProject reassign
        /// it. Moves to A_GARDER and removals from it use whichever directory it points to at that
        /// moment.
        /// </summary>
        private ImageDirectory imageAGarderDirectory;
        private ImageDirectory imageADeterminerDirectory;
        private ImageDirectory imageASupprimerDirectory;
        private ImageDirectory imageNonClasseDirectory;

        /// <summary>
        /// The panel and grid properties have setters only; the manager reads the fields directly.
        /// </summary>
        public Panel ListImageNonClasser
        {
            set
            {
                listImageNonClasser = value;
            }
        }

        public Panel ListImageASupprimer
        {
            set
            {
                listImageASupprimer = value;
            }
        }

        public Panel ListImageADeterminer
        {
            set
            {
                listImageADeterminer = value;
            }
        }

        public Panel ListImageAGarder
        {
            set
            {
                listImageAGarder = value;
            }
        }

        public Grid PrincipaleView
        {
            set
            {
                principaleView = value;
            }
        }

        public Canvas PopupView
        {
            get
            {
                return popupView;
            }
            set
            {
                popupView = value;
            }
        }

        /// <summary>
        /// Leaving compare mode calls Unshow, which cuts the grid back to its first image and to
        /// one row and one column.
        /// </summary>
        public bool CompareMode
        {
            get
            {
                return compareMode;
            }
            set
            {
                compareMode = value;
                if (!compareMode)
                {
                    this.Unshow();
                }
            }
        }

        /// <summary>
        /// Directory.GetFiles is run once per pattern, so AnalyseDirectory receives the files
        /// grouped by extension in this order.
        /// </summary>
        private static string[] listFileStringExtension = new string[] {"*.jpg", "*.tif", "*.png", "*.gif", "*.wdp"};

        /// <summary>
        /// Shared instance built when the type is initialised. The constructor touches no panel, so
        /// it can run before the panels are assigned.
        /// </summary>
        public static readonly ImageElementManager Manager = new ImageElementManager();

        /// <summary>
        /// Only the keep directory goes into directoryList. The three fixed directories are held
        /// apart, so code that loops over directoryList does not handle them twice. directoryBase
        /// is still null here and is set by AnalyseDirectory or LoadProject.
        /// </summary>
        public ImageElementManager()
        {
            imageAGarderDirectory = new ImageDirectory(GARDER);
            directoryList.Add(imageAGarderDirectory);
            imageADeterminerDirectory = new ImageDirectory(A_DETERMINER);
            imageASupprimerDirectory = new ImageDirectory(A_SUPPRIMER);
            imageNonClasseDirectory = new ImageDirectory(NON_CLASSE);
        }

        /// <summary>
        /// The new directory takes the current directoryBase, which is null before AnalyseDirectory
        /// or LoadProject sets it. It becomes the target for images moved to keep. No name check is
        /// made, and with two directories of the same name FindDirectory returns the earlier one.
        /// </summary>
        public void AddDirectory(string in_name)
        {
            ImageDirectory id = new ImageDirectory(in_name);
            id.DirectoryBase = directoryBase;
            directoryList.Add(id);
            imageAGarderDirectory = id;
        }

        /// <summary>
        /// Only directories in directoryList can be found, so the three fixed directories are never
        /// removed here. The images are reset to NON_CLASSE over a copy of the list, then the
        /// directory is emptied and dropped. imageAGarderDirectory is left unchanged; Clear follows
        /// this with AddDirectory, which replaces it.
        /// </summary>
        public bool RemDirectoy(string in_name)
        {
            ImageDirectory id = this.FindDirectory(in_name);
            if (id == null)
            {
                return false;
            }

            List<ImageElement> list = new List<ImageElement>(id.ImageElements);
            foreach (ImageElement elmt in list)
            {
                elmt.ImageState = ImageState.NON_CLASSE;
            }
            id.ImageElements.Clear();

            directoryList.Remove(id);

            return true;
        }

        /// <summary>
        /// Searches directoryList only and renames the first directory whose name matches. The new
        /// name is not checked against the other names.
        /// </summary>
        public bool RenomerDirectory(string in_name, string in_newName)
        {
            ImageDirectory id = this.FindDirectory(in_name);
            if (id == null)
            {
                return false;
            }

            id.Name = in_newName;

            return true;
        }

        /// <summary>
        /// Rebuilds the keep panel from the chosen directory's elements, in their stored order, and
        /// makes that directory the target of later keep moves. listImageAGarder must already be
        /// set.
        /// </summary>
        public bool SetDefaultDirectory(string in_name)
        {
            ImageDirectory id = this.FindDirectory(in_name);
            if (id == null)
            {
                return false;
            }
            imageAGarderDirectory = id;
            listImageAGarder.Children.Clear();
            foreach (ImageElement elmt in id.ImageElements)
            {
                listImageAGarder.Children.Add(elmt.Border);
            }

            return true;
        }

        /// <summary>
        /// Linear search with an exact string compare. It returns the first match, or null when
        /// nothing matches.
        /// </summary>
        private ImageDirectory FindDirectory(string in_name)
        {
            ImageDirectory id = null;
            foreach (ImageDirectory imageDir in directoryList)
            {
                if (imageDir.Name == in_name)
                {
                    id = imageDir;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Writes the three fixed directories first, then the keep directories. LoadProject sorts
        /// them by name, not by position. StreamWriter replaces an existing file, and its
        /// exceptions reach the caller; on success the result is true.
        /// </summary>
        public bool SaveProject(string in_filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<ImageDirectory>));
            using (TextWriter writer = new StreamWriter(in_filePath))
            {
                List<ImageDirectory> directoryToSerialized = new List<ImageDirectory>();
                directoryToSerialized.Add(imageADeterminerDirectory);
                directoryToSerialized.Add(imageASupprimerDirectory);
                directoryToSerialized.Add(imageNonClasseDirectory);
                directoryToSerialized.AddRange(directoryList);
                serializer.Serialize(writer, directoryToSerialized);
                writer.Close();
            }

            return true;
        }

        /// <summary>
        /// Clear runs first and creates a fresh default keep directory. directoryList.Clear below
        /// discards it again, so only directories from the file survive, unless the file holds no
        /// keep directory: then that fresh one is kept. in_newDirectory is only appended to,
        /// receiving the keep directory names other than GARDER, in the file's order.
        /// </summary>
        public bool LoadProject(string in_filePath, ref List<string> in_newDirectory)
        {
            double DirectoryNb = 0;
            double CurrentDirectoryNb = 0;
            int percent = 0;

            // Clear runs before LoadBegin, so listeners see the emptied panels before any progress
            // is reported.
            this.Clear();
            if (LoadBegin != null)
            {
                LoadBegin();
            }

            XmlSerializer deserializer = new XmlSerializer(typeof(List<ImageDirectory>));
            using (TextReader reader = new StreamReader(in_filePath))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                if (LoadProgress != null)
                {
                    LoadProgress(percent, "Chargement du fichier projet");
                }

                List<ImageDirectory> imageDirectoryList = deserializer.Deserialize(xmlReader) as List<ImageDirectory>;

                // This drops the default keep directory that Clear has just added. The block after
                // the loop restores it when the file has none.
                directoryList.Clear();

                DirectoryNb = imageDirectoryList.Count;

                foreach (ImageDirectory imageDir in imageDirectoryList)
                {
                    // The post-increment uses the count before the directory. Example: with 4
                    // directories the values are 0, 25, 50 and 75; the loop itself never reports
                    // 100.
                    percent = Convert.ToInt32(Math.Floor(CurrentDirectoryNb++ / DirectoryNb * 100));
                    if (LoadProgress != null)
                    {
                        LoadProgress(percent, string.Format("Chargement du repertoire {0}", imageDir.Name));
                    }

                    // Fixed directories are recognised by comparing names with the resource
                    // strings, not by their position in the file. A directory whose saved name
                    // differs from the current resource value lands in the custom branch. Each
                    // one becomes the directory of its state before it is reloaded, so that
                    // MoveImageInState files its images in it and in no other.
                    if (imageDir.Name == A_GARDER)
                    {
                        imageAGarderDirectory = imageDir;
                        imageDir.ReloadDirectory(ImageMouseUpCallBack, ImageState.A_GARDER);
                        imageAGarderDirectory.ComputeMaxWidthFromWidth(MAX_WIDTH);
                        directoryList.Add(imageAGarderDirectory);
                        in_newDirectory.Add(imageDir.Name);
                    }
                    else if (imageDir.Name == A_SUPPRIMER)
                    {
                        imageASupprimerDirectory = imageDir;
                        imageDir.ReloadDirectory(ImageMouseUpCallBack, ImageState.A_SUPPRIMER);
                        imageASupprimerDirectory.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    }
                    else if (imageDir.Name == A_DETERMINER)
                    {
                        imageADeterminerDirectory = imageDir;
                        imageDir.ReloadDirectory(ImageMouseUpCallBack, ImageState.NON_DETERMINE);
                        imageADeterminerDirectory.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    }
                    else if (imageDir.Name == NON_CLASSE)
                    {
                        imageNonClasseDirectory = imageDir;
                        imageDir.ReloadDirectory(ImageMouseUpCallBack, ImageState.NON_CLASSE);
                        // The not-classified directory is sized from its panel's Width, like
                        // thumbnails moved into that panel by MoveImageInState.
                        imageNonClasseDirectory.ComputeMaxWidthFromWidth(listImageNonClasser.Width);
                    }
                    else
                    {
                        imageAGarderDirectory = imageDir;
                        imageDir.ReloadDirectory(ImageMouseUpCallBack, ImageState.A_GARDER);
                        directoryList.Add(imageDir);
                        // In this branch the name already differs from A_GARDER, so the test only
                        // leaves a directory named GARDER, the constructor's default name, out of
                        // the names given back to the caller.
                        if (imageDir.Name != A_GARDER & imageDir.Name != GARDER)
                        {
                            in_newDirectory.Add(imageDir.Name);
                        }
                        imageDir.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    }
                }
                // The base folder is saved with every directory. The keep panel then shows the
                // last keep directory loaded alone, as SetDefaultDirectory does.
                directoryBase = imageASupprimerDirectory.DirectoryBase;
                // Without a keep directory in the file, kept images go to Clear's fresh one, which
                // is then saved, transferred and reported like a loaded one.
                if (directoryList.Count == 0)
                {
                    imageAGarderDirectory.DirectoryBase = directoryBase;
                    directoryList.Add(imageAGarderDirectory);
                    in_newDirectory.Add(imageAGarderDirectory.Name);
                }
                // directoryList is not empty at this point, so SetDefaultDirectory finds the name
                // and fills the keep panel.
                this.SetDefaultDirectory(imageAGarderDirectory.Name);
            }
            if (LoadEnd != null)
            {
                LoadEnd();
            }
            return true;
        }

        /// <summary>
        /// Scans row by row for the first cell that no child occupies. occupied becomes true when
        /// some child already sits in the cell. Returns false with -1,-1 when every cell is taken;
        /// ImageStack declares one row and one column, so the scan starts from a 1x1 grid.
        /// </summary>
        private bool GetFreeGridStore(out int out_row, out int out_colunm)
        {
            // A cell counts as occupied when any child's Grid row and column equal it. The loops
            // check every child, so the cost is rows times columns times children.
            int nbColunm = principaleView.ColumnDefinitions.Count;
            int nbRow = principaleView.RowDefinitions.Count;

            for (int i = 0; i < nbRow; i++)
            {
                for (int n = 0; n < nbColunm; n++)
                {
                    bool occupied = false;
                    foreach (UIElement ui in principaleView.Children)
                    {
                        int m = Grid.GetColumn(ui);
                        int p = Grid.GetRow(ui);
                        if (m == n && i == p)
                        {
                            occupied = true;
                        }
                    }
                    if (!occupied)
                    {
                        out_row = i;
                        out_colunm = n;
                        return true;
                    }
                }
            }
            out_row = -1;
            out_colunm = -1;
            return false;
        }

        /// <summary>
        /// When the grid is full, it adds a column and a row in turn. Example from a 1x1 grid with
        /// one image: the second image adds column 1 at cell 0,1. The third adds row 1 at cell 1,0.
        /// The fourth finds the free cell 1,1. The fifth adds column 2 at cell 0,2, and the sixth
        /// finds cell 1,2.
        /// </summary>
        private void GetNewGridStore(out int out_row, out int out_colunm)
        {
            if (!this.GetFreeGridStore(out out_row, out out_colunm))
            {
                if (!rowOrColunm)
                {
                    principaleView.ColumnDefinitions.Add(new ColumnDefinition());
                    out_row = 0;
                    out_colunm = principaleView.ColumnDefinitions.Count - 1;
                    rowOrColunm = true;
                }
                else
                {
                    principaleView.RowDefinitions.Add(new RowDefinition());
                    out_row = principaleView.RowDefinitions.Count - 1;
                    out_colunm = 0;
                    rowOrColunm = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first thumbnail whose DatePriseDeVue is later than the new
        /// image's, or the count when none is. An equal date goes after the existing ones. Example:
        /// with dates 1, 3 and 5, inserting 3 gives index 2. The panel stays in date order only if
        /// it already was.
        /// </summary>
        private int GetInsertIndex(ImageElement in_image)
        {
            int i = 0;

            foreach (Border b in listImageNonClasser.Children)
            {
                ImageElement elmt = (ImageElement)b.Tag;
                if (elmt.DatePriseDeVue > in_image.DatePriseDeVue)
                {
                    return i;
                }
                ++i;
            }

            return i;
        }

        /// <summary>
        /// Takes the image out of the panel and the directory of its current state, then puts it
        /// into those of in_state. It does not set in_image.ImageState itself. Moving to the same
        /// state removes the image and adds it again, at the front outside the not-classified
        /// panel.
        /// </summary>
        public void MoveImageInState(ImageElement in_image, ImageState in_state)
        {
            switch (in_image.ImageState)
            {
                case ImageState.A_SUPPRIMER:
                    listImageASupprimer.Children.Remove(in_image.Border);
                    imageASupprimerDirectory.RemImage(in_image);
                    break;
                case ImageState.NON_CLASSE:
                    listImageNonClasser.Children.Remove(in_image.Border);
                    imageNonClasseDirectory.RemImage(in_image);
                    break;
                case ImageState.NON_DETERMINE:
                    listImageADeterminer.Children.Remove(in_image.Border);
                    imageADeterminerDirectory.RemImage(in_image);
                    break;
                case ImageState.A_GARDER:
                    listImageAGarder.Children.Remove(in_image.Border);
                    imageAGarderDirectory.RemImage(in_image);
                    break;
                default:
                    break;
            }
            switch (in_state)
            {
                case ImageState.A_SUPPRIMER:
                    in_image.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    // Outside the not-classified panel, inserting at index 0 puts the most
                    // recently moved image first.
                    listImageASupprimer.Children.Insert(0, in_image.Border);
                    imageASupprimerDirectory.AddImage(in_image);
                    break;
                case ImageState.NON_CLASSE:
                    in_image.ComputeMaxWidthFromWidth(listImageNonClasser.Width);
                    listImageNonClasser.Children.Insert(this.GetInsertIndex(in_image), in_image.Border);
                    imageNonClasseDirectory.AddImage(in_image);
                    break;
                case ImageState.NON_DETERMINE:
                    in_image.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    listImageADeterminer.Children.Insert(0, in_image.Border);
                    imageADeterminerDirectory.AddImage(in_image);
                    break;
                case ImageState.A_GARDER:
                    in_image.ComputeMaxWidthFromWidth(MAX_WIDTH);
                    listImageAGarder.Children.Insert(0, in_image.Border);
                    imageAGarderDirectory.AddImage(in_image);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In compare mode a call toggles the image: a shown image is removed and its ViewImage set
        /// to null; any other image gets a cell. In single mode the image replaces child 0, the
        /// previous image is deselected and its ViewImage cleared, and an image already shown is
        /// left as it is.
        /// </summary>
        public void Show(ImageElement in_image)
        {
            if (CompareMode)
            {
                int row;
                int colunm;
                if (!principaleView.Children.Contains(in_image.ViewImageBorder))
                {
                    // The cell is chosen before the border is added. Its default row and column of
                    // 0 would otherwise mark cell 0,0 as taken by the border itself.
                    this.GetNewGridStore(out row, out colunm);
                    principaleView.Children.Add(in_image.ViewImageBorder);
                    in_image.ViewImage.MouseLeftButtonDown += ViewImage_MouseLeftButtonDown;
                    Grid.SetColumn(in_image.ViewImageBorder, colunm);
                    Grid.SetRow(in_image.ViewImageBorder, row);
                }
                else
                {
                    principaleView.Children.Remove(in_image.ViewImageBorder);
                    in_image.ViewImage = null;
                }
            }
            else
            {
                if (!principaleView.Children.Contains(in_image.ViewImageBorder))
                {
                    if (principaleView.Children.Count > 0)
                    {
                        (((Border)principaleView.Children[0]).Tag as ImageElement).Select = false;
                        (((Border)principaleView.Children[0]).Tag as ImageElement).ViewImage = null;
                        principaleView.Children.RemoveAt(0);
                        principaleView.Children.Insert(0, in_image.ViewImageBorder);
                    }
                    else
                    {
                        principaleView.Children.Add(in_image.ViewImageBorder);
                    }
                    in_image.ViewImage.MouseLeftButtonDown += ViewImage_MouseLeftButtonDown;
                    Grid.SetColumn(in_image.ViewImageBorder, 0);
                    Grid.SetRow(in_image.ViewImageBorder, 0);
                }
            }
        }

        /// <summary>
        /// With exactly one image in the grid, that image is returned whatever its SelectViewImage.
        /// Otherwise each border's Image child is read through its Tag and filtered by
        /// SelectViewImage. An empty grid gives an empty list.
        /// </summary>
        public List<ImageElement> GetSelectedImage()
        {
            List<ImageElement> imageSelected = new List<ImageElement>();

            if (principaleView.Children.Count == 1)
            {
                imageSelected.Add((principaleView.Children[0] as Border).Tag as ImageElement);
            }
            else
            {
                foreach (Border b in principaleView.Children)
                {
                    ImageElement elmt = (b.Child as Image).Tag as ImageElement;
                    if (elmt.SelectViewImage)
                    {
                        imageSelected.Add(elmt);
                    }
                }
            }
            return imageSelected;
        }

        /// <summary>
        /// With one image in the grid, that image is returned. Otherwise the selected thumbnails
        /// are gathered from the not-classified, to-delete, to-determine and keep panels, in that
        /// order. The keep panel shows only the current keep directory.
        /// </summary>
        public List<ImageElement> GetSelectedImagette()
        {
            List<ImageElement> elmSelected = null;

            if (principaleView.Children.Count == 1)
            {
                elmSelected = new List<ImageElement>();
                elmSelected.Add((principaleView.Children[0] as Border).Tag as ImageElement);
            }
            else
            {
                elmSelected = GetSelectElementOfChildren(listImageNonClasser.Children);
                elmSelected.AddRange(GetSelectElementOfChildren(listImageASupprimer.Children));
                elmSelected.AddRange(GetSelectElementOfChildren(listImageADeterminer.Children));
                elmSelected.AddRange(GetSelectElementOfChildren(listImageAGarder.Children));
            }

            return elmSelected;
        }

        /// <summary>
        /// Every child must be a Border tagged with its ImageElement. The Select flag decides
        /// whether it is included.
        /// </summary>
        public List<ImageElement> GetSelectElementOfChildren(UIElementCollection in_children)
        {
            List<ImageElement> imageSelected = new List<ImageElement>();

            foreach (Border b in in_children)
            {
                ImageElement elmt = b.Tag as ImageElement;
                if (elmt.Select)
                {
                    imageSelected.Add(elmt);
                }
            }
            return imageSelected;
        }

        /// <summary>
        /// WPF raises this handler with ClickCount 1 and then 2 on a double-click, so a
        /// double-click also toggles SelectViewImage once before the popup opens or closes. The
        /// popup is sized to the actual size of the Border that holds the main grid.
        /// </summary>
        private void ViewImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (popupView.Children.Count == 0)
                {
                    Image viewPopup = new Image();
                    Image view = sender as Image;
                    viewPopup.Source = view.Source;
                    viewPopup.Width = (principaleView.Parent as Border).ActualWidth;
                    viewPopup.Height = (principaleView.Parent as Border).ActualHeight;
                    viewPopup.MouseLeftButtonDown += PopupImage_MouseLeftButtonDown;
                    popupView.Children.Add(viewPopup);
                }
                else
                    popupView.Children.Clear();
            }
            if (e.ClickCount == 1)
            {
                ImageElement elmt = (sender as Image).Tag as ImageElement;

                if (elmt.SelectViewImage)
                {
                    elmt.SelectViewImage = false;
                }
                else
                {
                    elmt.SelectViewImage = true;
                }
            }
        }

        /// <summary>
        /// A double-click on the popup Image finds popupView not empty, since the popup is its
        /// child, so the popup is cleared.
        /// </summary>
        private void PopupImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (popupView.Children.Count == 0)
                {
                    Image viewPopup = new Image();
                    Image view = sender as Image;
                    viewPopup.Source = view.Source;
                    viewPopup.Width = principaleView.ActualWidth;
                    viewPopup.Height = principaleView.ActualHeight;
                    viewPopup.MouseLeftButtonDown += ViewImage_MouseLeftButtonDown;
                    popupView.Children.Add(viewPopup);
                }
                else
                    popupView.Children.Clear();
            }
        }

        /// <summary>
        /// Keeps child 0 together with the first row and column; the other images are deselected
        /// and their ViewImage cleared. Example: a 2x2 grid holding four images becomes 1x1 holding
        /// the first image.
        /// </summary>
        public void Unshow()
        {
            for (int i = 1; i < principaleView.Children.Count; i++)
            {
                (((Border)principaleView.Children[i]).Tag as ImageElement).Select = false;
                (((Border)principaleView.Children[i]).Tag as ImageElement).ViewImage = null;
            }
            if (principaleView.Children.Count > 1)
            {
                principaleView.Children.RemoveRange(1, principaleView.Children.Count - 1);
            }
            if (principaleView.ColumnDefinitions.Count > 1)
            {
                principaleView.ColumnDefinitions.RemoveRange(1, principaleView.ColumnDefinitions.Count - 1);
            }
            if (principaleView.RowDefinitions.Count > 1)
            {
                principaleView.RowDefinitions.RemoveRange(1, principaleView.RowDefinitions.Count - 1);
            }
            rowOrColunm = false;
        }

        /// <summary>
        /// directoryList is copied first because RemDirectoy removes from it while the loop runs.
        /// AddDirectory then creates the default keep directory, and the fixed three directories
        /// are emptied, so that Apply copies nothing of the cleared project.
        /// </summary>
        public void Clear()
        {
            ImageDirectory[] dlist = new ImageDirectory[directoryList.Count];
            directoryList.CopyTo(dlist);
            foreach (ImageDirectory id in dlist)
            {
                this.RemDirectoy(id.Name);
            }
            // The fresh keep directory is named with A_GARDER, unlike the constructor's, which
            // uses GARDER.
            this.AddDirectory(A_GARDER);
            listImageNonClasser.Children.Clear();
            listImageASupprimer.Children.Clear();
            listImageADeterminer.Children.Clear();
            listImageAGarder.Children.Clear();		
            imageADeterminerDirectory.ImageElements.Clear();
            imageASupprimerDirectory.ImageElements.Clear();
            imageNonClasseDirectory.ImageElements.Clear();
            // Unlike Unshow, this also removes child 0, so the grid is left with no image.
            principaleView.Children.Clear();
            if (principaleView.ColumnDefinitions.Count > 1)
            {
                principaleView.ColumnDefinitions.RemoveRange(1, principaleView.ColumnDefinitions.Count - 1);
            }
            if (principaleView.RowDefinitions.Count > 1)
            {
                principaleView.RowDefinitions.RemoveRange(1, principaleView.RowDefinitions.Count - 1);
            }
            rowOrColunm = false;
        }

        /// <summary>
        /// Toggles the thumbnail's Select flag, then lets Show place or toggle the large view as
        /// the current mode decides.
        /// </summary>
        public void Select(ImageElement in_image)
        {
            if (in_image.Select)
            {
                in_image.Select = false;
            }
            else
            {
                in_image.Select = true;
            }

            this.Show(in_image);
        }

        /// <summary>
        /// Clears SelectViewImage on the grid images that GetSelectedImage returns; the thumbnails'
        /// Select flags are left alone.
        /// </summary>
        public void UnSelectAll()
        {
            List<ImageElement> imageSelected = this.GetSelectedImage();
            foreach (ImageElement elmt in imageSelected)
            {
                elmt.SelectViewImage = false;
            }
        }

        /// <summary>
        /// Directory.GetFiles searches only the top folder. Each file gets an ImageElement in the
        /// NON_CLASSE state, with a hand cursor and mouse handlers. Progress is i out of the file
        /// count, rounded by Convert.ToInt32: 3 files give 33, 67 and 100. An empty folder reports
        /// no progress and divides by nothing.
        /// </summary>
        public void AnalyseDirectory(string in_filePath)
        {
            if (LoadBegin != null)
            {
                LoadBegin();
            }

            List<string> listFileString = new List<string>();

            foreach (string extension in listFileStringExtension)
            {
                listFileString.AddRange(Directory.GetFiles(in_filePath, extension));
            }

            int listFileStringCount = listFileString.Count;
            int i = 0;
            foreach (string name in listFileString)
            {
                i++;
                ImageElement ie = new ImageElement(name);
                ie.Cursor = System.Windows.Input.Cursors.Hand;
                ie.ImageState = ImageState.NON_CLASSE;
                if (LoadProgress != null)
                {
                    LoadProgress(Convert.ToInt32((double)i / listFileStringCount * 100), name);
                }
                ie.MouseUp += ImageMouseUpCallBack;
                ie.MouseWheel += ImageMouseWheelCallBack;
            }

            // Sets the base on the current keep, to-determine and to-delete directories, then on
            // every keep directory. The not-classified directory's base is left as it was.
            directoryBase = in_filePath;
            imageAGarderDirectory.DirectoryBase = directoryBase;
            imageADeterminerDirectory.DirectoryBase = directoryBase;
            imageASupprimerDirectory.DirectoryBase = directoryBase;

            foreach (ImageDirectory id in directoryList)
            {
                id.DirectoryBase = directoryBase;
            }

            if (LoadEnd != null)
            {
                LoadEnd();
            }
        }

        private void ImageMouseWheelCallBack(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Totals are counted before any copy so each progress tick can become a percentage. Order
        /// is to-determine, to-delete, then directoryList; unclassified images are not transferred.
        /// An exception stops the remaining directories and is shown, and LoadEnd is raised
        /// either way.
        /// </summary>
        public void Transfert(bool in_applyRotation)
        {
            try
            {
                // The total is fixed before copying starts, and _currentCopyProgress is reset, so
                // each call reports from 0.
                this.ComputeNbImageInDirectory();
                _currentCopyProgress = 0;
                if (this.LoadBegin != null)
                {
                    this.LoadBegin();
                }
                // The handler is attached only while that directory transfers and is removed right
                // after, so no directory keeps it between calls.
                this.imageADeterminerDirectory.CopieProgress += CopieProgress;
                this.imageADeterminerDirectory.Transfert(in_applyRotation);
                this.imageADeterminerDirectory.CopieProgress -= CopieProgress;

                this.imageASupprimerDirectory.CopieProgress += CopieProgress;
                this.imageASupprimerDirectory.Transfert(in_applyRotation);
                this.imageASupprimerDirectory.CopieProgress -= CopieProgress;
                foreach (ImageDirectory id in directoryList)
                {
                    id.CopieProgress += CopieProgress;
                    id.Transfert(in_applyRotation);
                    id.CopieProgress -= CopieProgress;
                }
            }
            catch (Exception ex)
            {
                // The directory that threw keeps no progress handler for the next transfer.
                this.imageADeterminerDirectory.CopieProgress -= CopieProgress;
                this.imageASupprimerDirectory.CopieProgress -= CopieProgress;
                foreach (ImageDirectory id in directoryList)
                {
                    id.CopieProgress -= CopieProgress;
                }
                MessageBox.Show(String.Format("{0} : {1}", TriPhoto.Properties.Resources.TransfertError, ex.Message));
            }
            finally
            {
                if (this.LoadEnd != null)
                {
                    this.LoadEnd();
                }
            }
        }

        /// <summary>
        /// Adds up NbImageInDirectory over the same directories, in the same order, that Transfert
        /// copies. Not-classified images are left out of the total, as they are left out of the
        /// transfer.
        /// </summary>
        private void ComputeNbImageInDirectory()
        {
            _nbImageInDirectories = this.imageADeterminerDirectory.NbImageInDirectory;
            _nbImageInDirectories += this.imageASupprimerDirectory.NbImageInDirectory;
            foreach (ImageDirectory id in directoryList)
            {
                _nbImageInDirectories += id.NbImageInDirectory;
            }
        }

        int _nbImageInDirectories;

        int _currentCopyProgress;

        /// <summary>
        /// Each call counts one image. Example: with 40 images in total, the tenth call reports
        /// floor(10 / 40 * 100) = 25.
        /// </summary>
        private void CopieProgress(string in_text)
        {
            ++_currentCopyProgress;
            if (LoadProgress != null)
            {
                int percent = Convert.ToInt32(Math.Floor((double)_currentCopyProgress / _nbImageInDirectories * 100));
                LoadProgress(percent, in_text);
            }
        }

        /// <summary>
        /// A single left click toggles selection through Select. A single right click opens a
        /// non-modal ExifMetaData window, owned by the main window, showing the image's EXIF
        /// metadata. Every other click is ignored.
        /// </summary>
        private void ImageMouseUpCallBack(object sender, MouseButtonEventArgs e)
        {
            if ((e.ClickCount == 1) && (e.ChangedButton == MouseButton.Left)) // Sélection mono image
            {
                this.Select(sender as ImageElement);
                return;
            }
            if ((e.ClickCount == 1) && (e.ChangedButton == MouseButton.Right))
            {
                ExifMetaData emd = new ExifMetaData();
                emd.ImageExifMetadata = (sender as ImageElement).ImageExifMetadata;
                emd.Owner = App.Current.MainWindow;
                emd.Show();
                return;
            }
        }
    }
}
