#region *** Nameespaces ***
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Input;
#endregion

namespace TriPhoto
{
    /// <summary>
    /// Représente un répertoire d'images ainsi que les image qu'il contient.
    /// </summary>
    public sealed class ImageDirectory
    {
        #region *** Private members ***
        private string _name = string.Empty;
        private List<ImageElement> _elements = new List<ImageElement>();
        private string _directoryBase = string.Empty;
        private List<String> _fileList = new List<string>();
        public delegate void CopieProgressEvent (string in_text);
        #endregion

        #region *** Events members ***
        /// <summary>
        /// The public event forwards to this private delegate so that Transfert can test it for
        /// null and invoke it.
        /// </summary>
        event CopieProgressEvent copieProgress;
        /// <summary>
        /// Evenement permettant de mettre à jour la barre de progression
        /// </summary>
        public event CopieProgressEvent CopieProgress
        {
            add { copieProgress += value; }
            remove { copieProgress -= value; }
        }
        #endregion

        #region *** Public members ***
        #region *** Constructeur ***
        public ImageDirectory()
        {
            _name = "";
        }
        public ImageDirectory(string name)
        {
            _name = name;
        }
        #endregion

        /// <summary>
        /// Récupère le nom de la source de l'image
        /// </summary>
        public string Name { get { return this._name; } set { this._name = value; } }

        /// <summary>
        /// Récupère la liste des éléments image
        /// </summary>
        [XmlIgnore]
        public List<ImageElement> ImageElements { get { return _elements; } }

        /// <summary>
        /// Répertoire de base pour la création des sous répertoires
        /// </summary>
        public string DirectoryBase { get { return _directoryBase; } set { _directoryBase = value; } }

        /// <summary>
        /// Liste des fichiers images
        /// </summary>
        public List<string> FileList
        {
            get
            {
                if (_fileList == null)
                    _fileList = new List<string>();
                // il faut récolter les fichiers, en refaisant la liste à chaque lecture
                _fileList.Clear();
                if (_elements.Count != 0)
                {
                    foreach (ImageElement l_elem in _elements)
                    {
                        _fileList.Add(l_elem.Uri.OriginalString);
                    }
                }
                return _fileList;
            }
            set
            {
                // The elements built here are added to any already present.
                _fileList = value;
                // il faut recréer les éléments image
                foreach (string l_file in _fileList)
                {
                    _elements.Add(new ImageElement(l_file));
                }
            }
        }

        /// <summary>
        /// Recharge le répertoire
        /// </summary>
        /// <param name="l_mouseUpCallBack"></param>
        /// <param name="in_imageState"></param>
        public void ReloadDirectory(MouseButtonEventHandler l_mouseUpCallBack, ImageState in_imageState)
        {
            // Every element is recreated from the stored paths, so rotation, grey mode and
            // selection are lost. Setting the state has the manager add the element to the
            // directory of that state, which LoadProject makes this one first.
            _elements.Clear();
            foreach (string l_full in _fileList)
            {
                ImageElement l_vignette = new ImageElement(l_full);
                // A new element starts in the default state. Because the setter returns early on
                // an equal value, the manager is not called when in_imageState is that default.
                l_vignette.ImageState = in_imageState;
                l_vignette.Cursor = Cursors.Hand;
                l_vignette.MouseUp += l_mouseUpCallBack;
            }
        }
        /// <summary>
        /// redimensionne les images en suivant la largeur
        /// </summary>
        /// <param name="in_width"></param>
        public void ComputeMaxWidthFromWidth(double in_width)
        {
            foreach (ImageElement l_elem in _elements)
            {
                l_elem.ComputeMaxWidthFromWidth(in_width);
            }
        }

        /// <summary>
        /// Retourne le nombre d'images dans le répertoire
        /// </summary>
        [XmlIgnore]
        public int NbImageInDirectory { get { return _elements.Count; } }

        /// <summary>
        /// Rajoute une image à la liste.
        /// </summary>
        public void AddImage(ImageElement in_image)
        {
            _elements.Add(in_image);
        }

        /// <summary>
        /// Enlève l'image à la liste si elle existe.
        /// </summary>
        public bool RemImage(ImageElement in_image)
        {
            return _elements.Remove(in_image);
        }

        /// <summary>
        /// Effectue le transfert de toutes les images dans le bon répertoire
        /// </summary>
        /// <param name="in_applyRotation"></param>
        /// <returns></returns>
        public bool Transfert(bool in_applyRotation)
        {
            string l_fullNewDir = string.Format(@"{0}\{1}", _directoryBase, _name);
            try
            {
                // The target folder is deleted with all its content first, including files that do
                // not come from this group.
                ReinitDirectory(l_fullNewDir);
                // An empty group leaves no folder behind.
                if ((!Directory.Exists(l_fullNewDir)) && (_elements.Count > 0))
                {
                    Directory.CreateDirectory(l_fullNewDir);
                }

                foreach (ImageElement l_img in _elements)
                {
                    // Envoie l'avancement
                    if (copieProgress != null)
                        copieProgress.Invoke(String.Format("{0} {1}", TriPhoto.Properties.Resources.CopyImage, l_img.Uri.OriginalString));
                    // A failed image is reported and the loop goes on. Any other exception stops
                    // the remaining copies.
                    if (!l_img.CopieTo(l_fullNewDir, in_applyRotation))
                    {
                        MessageBox.Show(String.Format("{0} : {1}",TriPhoto.Properties.Resources.CopyError, l_img.Uri.OriginalString));
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format("{0} : {1}", TriPhoto.Properties.Resources.TransfertError, l_fullNewDir)); 
            }
            // The result is always true. Failures are only shown through message boxes.
            return true;
        }

        /// <summary>
        /// supprime le répertoire complétement
        /// </summary>
        /// <param name="in_directory"></param>
        /// <returns></returns>
        private bool ReinitDirectory(string in_directory)
        {
            if (Directory.Exists(in_directory))
            {
                // on efface tout ce qu'il y a dedans.
                Directory.Delete(in_directory, true);
            }
            return true;
        }
        #endregion
    }
}
