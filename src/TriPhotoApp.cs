/*
 * Main window of a picture-sorting tool. It hands its panels to the shared
 * ImageElementManager.Manager, then turns buttons, keys and drag-and-drop into state changes on
 * ImageElement objects. Dropping pictures or pressing a sorting button sets ImageState to
 * A_GARDER, A_SUPPRIMER, NON_DETERMINE or back to NON_CLASSE. The manager's load events drive a
 * progress bar. Each directory gets a menu button whose Tag, tooltip and context-menu items carry
 * its full name. The current directory is mirrored in the title and JeGardeLabel, and later
 * handlers compare against the label to recognise it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TriPhoto.Properties;
using MessageBox = System.Windows.MessageBox;


namespace TriPhoto
{
    public partial class TriPhotoApp : System.Windows.Window
    {
        /// <summary>
        /// Last folder picked in ChooseDirectory. It is empty until then and is only written there.
        /// </summary>
        private string m_filePaths = "";

        /// <summary>
        /// Constructeur principal de la fenetre
        /// </summary>
        public TriPhotoApp()
        {
            InitializeComponent();
#region Variable du manager

            // This runs after InitializeComponent, because the panels handed to the manager here
            // are created by it.
            ImageElementManager.Manager.ListImageNonClasser = ImageListStack;
            ImageElementManager.Manager.ListImageADeterminer = ImageListADeterminer;
            ImageElementManager.Manager.ListImageASupprimer = ImageListASupprimer;
            ImageElementManager.Manager.ListImageAGarder = ImageListAGarder;

            ImageElementManager.Manager.PrincipaleView = ImageStack;
            ImageElementManager.Manager.PopupView = ImagePopupCanvas;

            // The handlers are attached once. LoadBegin shows the bar, LoadProgress fills it and
            // LoadEnd hides it again.
            ImageElementManager.Manager.LoadProgress += new ImageElementManager.LoadProgressEvent(this.LoadProgress);
            ImageElementManager.Manager.LoadBegin += new ImageElementManager.LoadBeginEvent(this.Manager_LoadBegin);
            ImageElementManager.Manager.LoadEnd += new ImageElementManager.LoadEndEvent(this.Manager_LoadEnd);
            #endregion
            #region Association des Drops (Drop quand un element est attraper)

            // Each list's border maps to one target state in the handlers below. ImageStackBorder
            // instead shows the dropped pictures.
            this.ImageListBorderASupprimer.Drop += new DragEventHandler(this.ImageListBorderASupprimer_Drop);
            this.ImageListBorderADeterminer.Drop += new DragEventHandler(this.ImageListBorderADeterminer_Drop);
            this.ImageListBorderAGarder.Drop += new DragEventHandler(this.ImageListBorderAGarder_Drop);
            this.ImageStackBorder.Drop += new DragEventHandler(this.ImageStackBorder_Drop);
            this.ImageListStackBorder.Drop += new DragEventHandler(this.ImageListStackBorder_Drop);

            #endregion

            // The start-up directory goes through the same path as one the user adds, so the
            // window opens with one directory that is already the manager's default and has its
            // button.
            this.AjoutRepertoire(Properties.Resources.IKeepTooltip);

            // Both handlers listen to KeyUp. A key released in the scroll viewer also bubbles up
            // to the window unless it is marked handled. The two handlers react to different keys,
            // so they never both act on one key.
            ImageListScrollViewer.KeyUp += new KeyEventHandler(ImageListScrollViewer_KeyUp);
            this.KeyUp += new KeyEventHandler(TriPhotoApp_KeyUp);

        }

        /// <summary>
        /// Moves the selection one step in the unsorted list, starting from the position of the
        /// first selected picture. Example: with 5 pictures and the third one selected, ind is 2.
        /// Down selects index 3 and Up selects index 1. At index 4, Down does nothing because 5
        /// &gt; 5 is false.
        /// </summary>
        void ImageListScrollViewer_KeyUp(object sender, KeyEventArgs e){
            int ind = -1;

            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();
            if (imgList.Count > 0)
            {
                // With nothing selected, ind stays -1, so Down selects the first picture and Up
                // does nothing. A selected picture that is not in this list also gives -1.
                ind = ImageListStack.Children.IndexOf(imgList[0].Border);
            }

            switch (e.Key)
            {
                case Key.Down:
                    if (ImageListStack.Children.Count > ind + 1)
                    {
                        ImageElementManager.Manager.Select((this.ImageListStack.Children[ind + 1] as Border).Tag as ImageElement);
                    }
                    break;
                case Key.Up:
                    if (ind - 1 >= 0)
                    {
                        ImageElementManager.Manager.Select((this.ImageListStack.Children[ind - 1] as Border).Tag as ImageElement);
                    }
                    break;
            }

        }

        /// <summary>
        /// L turns the selection counter-clockwise and R turns it clockwise. These calls reuse the
        /// button handlers with null event args, which those handlers never read.
        /// </summary>
        void TriPhotoApp_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.L)
            {
                this.RotateUnClockWise(this, null);
            }
            if (e.Key == Key.R)
            {
                this.RotateClockWise(this, null);
            }
        }


        /// <summary>
        /// Uses the Windows Forms folder dialog. On Cancel nothing changes; on OK the path is kept
        /// and handed to the manager for analysis.
        /// </summary>
        public void ChooseDirectory(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();

            if(fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_filePaths = fd.SelectedPath;

                ImageElementManager.Manager.AnalyseDirectory(m_filePaths);               
            }         
        }
                   
        public void ExitApplication(object sender, RoutedEventArgs e)
        {
            // The window closes only on Yes; No leaves it open.
            if (MessageBox.Show(Properties.Resources.ExitQuestion, Properties.Resources.QuitTooltip, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Acts on each picture GetSelectedImage returns, whichever list it sits in. An empty
        /// selection does nothing.
        /// </summary>
        public void ColorChange(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            foreach (ImageElement img in imgList)
            {
                img.ChangeColorMode();
            }
        }

        /// <summary>
        /// Each selected picture turns on its own, one quarter step per call through
        /// RotateClockWise on the element.
        /// </summary>
        public void RotateClockWise(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            foreach (ImageElement img in imgList)
            {
                img.RotateClockWise();
            }        		
        }

        public void RotateUnClockWise(object sender, System.Windows.RoutedEventArgs e)
        {
            
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            foreach (ImageElement img in imgList)
            {
                img.RotateUnClockWise();
            }        
        
        }

        /// <summary>
        /// Copies the toggle's checked state into the manager's compare mode.
        /// </summary>
        public void CompareMode(object sender, System.Windows.RoutedEventArgs e)
        {
            ImageElementManager.Manager.CompareMode = (bool)this.CompareButton.IsChecked;
        }

        /// <summary>
        /// Called by the manager with a percentage for the bar and the path of the current file for
        /// the label. DoEvents processes the pending window messages, so the new values can repaint
        /// before control goes back to the loader.
        /// </summary>
        public void LoadProgress(int in_pourcent,string in_filePath)
        {
            this.LoadProgressBar.Value = in_pourcent;
            this.LoadFileName.Content = in_filePath;
            System.Windows.Forms.Application.DoEvents();

            
        }

        void Manager_LoadEnd()
        {
            // Hidden rather than Collapsed, so the layout keeps the space of both controls between
            // loads.
            this.LoadProgressBar.Visibility = Visibility.Hidden ;
            this.LoadFileName.Visibility = Visibility.Hidden ;
        }

        void Manager_LoadBegin()
        {
            this.LoadProgressBar.Visibility = Visibility.Visible;
            this.LoadFileName.Visibility = Visibility.Visible;
        }

        void ImageListBorderASupprimer_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // The dragged data is stored under the DataFormats.Locale key as a List<ImageElement>.
            // The "as" cast turns any other payload into null, which ChangeStateOfImageList
            // ignores.
            this.ChangeStateOfImageList( e.Data.GetData(DataFormats.Locale) as List<ImageElement>,ImageState.A_SUPPRIMER);            
        }
      
        void ImageListStackBorder_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Dropping on the unsorted list takes pictures back as NON_CLASSE.
            this.ChangeStateOfImageList(e.Data.GetData(DataFormats.Locale) as List<ImageElement>, ImageState.NON_CLASSE);
        }
        void ImageStackBorder_Drop(object sender, System.Windows.DragEventArgs e)
        {
            List<ImageElement> imgList = e.Data.GetData(DataFormats.Locale) as List<ImageElement>;

            // A single picture is shown unless it was dropped on itself. Several pictures switch
            // compare mode on first, through its toggle, so that all of them are shown together.
            // Anything else, such as files from the desktop, gives no list and is ignored.
            if (imgList == null)
            {
                return;
            }
            if (imgList.Count == 1)
            {
                if (e.Source != imgList[0].ViewImage)
                {
                    ImageElementManager.Manager.Show(imgList[0]);
                }
            }
            else if (imgList.Count > 1)
            {
                this.CompareButton.IsChecked = true;

                foreach (ImageElement img in imgList)
                {
                    ImageElementManager.Manager.Show(img);
                }
            }

        }
        void ImageListBorderAGarder_Drop(object sender, System.Windows.DragEventArgs e)
        {
            this.ChangeStateOfImageList(e.Data.GetData(DataFormats.Locale) as List<ImageElement>, ImageState.A_GARDER);
        }
        void ImageListBorderADeterminer_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // The undecided list's border maps to NON_DETERMINE.
            this.ChangeStateOfImageList(e.Data.GetData(DataFormats.Locale) as List<ImageElement>, ImageState.NON_DETERMINE);
        }
        /// <summary>
        /// Shared by the four list drop handlers. It sets one state on every dropped picture in
        /// drop order, and pictures already in that state are simply set again.
        /// </summary>
        private void ChangeStateOfImageList(List<ImageElement> in_imageList,ImageState in_state)
        {
            // Un depot qui n'est pas une liste d'images, des fichiers du bureau par exemple, est
            // ignore.
            if (in_imageList == null)
            {
                return;
            }
            foreach (ImageElement elt in in_imageList)
            {
                elt.ImageState = in_state;
            }
        }
        #region Fonction de boutons
        /// <summary>
        /// Marks the selection A_GARDER, then moves the selection on. Example: with the picture at
        /// index 1 of 4 shown alone, once it leaves the list, the one that was at 2 sits at 1 and
        /// is selected. Had it been at index 3, the test 3 &lt; 3 fails and the selection is
        /// cleared. With nothing selected, selectionIndex stays 0, so when one picture is shown the
        /// first unsorted picture gets selected.
        /// </summary>
        public void JeGarde(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            int selectionIndex = 0;

            if (imgList.Count > 0)
            {
                selectionIndex = ImageListStack.Children.IndexOf(imgList[0].Border);
            }

            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.A_GARDER;
            }

            // The index is read before the state change, so the picture that then sits at that
            // position becomes the new selection. This only happens when exactly one picture is
            // shown; otherwise, or when the picture was not in the list (-1) or was its last one,
            // the selection is cleared.
            if (selectionIndex != -1 && this.ImageStack.Children.Count == 1 && selectionIndex < ImageListStack.Children.Count)
            {
                ImageElementManager.Manager.Select((ImageListStack.Children[selectionIndex] as Border).Tag as ImageElement);
            }
            else
            {
                ImageElementManager.Manager.UnSelectAll();
            }       
        }

        /// <summary>
        /// Sends the pictures selected inside the keep list back to NON_CLASSE. When none there is
        /// selected, the last picture of that list is set back instead, so a click with no
        /// selection still undoes one picture from the end.
        /// </summary>
        public void JeGardePlus(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectElementOfChildren(ImageListAGarder.Children);
            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.NON_CLASSE;
            }
            if (imgList.Count == 0 && ImageListAGarder.Children.Count > 0)
            {
                ((ImageListAGarder.Children[ImageListAGarder.Children.Count - 1] as Border).Tag as ImageElement).ImageState = ImageState.NON_CLASSE;
            }
            
        }


        /// <summary>
        /// Same steps and selection rules as JeGarde, but with A_SUPPRIMER.
        /// </summary>
        public void JeSupprime(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            int selectionIndex = 0;

            if (imgList.Count > 0)
            {
                selectionIndex = ImageListStack.Children.IndexOf(imgList[0].Border);
            }

            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.A_SUPPRIMER;
            }
            if ((selectionIndex != -1 && this.ImageStack.Children.Count == 1) && selectionIndex < ImageListStack.Children.Count)
            {
                ImageElementManager.Manager.Select((ImageListStack.Children[selectionIndex] as Border).Tag as ImageElement);
            }
            else
            {
                ImageElementManager.Manager.UnSelectAll();
            }
        }

        /// <summary>
        /// Same as JeGardePlus, applied to the delete list.
        /// </summary>
        public void JeSupprimePlus(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectElementOfChildren(ImageListASupprimer.Children);
            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.NON_CLASSE;
            }
            if (imgList.Count == 0 && ImageListASupprimer.Children.Count > 0)
            {
                ((ImageListASupprimer.Children[ImageListASupprimer.Children.Count - 1] as Border).Tag as ImageElement).ImageState = ImageState.NON_CLASSE;
            }
        }

        /// <summary>
        /// Same steps and selection rules as JeGarde, but with NON_DETERMINE.
        /// </summary>
        public void JeSaisPas(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectedImage();

            int selectionIndex = 0;

            if (imgList.Count > 0)
            {
                selectionIndex = ImageListStack.Children.IndexOf(imgList[0].Border);
            }

            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.NON_DETERMINE;
            }
            if ((selectionIndex != -1 && this.ImageStack.Children.Count == 1) && selectionIndex < ImageListStack.Children.Count)
            {
                ImageElementManager.Manager.Select((ImageListStack.Children[selectionIndex] as Border).Tag as ImageElement);
            }
            else
            {
                ImageElementManager.Manager.UnSelectAll();
            }
        }

        /// <summary>
        /// Same as JeGardePlus, applied to the undecided list.
        /// </summary>
        public void JeSaisPasPlus(object sender, RoutedEventArgs e)
        {
            List<ImageElement> imgList = ImageElementManager.Manager.GetSelectElementOfChildren(ImageListADeterminer.Children);
            foreach (ImageElement elt in imgList)
            {
                elt.ImageState = ImageState.NON_CLASSE;
            }
            if (imgList.Count == 0 && ImageListADeterminer.Children.Count > 0)
            {
                ((ImageListADeterminer.Children[ImageListADeterminer.Children.Count - 1] as Border).Tag as ImageElement).ImageState = ImageState.NON_CLASSE;
            }
        }
        #endregion
        #region Gestion des menus de reperoires
        /// <summary>
        /// Asks for a name in SaisieRepertoire. ShowDialog returns false on Annuler and also when
        /// the dialog is closed any other way, so only Valider goes on. An empty name is passed on
        /// as it is.
        /// </summary>
        public void AjoutRepertoire(object sender, RoutedEventArgs e)
        {
            SaisieRepertoire saisieDialog = new SaisieRepertoire();
            
            
            // Processus de l'ouverture de fenêtre :
            if ( saisieDialog.ShowDialog() == false )
            {
             
               return;
            }
            this.AjoutRepertoire(saisieDialog.NomRepertoire);
      
        }
        /// <summary>
        /// Registers the name with the manager, makes it the default, then adds its button. Because
        /// the button step also sets the title and label, the new directory becomes the current one
        /// everywhere.
        /// </summary>
        private void AjoutRepertoire(string in_nomRep)
        {
            ImageElementManager.Manager.AddDirectory(in_nomRep);
            ImageElementManager.Manager.SetDefaultDirectory(in_nomRep);

            this.CreateBoutonNewDirectory(in_nomRep);
        }

        /// <summary>
        /// Builds the menu button for one directory. Its Tag, tooltip and both menu items hold the
        /// full name, while the caption keeps only the first 8 characters: "Anniversaire" shows
        /// "Annivers" and "Noel" stays "Noel". The ContextMenu's Tag points back at the button so
        /// the menu handlers can reach it from a clicked item. BoutonsRepertoire uses the
        /// ContextMenu to tell directory buttons apart from the other buttons of the panel.
        /// </summary>
        private void CreateBoutonNewDirectory(string in_nomRep)
        {
            Button newButtonMenu = new Button();

            newButtonMenu.Background = Brushes.WhiteSmoke;
            int fin = (in_nomRep.Length < 8) ? in_nomRep.Length : 8;
            newButtonMenu.Content = in_nomRep.Substring(0, fin);
            newButtonMenu.FontSize = 18.0;
            newButtonMenu.FontWeight = System.Windows.FontWeights.UltraBold;

            newButtonMenu.Click += new RoutedEventHandler(SetRepertoireCourrant);
            newButtonMenu.Height = 50.0;
            newButtonMenu.Tag = in_nomRep;
            newButtonMenu.ToolTip = in_nomRep;

            newButtonMenu.ContextMenu = new ContextMenu();
            newButtonMenu.ContextMenu.Tag = newButtonMenu;

            MenuItem ren = new MenuItem();
            ren.Header = "Renommer";
            ren.Tag = in_nomRep;
            ren.Click += new RoutedEventHandler(this.RenItemMenu_Click);
            newButtonMenu.ContextMenu.Items.Add(ren);

            MenuItem supp = new MenuItem();
            supp.Header = "Supprimer";
            supp.Tag = in_nomRep;
            supp.Click += new RoutedEventHandler(this.SuppItemMenu_Click);
            newButtonMenu.ContextMenu.Items.Add(supp);

            this.menuWrapPanel.Children.Add(newButtonMenu);
            // Every button created sets the title and label, so when several are created in a row,
            // the last one ends up as the current one shown.
            this.Title = "TriPhoto (" + in_nomRep + ")";
            this.JeGardeLabel.Content = in_nomRep;
        }

        /// <summary>
        /// Removes one directory from the manager and its button from the menu. item.Parent is the
        /// ContextMenu holding the item, and that menu's Tag is the button set in
        /// CreateBoutonNewDirectory.
        /// </summary>
        private void SuppItemMenu_Click(object sender,RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            ImageElementManager.Manager.RemDirectoy(item.Tag as string);


            ContextMenu cm = item.Parent as ContextMenu;

            this.menuWrapPanel.Children.Remove(cm.Tag as Button);

            // Quand le repertoire supprime est le courant, le dernier bouton restant devient le
            // courant, ou le repertoire par defaut est recree s'il n'en reste aucun.
            if (this.JeGardeLabel.Content as string == item.Tag as string)
            {
                List<Button> boutons = this.BoutonsRepertoire();
                if (boutons.Count > 0)
                {
                    // SetRepertoireCourrant reads only the sender, so null args are enough here.
                    this.SetRepertoireCourrant(boutons[boutons.Count - 1], null);
                }
                else
                {
                    // Goes through the full path, so the default name is added to the manager and
                    // made default, not only given a button.
                    this.AjoutRepertoire(Properties.Resources.IKeepTooltip);
                }
            }
        }

        /// <summary>
        /// Les boutons des repertoires sont ceux du menu qui portent un ContextMenu, dans leur
        /// ordre.
        /// </summary>
        private List<Button> BoutonsRepertoire()
        {
            List<Button> boutons = new List<Button>();
            foreach (UIElement elmt in this.menuWrapPanel.Children)
            {
                Button btn = elmt as Button;
                if (btn != null && btn.ContextMenu != null)
                {
                    boutons.Add(btn);
                }
            }
            return boutons;
        }

        /// <summary>
        /// Retire du menu les boutons des repertoires, avant que Nouveau ou Ouvrir ne les recree.
        /// </summary>
        private void RetireBoutonsRepertoire()
        {
            // The list is built before anything is removed, so the panel's children are not
            // changed while they are being enumerated.
            foreach (Button btn in this.BoutonsRepertoire())
            {
                this.menuWrapPanel.Children.Remove(btn);
            }
        }

        /// <summary>
        /// Renames a directory after Valider. Every place that holds the old name is then
        /// rewritten: the title and label when it is current, both menu items' Tags, and the
        /// button's caption, Tag and tooltip.
        /// </summary>
        private void RenItemMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            SaisieRepertoire saisieDialog = new SaisieRepertoire();            

            // Processus de l'ouverture de fenêtre :
            if (saisieDialog.ShowDialog() == false)
            {
                return;
            }           

            // The old name is still in item.Tag here, so the manager must be called before the Tag
            // is overwritten below.
            ImageElementManager.Manager.RenomerDirectory(item.Tag as string, saisieDialog.NomRepertoire);
            // Le titre et le label suivent le nouveau nom quand le repertoire renomme est le
            // courant, comme dans SetRepertoireCourrant.
            if (this.JeGardeLabel.Content as string == item.Tag as string)
            {
                this.Title = "TriPhoto (" + saisieDialog.NomRepertoire + ")";
                this.JeGardeLabel.Content = saisieDialog.NomRepertoire;
            }


            item.Tag = saisieDialog.NomRepertoire;

            ContextMenu cm = item.Parent as ContextMenu;
            

            // The clicked item was updated just above. This loop updates the other item, so a
            // later Supprimer or Renommer uses the new name.
            foreach (MenuItem i in cm.Items)
            {
                if(i != item)
                    i.Tag = saisieDialog.NomRepertoire;
            }
            Button btn = cm.Tag as Button;
            // Same 8-character cut as in CreateBoutonNewDirectory, so the caption matches one
            // built from scratch.
            int fin = (saisieDialog.NomRepertoire.Length < 8) ? saisieDialog.NomRepertoire.Length : 8;
            btn.Content = saisieDialog.NomRepertoire.Substring(0, fin);
            btn.Tag = saisieDialog.NomRepertoire;

            btn.ToolTip = saisieDialog.NomRepertoire;


        }


        /// <summary>
        /// Called by a directory button's Click and directly from SuppItemMenu_Click. The button's
        /// Tag carries the full name, not its shortened caption.
        /// </summary>
        public void SetRepertoireCourrant(object sender, RoutedEventArgs e)
        {
            Button monButton = sender as Button;
            ImageElementManager.Manager.SetDefaultDirectory( monButton.Tag as string);
            this.Title = "TriPhoto (" + monButton.Tag + ")";
            this.JeGardeLabel.Content = monButton.Tag;
        }
        #endregion

        public void Appliquer(object sender, RoutedEventArgs e)
        {
            // Yes calls Transfert(true) and No calls Transfert(false). Cancel, which the box also
            // returns when it is closed, transfers nothing.
            MessageBoxResult result = MessageBox.Show(Properties.Resources.SaveRotationAndBlackWhite, Properties.Resources.SaveOption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    ImageElementManager.Manager.Transfert(true);					
                    break;
                case MessageBoxResult.No:
                    ImageElementManager.Manager.Transfert(false);																	
                    break;
                case MessageBoxResult.Cancel:
                default:
                    break;

            }

			
        }

        public void Open(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loads a .prj project chosen in the Windows Forms dialog. RestoreDirectory puts the
            // process's current directory back after the dialog closes.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            // Set filter for file extension
            dlg.Filter = "prj files (*.prj)|*.prj";
            dlg.RestoreDirectory = true;

            List<string> listOfDirectory = new List<string>();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // LoadProject fills listOfDirectory. If the dialog is cancelled the list stays
                // empty and no button is created. Each keep directory of the file is reported,
                // so the buttons below are those of the file alone.
                this.RetireBoutonsRepertoire();
                ImageElementManager.Manager.LoadProject(dlg.FileName, ref listOfDirectory);

            }

            // Buttons are created in list order, and only the last name of the list becomes the
            // title and label.
            if (listOfDirectory.Count >= 1)
            {
                foreach (string str in listOfDirectory)
                {
                    this.CreateBoutonNewDirectory(str);
                }
                this.Title = "TriPhoto (" + listOfDirectory[listOfDirectory.Count - 1] + ")";
                this.JeGardeLabel.Content = listOfDirectory[listOfDirectory.Count - 1];
            }			
        }

        public void New(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the Windows Forms MessageBox. Here the default name only gets a button;
            // AddDirectory and SetDefaultDirectory are not called for it.
            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.CreateNew, Properties.Resources.NewProject, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                // The manager is cleared only on an explicit Yes. Clear creates the default
                // directory, whose button replaces those of the dropped directories.
                ImageElementManager.Manager.Clear();
                this.RetireBoutonsRepertoire();
                this.CreateBoutonNewDirectory(Properties.Resources.IKeepTooltip);
            
            }
			
        }

        public void Save(object sender, System.Windows.RoutedEventArgs e)
        {
             // Saves through the manager to the chosen .prj path. Cancel writes nothing, and the
             // directory buttons are left as they are.
             System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

            // Set filter for file extension
            dlg.Filter = "prj files (*.prj)|*.prj";
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImageElementManager.Manager.SaveProject(dlg.FileName);
            }			
        }
    }
}
