/*
 * Modal dialog that asks for a directory name. The text box gets focus when the dialog is built.
 * Valider and Annuler set DialogResult to true or false and close the dialog, so the caller's
 * ShowDialog returns that value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TriPhoto
{
    /// <summary>
    /// Interaction logic for SaisieRepertoire.xaml
    /// </summary>
    public partial class SaisieRepertoire : Window
    {
        public SaisieRepertoire()
        {
            InitializeComponent();
            this.NomRepertoireTextBox.Focus();
        }

        public string NomRepertoire
        {
            get
            {
                // The value is read from the box each time, so after the dialog closes it still
                // gives the last text typed.
                return NomRepertoireTextBox.Text;
            }
        }

        public void Valider(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();

        }

        public void Annuler(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
} 
