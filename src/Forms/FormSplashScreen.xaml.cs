/*
 * Runs the updater's splash sequence and leaves its outcome in Program.StopProcess. Loading clears
 * leftovers from earlier runs and aborts while any Revit process is open. Otherwise a background
 * worker animates the progress bar, then the update archive downloads to the user's Temp folder
 * and is extracted under the plugin's Temp folder. The same worker animates again while installed
 * products are collected, and its final completion decides success by whether the expected
 * extracted folder exists. Completion handlers are swapped on the one worker to move from step to
 * step.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using dorreDor.Entitys;
using System.Diagnostics;
using System.Linq;
using dorreDor.Helpers;

namespace dorreDor.Forms
{
    public partial class FormSplashScreen : Window
    {
        /// <summary>
        /// Reused for both animation passes: DoWork is attached once, and a different completion
        /// handler is attached for each pass.
        /// </summary>
        BackgroundWorker worker;
        public FormSplashScreen()
        {
            InitializeComponent();
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string userTemp = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Temp";
            string filePath = Path.Combine(userTemp, "DRAREREX_ToolsBIM.zip");
            // Removing the old archive and extraction folder matters because the download handler
            // extracts only when the Temp folder is missing. A leftover folder would skip
            // extraction.
            if (File.Exists(filePath)) File.Delete(filePath);
            string filePathLocad = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\ApplicationPlugins\DRAREREX_ToolsBIM\Temp";
            DirectoryInfo diTemp = new DirectoryInfo(filePathLocad);
            if (diTemp.Exists)
            {
                Directory.Delete(filePathLocad, true);
            }

            var assembly = Assembly.GetExecutingAssembly();
            var description = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false).OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
            var title = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).OfType<AssemblyTitleAttribute>().FirstOrDefault();
            var company = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).OfType<AssemblyCompanyAttribute>().FirstOrDefault();
            var copyright = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false).OfType<AssemblyCopyrightAttribute>().FirstOrDefault();
            var trademark = assembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), false).OfType<AssemblyTrademarkAttribute>().FirstOrDefault();
            var culture = assembly.GetCustomAttributes(typeof(NeutralResourcesLanguageAttribute), false).OfType<NeutralResourcesLanguageAttribute>().FirstOrDefault();
            var product = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false).OfType<AssemblyProductAttribute>().FirstOrDefault();
            var frameworkName = assembly.GetCustomAttributes(typeof(System.Runtime.Versioning.TargetFrameworkAttribute), false).OfType<System.Runtime.Versioning.TargetFrameworkAttribute>().FirstOrDefault();

            txtBytes.Visibility = Visibility.Hidden;
            txtBottomLeft.Text = "Версия программы: " + assembly.GetName().Version;
            txtBottomRight.Text = copyright.Copyright;
            txtProgressSetup.Text = "Инициализация приложения";
            ProgressSetup.Value = 0;
            ProgressSetup.Maximum = 50;
            // Compares the lower-cased process name for an exact match with "revit". The first
            // match hides the window, flags the stop and closes without starting any work.
            foreach (var proc in Process.GetProcesses())
            {
                if (proc.ProcessName.ToLower().Equals("revit"))
                {
                    this.Hide();
                    System.Windows.MessageBox.Show("Запущен Revit необходимо закрыть все процессы revit и попробовать обновить еще раз.", "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Program.StopProcess = true;
                    this.Close();
                    return;
                }
            }
            worker.RunWorkerAsync();
            // The completion is raised through the UI thread's dispatcher, so attaching right
            // after the start still receives it.
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching prevents the second worker run from starting another download.
            worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
            txtProgressSetup.Text = "Проверка обновлений";
            txtBytes.Text = "Байт скачено: 0";
            ProgressSetup.Value = 0;
            // Value is set to the raw received byte count, so the bar fills against this fixed
            // byte total.
            ProgressSetup.Maximum = 2271545;
            WebDownload();
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Initialize();
        }
            
        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);
        /// <summary>
        /// Runs on the worker thread and marshals each SetValue to the UI through
        /// Dispatcher.Invoke. The bar steps from 1 to 50 to match Maximum 50, and the sleeps add up
        /// to 0+1+…+49 = 1225 ms.
        /// </summary>
        private void Initialize()
        {
            UpdateProgressBarDelegate updPbDelegate = new UpdateProgressBarDelegate(ProgressSetup.SetValue);
            double i = 0;
            for (int j = 0; j < 50; j++)
            {
                System.Threading.Thread.Sleep(j);
                Dispatcher.Invoke(updPbDelegate, new object[] { RangeBase.ValueProperty, ++i });
            }
        }

        /// <summary>
        /// WebClient raises this on the thread that started the download, so the controls can be
        /// touched directly.
        /// </summary>
        private void ProgressProcesChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
            this.txtBytes.Visibility = Visibility.Visible;
            ProgressSetup.Value = e.BytesReceived;
            this.txtBytes.Text = "Байт скачено: " + e.BytesReceived;
        }
        public void WebDownload() {
            System.Net.WebClient web = new System.Net.WebClient();
            ProgressSetup.Value = 0;
            web.DownloadProgressChanged += ProgressProcesChanged;
            web.DownloadFileCompleted += WebDownload_DownloadFileCompleted;
            string userTemp = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Temp";
            string filePath = Path.Combine(userTemp, "DRAREREX_ToolsBIM.zip");
            web.DownloadFileAsync(new Uri(dorreDor.Properties.Resources.UriUpdates), filePath);
        }
        /// <summary>
        /// Success is judged by extraction: a missing or damaged archive makes ExtractToDirectory
        /// throw, and the catch reports the server as unavailable, flags the stop and closes.
        /// </summary>
        private void WebDownload_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            System.Net.WebClient web = sender as System.Net.WebClient;
            System.Threading.Thread.Sleep(500);
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\ApplicationPlugins\DRAREREX_ToolsBIM\Temp";
            DirectoryInfo diTemp = new DirectoryInfo(filePath);
            // Extraction happens only when the folder does not exist yet. Window_Loaded deleted it
            // beforehand.
            if (!diTemp.Exists) {
                diTemp.Create();
                string userTemp = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Temp";
                string objfile = Path.Combine(userTemp, "DRAREREX_ToolsBIM.zip");
                try {
                    ZipFile.ExtractToDirectory(objfile, filePath);
                    Program.StopProcess = false;
                    web.CancelAsync();
                    web.Dispose();

                } catch {
                    this.Hide();
                    System.Windows.MessageBox.Show("Сервер обновления недоступен, попробуйте позже.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    Program.StopProcess = true;
                    web.CancelAsync();
                    web.Dispose();
                    
                    Close();
                    return;
                }
            }

            this.txtBytes.Visibility = Visibility.Hidden;
            ProgressSetup.Value = 0;
            ProgressSetup.Maximum = 50;
            txtProgressSetup.Text = "Поиск установленного ПО";
            // Starts the second animation pass; the product scan below then runs on the UI thread
            // while the worker sleeps.
            worker.RunWorkerAsync();
            worker.RunWorkerCompleted += Worker_RunWorkerCompletedClose;

            SettindgSetup.GetInstance().AutodesProducts = Util.GetAutodesProducts();
            filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\ApplicationPlugins\DRAREREX_ToolsBIM";
            SettindgSetup.GetInstance().InstallationLocation = filePath;
        }
        private void Worker_RunWorkerCompletedClose(object sender, RunWorkerCompletedEventArgs e)
        {
            // Overrides any earlier result. The update counts as ready only when the archive
            // produced an ITV_ToolsBIM folder inside Temp.
            worker.Dispose();
            string defpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\ApplicationPlugins\DRAREREX_ToolsBIM\Temp";
            DirectoryInfo di = new DirectoryInfo(defpath+ @"\ITV_ToolsBIM");
            if(di.Exists)
            {
                Program.StopProcess = false;
            }
            else
            {
                Program.StopProcess = true;
            }
            
            this.Close();

        }
    }
}
