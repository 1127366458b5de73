/*
 * Builds the main window and makes the injected AppState the data context for its bindings.
 */
using System.Windows;

namespace FensaRex.Client.Launcher.Presentation
{
    public partial class MainWindow : Window
    {
        public MainWindow(AppState appState)
        {
            InitializeComponent();
            DataContext = appState;
        }
    }
}
