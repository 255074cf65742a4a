/*
 * Holds one process-wide, lazily created object through which forms share the product lists and
 * the install location. The splash screen fills AutodesProducts and InstallationLocation. The
 * collections stay null until someone assigns them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace dorreDor.Entitys
{
    class SettindgSetup
    {
        #region Initialize Singleton
        static SettindgSetup _instance;
        #endregion

        #region Constructor
        private SettindgSetup()
        {
        }
        #endregion
        #region Get Instance
        /// <summary>
        /// The first call creates the object, and every later call returns that same object.
        /// </summary>
        public static SettindgSetup GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SettindgSetup();
            }
            return _instance;
        }
        #endregion

        #region Plugins list
        public ObservableCollection<ToolsProduct> ToolsProducts { get; set; }

        public ObservableCollection<AutodesProduct> AutodesProducts { get; set; }

        public Dictionary<string, ObservableCollection<ToolsProduct>> DicToolsProducts { get; set; }
        #endregion

        public string InstallationLocation { get; set; }
    }
}
