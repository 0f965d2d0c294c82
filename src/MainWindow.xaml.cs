using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace TouchScreenFirmwareUpdateTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Versions of the bundled updater programs, Resources.TSUpdate and Resources.BootCodeUpdater.
        /// </summary>
        static readonly byte[] UPDATE_FIRM_VER = { 0x05, 0x02, 0x01, 0x00 };
        static readonly byte[] UPDATE_BOOT_VER = { 0x10, 0x03, 0x00, 0x00 };

        const string BOOT_CODE_UPDATER_FILE = "BootCodeUpdater.exe";
        const string TS_UPDATE_FILE = "TSUpdate.exe";
        const int EXIT_CODE_SUCCESS = 0;

        private TouchVersionManager touchVersionManager;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The checks run once the window is shown, not in the constructor: when App finds another
        /// copy running, it has already asked the program to shut down as the window is made.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!new CheckUsbConnect().CheckUsbEnable())
            {
                MessageBox.Show(Properties.Resources.EnableUSBPort, Properties.Resources.Note);
                Close();
                return;
            }

            touchVersionManager = new TouchVersionManager(UPDATE_FIRM_VER, UPDATE_BOOT_VER);
            UpdateFirmVerRun.Text = touchVersionManager.UpdateFirmVerStr;
            UpdateBootVerRun.Text = touchVersionManager.UpdateBootVerStr;
            if (touchVersionManager.IsTouchVerGet)
            {
                CurrentFirmVerRun.Text = touchVersionManager.CurrentFirmVerStr;
                CurrentBootVerRun.Text = touchVersionManager.CurrentBootVerStr;
            }
            else
            {
                // Start stays enabled: the manager then answers Newer, so the update is offered.
                MessageBox.Show(Properties.Resources.FailedGetVer, Properties.Resources.Note);
            }
        }

        private async void StartButton_Click(object sender, RoutedEventArgs e)
        {
            string question;
            switch (touchVersionManager.CompFirmBootVersion())
            {
                case VerCheckResult.Same:
                    question = Properties.Resources.ConfirmSameUpdate;
                    break;
                case VerCheckResult.Older:
                    question = Properties.Resources.ConfirmOldUpdate;
                    break;
                default:
                    question = Properties.Resources.ConfirmUpdate;
                    break;
            }
            if (MessageBox.Show(question, Properties.Resources.Note, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            StartButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            StatusText.Text = Properties.Resources.NowUpdating;

            // The update takes up to 20 minutes, so it runs off the UI thread and the window keeps
            // drawing. The firmware updater runs only after the boot code updater succeeded.
            var isSuccess = await Task.Run(() => RunUpdater(BOOT_CODE_UPDATER_FILE, Properties.Resources.BootCodeUpdater)
                                                && RunUpdater(TS_UPDATE_FILE, Properties.Resources.TSUpdate));

            StatusText.Text = Properties.Resources.UpdateFWFinished;
            MessageBox.Show(isSuccess ? Properties.Resources.Success : Properties.Resources.Fail, Properties.Resources.Note);
            CancelButton.IsEnabled = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes the updater program to the temp folder, runs it and waits for it to exit.
        /// </summary>
        private static bool RunUpdater(string fileName, byte[] program)
        {
            var path = Path.Combine(Path.GetTempPath(), fileName);
            try
            {
                File.WriteAllBytes(path, program);
                using (var process = Process.Start(path))
                {
                    process.WaitForExit();
                    return EXIT_CODE_SUCCESS == process.ExitCode;
                }
            }
            catch (Exception)
            {
                // A program that can't be written or started counts as a failed update.
                return false;
            }
        }
    }
}
