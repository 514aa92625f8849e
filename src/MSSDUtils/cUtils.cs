/*
 * Wraps the WPF MessageBox to show a modal message with one OK button and an information or
 * warning icon.
 */
using System.Windows;

namespace MSSDUtils
{
    public static class cUtils
    {
        public static void ShowInfo(string sMensagem, string sTitulo)
        {
            MessageBox.Show(sMensagem, sTitulo, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowWarning(string sMensagem, string sTitulo)
        {
            MessageBox.Show(sMensagem, sTitulo, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
