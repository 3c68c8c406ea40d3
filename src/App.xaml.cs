/*
 * Starts the WPF application: Main builds the App, points its startup window at the relative
 * TriPhoto.xaml resource, then runs it on an STA thread.
 */
namespace TriPhoto {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media.Animation;

    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("TriPhoto.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main() {
            App app = new App();
            // StartupUri has to be set before Run, which loads that window at startup.
            app.InitializeComponent();
            // Run blocks until the application shuts down.
            app.Run();
        }
    }
}
