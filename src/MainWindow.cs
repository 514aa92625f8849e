/*
 * Defines the main WPF window: it declares two native critical-section functions, keeps layout
 * heights, a timer and a termination flag as window state, and on construction loads its XAML and
 * then starts its process routine.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Driver_GALDERO_V40
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Inicialização Variaveis
        /// <summary>
        /// Resolved from the GlobalCriticalSection library on first call; the section name is
        /// passed as a pointer, so callers must marshal it into unmanaged memory.
        /// </summary>
        [DllImport("GlobalCriticalSection")]
        static extern int MyEnterCriticalSection(IntPtr CriticalSectionName);
        [DllImport("GlobalCriticalSection")]
        static extern int MyLeaveCriticalSection(Int32 CriticalSectionHandle);

        string sLogStamp;
        string sLogError;
        double HeightInicial;
        double HeightForcarIntegracao;
        double HeightMain;
        double HeightAPI;
        double HeightPathAPI;
        double HeightBDSistema;
        double HeightGrid2;
        double HeightSendys;
        GridLength gl1 = new GridLength();
        /// <summary>
        /// Its Tick handlers run on the UI thread.
        /// </summary>
        System.Windows.Threading.DispatcherTimer tClock1 = new System.Windows.Threading.DispatcherTimer();
        public bool TerminarProcesso = true;

        #endregion

        #region Inicialização
        public MainWindow()
        {
            // Runs first so XAML-named controls exist before pStartProcess.
            InitializeComponent();

            //Inicialização Processo
            this.pStartProcess();
        }

        #endregion
    }
}
