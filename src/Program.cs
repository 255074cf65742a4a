/*
 * Runs a WPF application on the splash screen and, after it closes, returns exit code 1 when
 * StopProcess is set, otherwise 0.
 */
using System;
using System.Windows;
using dorreDor.Forms;

namespace dorreDor
{
    static class Program
    {
        #region Fields
        public static bool StopProcess;
        #endregion

        #region Main
        [STAThread]
        static int Main()
        {
            Application application = new Application();
            application.Run(new FormSplashScreen());
            return StopProcess ? 1 : 0;
        }
        #endregion
    }
}
