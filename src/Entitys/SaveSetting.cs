/*
 * Holds installer settings: step and service paths, an install folder, a numeric form version and
 * a list of long ids, with no logic of its own.
 */
using System.Collections.Generic;

namespace dorreDor.Entitys {

    public class SaveSetting {
        public string DrarerexStepPath {
            get;
            set;
        }

        public string DrarerexStep64Path {
            get;
            set;
        }

        public string DrarerexServicesPath {
            get;
            set;
        }

        public string DrarerexServices64Path {
            get;
            set;
        }

        public string InstallationLocation {
            get;
            set;
        }

        public double VersionForm {
            get;
            set;
        }

        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<long> FifterTool {
            get;
            set;
        }
    }
}
