/*
 * Builds one shared object per process that holds installation-level paths and identity, created
 * on first access to appData. The constructor first picks a data root under the working directory
 * and a shared folder under the common documents folder, then creates the shared folder tree. It
 * then loads the installation record through fileIO, replaces a missing or invalid date stamp,
 * labId or export path, and writes the record back only when something was replaced. After that,
 * the static id methods build base-36 strings from the labId and from counters that wait until the
 * current second or millisecond differs from the last one issued. Setting statusMessage raises
 * PropertyChanged so that bound views can refresh.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace DorveDor
{
    /// <summary>
    /// Holds the same fields that readAppInstallationData reads, fills in and hands back to fileIO
    /// when it rewrites the installation record.
    /// </summary>
    public class installationData
    {
        public DateTime modified { get; set; }
        public string modifiedBy { get; set; }

        public DateTime written { get; set; }
        public string writtenBy { get; set; }

        public DateTime lastBackup { get; set; }
        public string labId { get; set; }
        public string installationDateStamp { get; set; }
        public string allUsersExportPath { get; set; }

        /// <summary>
        /// The string fields start empty rather than null, so the IsNullOrWhiteSpace checks in
        /// readAppInstallationData treat them as missing. written and lastBackup keep
        /// DateTime.MinValue.
        /// </summary>
        public installationData()
        {
            modified = DateTime.Now;
            modifiedBy = "system";

            labId = string.Empty;
            installationDateStamp = string.Empty;
            allUsersExportPath = string.Empty;
        }
    }


    /// <summary>
    /// AppInstance corresponds to an installation of the app, in which multiple users and hardware instruments
    /// can be configured.
    /// 
    /// The variable allUsersExportPath stores the folder path to the shared export folder.
    /// 
    /// </summary>
    public sealed class appInstance : INotifyPropertyChanged
    {
        /// <summary>
        /// The field is volatile so that the double-checked read in appData does not see a
        /// reference to a half-built instance.
        /// </summary>
        private static volatile appInstance _singleton;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// These hold the last values the two counters returned. Starting at 0 means the first call
        /// only waits if the counter itself reads 0.
        /// </summary>
        private int lastPrecisionCounter { get; set; }
        private int lastTimeStampCounter { get; set; }

        private string _statusMessage { get; set; }

        public string labId { get; set; }
        public DateTime installTimeStamp { get; set; }
        public string dataRootPath { get; set; }

        public string allUsersDataPath { get; set; }
        public string allUsersExportPath { get; set; }

        public string statusMessage
        {
            get
            {
                return _statusMessage;
            }

            set
            {
                // The event is raised only on a real change, so assigning the same message twice
                // notifies once.
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    NotifyPropertyChanged("statusMessage");
                }
            }
        }


        //==================================================================================


        private appInstance()
        {
            // The order is required. The paths must exist before the folders are checked, and
            // readAppInstallationData reads and writes under allUsersDataPath.
            getPathData_fromEnvironment();
            validateAllUsersDataPaths();
            readAppInstallationData();

            lastPrecisionCounter = 0;
            lastTimeStampCounter = 0;
        }


        /// <summary>
        /// Thread-Safe method. 
        /// </summary>
        public static appInstance appData
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops a
                // thread that waited on the lock from building a second instance.
                if (_singleton == null)
                {
                    lock (_lockObj)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new appInstance();
                        }
                    }
                }

                return _singleton;
            }
        }
        //==================================================================================


        #region Extended Identifier Methods

        /// <summary>
        /// Contains the labId followed by whole seconds
        /// </summary>
        /// <returns></returns>
        public static string getLongId_attachedToInstall()
        {
            // The result is the labId (six characters when read from the file) followed by the
            // seconds counter. Because that counter waits for a new second, two calls made in the
            // same second give different ids, with the second call delayed.
            return appInstance.appData.labId + appInstance.appData.getTimeStampBase36Id();
        }


        /// <summary>
        /// Contains whole seconds
        /// </summary>
        /// <returns></returns>
        public static string getShortId_uniqueToSecond()
        {
            return appInstance.appData.getTimeStampBase36Id();
        }


        /// <summary>
        /// This id does not wait for a new second. Its time part comes straight from the clock, and
        /// uniqueness rests on the millisecond-of-day counter that follows it.
        /// </summary>
        public static string getLongId_uniqueToMillisecond()
        {
            return utilities.timeStampToBase36(utilities.dateTimeToTimeStamp(DateTime.Now, 2015)) + appInstance.appData.getPrecisionBase36Id();
        }
        #endregion



        #region Private Methods

        private void getPathData_fromEnvironment()
        {
            //decide where to put the userData folder
            dataRootPath = Path.Combine(Environment.CurrentDirectory, "dataFiles");

            var p = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            // This gives <CommonDocuments>\LeadCare Reports\All Users, which is the base for the
            // folder checks and for the installation file.
            allUsersDataPath = Path.Combine(p, "LeadCare Reports", "All Users");
        }


        /// <summary>
        /// Checks five folders, parents first: All Users, AppData, AppData\backup, Records and
        /// Records\backup. Each one is created if it is absent. Success is also reported through
        /// log_exception with a null exception. Any exception ends the remaining checks and is
        /// logged once.
        /// </summary>
        private void validateAllUsersDataPaths()
        {
            var logMsg = "appData.validateAllUsersDataPaths : ";

            string s = string.Empty;

            try
            {
                string p;

                p = allUsersDataPath;
                if (!Directory.Exists(p))
                {
                    if (Directory.CreateDirectory(p).Exists)
                        s = "Public data path created : \"" + p + "\".";
                    else
                        s = "Unable to create Public data path : \"" + p + "\".";

                    logging.log_exception(logMsg + s, null);
                }

                p = Path.Combine(allUsersDataPath, "AppData");
                if (!Directory.Exists(p))
                {
                    if (Directory.CreateDirectory(p).Exists)
                        s = "Public AppData folder created : \"" + p + "\".";
                    else
                        s = "Unable to create Public AppData folder : \"" + p + "\".";

                    logging.log_exception(logMsg + s, null);
                }

                p = Path.Combine(allUsersDataPath, "AppData", "backup");
                if (!Directory.Exists(p))
                {
                    if (Directory.CreateDirectory(p).Exists)
                        s = "Public AppData backup folder created : \"" + p + "\".";
                    else
                        s = "Unable to create Public AppData backup folder : \"" + p + "\".";

                    logging.log_exception(logMsg + s, null);
                }


                p = Path.Combine(allUsersDataPath, "Records");
                if (!Directory.Exists(p))
                {
                    if (Directory.CreateDirectory(p).Exists)
                        s = "All Users Records folder created : \"" + p + "\".";
                    else
                        s = "Unable to create All Users Records folder : \"" + p + "\".";

                    logging.log_exception(logMsg + s, null);
                }

                p = Path.Combine(allUsersDataPath, "Records", "backup");
                if (!Directory.Exists(p))
                {
                    if (Directory.CreateDirectory(p).Exists)
                        s = "All Users Records backup folder created : \"" + p + "\".";
                    else
                        s = "Unable to create All Users Records backup folder : \"" + p + "\".";

                    logging.log_exception(logMsg + s, null);
                }
            }
            catch (Exception ex)
            {
                s = "Error validating All Users file paths.";
                logging.log_exception(logMsg + s, ex);
            }
        }


        private void readAppInstallationData()
        {
            var logMsg = "appData.readAppInstallationData : ";
            var s = string.Empty;


            var dataChanged = false;

            var installationDateStampString = string.Empty;
            var labId = string.Empty;
            var exportPath = string.Empty;

            bool parseResult = false;
            var dateTimeNow = DateTime.Now;
            var tempInstallTimeStamp = DateTime.Now;

            // A blank date stamp or labId causes a second read with the flag set to true.
            // dataChanged is then set, so the record is written back even if everything below
            // parses.
            var fileData = fileIO.readInstallationData_fromFile(allUsersDataPath, false);
            if (string.IsNullOrWhiteSpace(fileData.installationDateStamp) || string.IsNullOrWhiteSpace(fileData.labId))
            {
                fileData = fileIO.readInstallationData_fromFile(allUsersDataPath, true);
                dataChanged = true;
            }

            try
            {
                installationDateStampString = fileData.installationDateStamp;
                if (!string.IsNullOrWhiteSpace(installationDateStampString))
                {

                    // The stamp must match exactly, for example "2016-03-04T09:05:00".
                    // ToString("s") writes the same pattern, so a replacement stamp will parse on
                    // the next start.
                    parseResult = DateTime.TryParseExact(installationDateStampString,
                        "yyyy-MM-ddTHH:mm:ss",
                        new System.Globalization.CultureInfo("en-US"),
                        System.Globalization.DateTimeStyles.None,
                        out tempInstallTimeStamp);
                }

                // parseResult also stays false when the string was blank, because TryParseExact is
                // skipped in that case.
                if (!parseResult)
                {
                    tempInstallTimeStamp = dateTimeNow; // set var used in accepted logic path below
                    installationDateStampString = tempInstallTimeStamp.ToString("s");

                    dataChanged = true;
                    s = "Unable to parse installation datetime from file installation data. Installation DateStamp was reinitialized.";
                    logging.log_exception(logMsg + s, null);
                }

            }
            catch (Exception ex)
            {
                dateTimeNow = DateTime.Now;

                tempInstallTimeStamp = dateTimeNow; // set var used in accepted logic path below
                installationDateStampString = dateTimeNow.ToString("s");

                dataChanged = true;
                s = "Unable to parse installation datetime from file installation data. Installation DateStamp was reinitialized.";
                logging.log_exception(logMsg + s, ex);
            }


            try
            {
                labId = fileData.labId;
                // A labId counts as valid only if it has exactly six characters after trimming,
                // but the untrimmed value is the one kept. A replacement is the base-36 time since
                // the reference date, and the length check is not applied to it again.
                if (string.IsNullOrWhiteSpace(labId) || labId.Trim().Length != 6)
                {
                    labId = utilities.timeStampToBase36(utilities.dateTimeToTimeStamp(dateTimeNow, 2015));

                    dataChanged = true;
                    s = "Unable to parse installation labId from file installation data. Installation labId was reinitialized.";
                    logging.log_exception(logMsg + s, null);
                }

            }
            catch (Exception ex)
            {
                labId = utilities.timeStampToBase36(utilities.dateTimeToTimeStamp(dateTimeNow, 2015));

                dataChanged = true;
                s = "Unable to parse installation labId from file installation data. Installation labId was reinitialized.";
                logging.log_exception(logMsg + s, ex);
            }


            try
            {
                // validateAllUsersExportPath returns its input unchanged only when that folder
                // exists. Otherwise it returns the default Exports path, or an empty string on
                // error, so any difference counts as a change.
                exportPath = validateAllUsersExportPath(fileData.allUsersExportPath);
                if (exportPath != fileData.allUsersExportPath)
                {
                    dataChanged = true;
                    s = "Unable to parse export path from file installation data. Export path was reinitialized.";
                    logging.log_exception(logMsg + s, null);
                }
            }
            catch (Exception ex)
            {
                exportPath = validateAllUsersExportPath(fileData.allUsersExportPath);

                dataChanged = true;
                s = "Unable to parse export path from file installation data. Export path was reinitialized.";
                logging.log_exception(logMsg + s, ex);
            }



            // Only the fields handled above are overwritten. Other values read from the file, such
            // as written and lastBackup, are written back as they were read.
            if (dataChanged)
            {

                fileData.modified = dateTimeNow;
                fileData.modifiedBy = "system";
                fileData.installationDateStamp = installationDateStampString;
                fileData.labId = labId;
                fileData.allUsersExportPath = exportPath;

                fileIO.writeInstallationData_toFile(fileData, allUsersDataPath, false);
            }



            // The local labId hides the property of the same name, so this. is needed to store it.
            installTimeStamp = tempInstallTimeStamp;
            this.labId = labId;
            allUsersExportPath = exportPath;
        }


        /// <summary>
        /// A blank or nonexistent folder is replaced by &lt;CommonDocuments&gt;\LeadCare
        /// Reports\Exports, which is created if absent. An existing folder passes through
        /// untouched.
        /// </summary>
        private string validateAllUsersExportPath(string allUsersExportPath = null)
        {
            var logMsg = "appData.validateAllUsersDataPaths : ";
            string s = string.Empty;

            try
            {
                if (string.IsNullOrWhiteSpace(allUsersExportPath) || !Directory.Exists(allUsersExportPath)) //validate the folder
                {
                    allUsersExportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "LeadCare Reports", "Exports");

                    if (!Directory.Exists(allUsersExportPath))
                    {
                        if (Directory.CreateDirectory(allUsersExportPath).Exists)
                            s = "Public export path created : \"" + allUsersExportPath + "\".";
                        else
                            s = "Unable to create Public export path : \"" + allUsersExportPath + "\".";

                        logging.log_exception(logMsg + s, null);
                    }
                }

                return allUsersExportPath; //typically validated, either from existing settings file, or reinit by building from common path
            }
            catch (Exception ex)
            {
                s = "Error validating All Users Export path.";
                logging.log_exception(logMsg + s, ex);

                // Callers receive an empty string here. readAppInstallationData stores it and
                // marks the record changed because it differs from the file value.
                return string.Empty; //no reason to expect success at any time in the future.
            }
        }

        #endregion




        #region Timestamp

        /// <summary>
        /// These go through appData, which is this same instance once construction has finished.
        /// </summary>
        private string getTimeStampBase36Id()
        {
            return utilities.timeStampToBase36(appInstance.appData.getTimeStampCounter());
        }

        private string getPrecisionBase36Id()
        {
            return utilities.timeStampToBase36(appInstance.appData.getPrecisionCounter());
        }

        /// <summary>
        /// Synchronized locks on the instance, so concurrent callers never read the same
        /// lastTimeStampCounter. The method busy-waits instead of sleeping.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int getTimeStampCounter()
        {
            var dtReference = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var dtNow = DateTime.UtcNow;

            // The cast drops fractions. For example, if the last value was 100 and 100.4 seconds
            // have now passed, the loop spins until the value reaches 101.
            var timeStampCounter = (int)(dtNow - dtReference).TotalSeconds;

            while (timeStampCounter == lastTimeStampCounter)
            {
                dtNow = DateTime.UtcNow;
                timeStampCounter = (int)(dtNow - dtReference).TotalSeconds;
            }

            appInstance.appData.lastTimeStampCounter = timeStampCounter; //this is the entry point for singleton update of counter

            return timeStampCounter;
        }

        /// <summary>
        /// Counts milliseconds since local midnight, which ranges from 0 to 86,399,999. For
        /// example, 09:00:00.250 gives 32,400,250. The value is compared only with the previous
        /// one, so after midnight it starts again from 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int getPrecisionCounter()
        {
            var dtNow = DateTime.Now;
            var precisionCounter = (int)(dtNow - dtNow.Date).TotalMilliseconds;  //returns total number of milliseconds since midnight

            while (precisionCounter == lastPrecisionCounter)
            {
                dtNow = DateTime.Now;
                precisionCounter = (int)(dtNow - dtNow.Date).TotalMilliseconds;
            }

            appInstance.appData.lastPrecisionCounter = precisionCounter;

            return precisionCounter;
        }

        #endregion


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler to a local first means a subscriber that leaves between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
