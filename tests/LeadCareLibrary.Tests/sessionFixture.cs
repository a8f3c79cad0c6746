using System;
using System.IO;
using DorveDor;
using Xunit;

namespace LeadCareLibrary.Tests
{
    /// <summary>
    /// Starts appInstance and sessionInstance once, as the program does, in a temporary folder
    /// holding a copy of the shipped dataFiles.
    /// </summary>
    public class sessionFixture
    {
        public string root { get; }

        public sessionFixture()
        {
            // A new folder for each run keeps runs from sharing data files.
            root = Path.Combine(Path.GetTempPath(), "leadcare-tests-" + Guid.NewGuid().ToString("N"));
            copyFolder(Path.Combine(AppContext.BaseDirectory, "dataFiles"), Path.Combine(root, "dataFiles"));
            // The working directory points at the copy before the first access to sessionData
            // below, which starts the session.
            Environment.CurrentDirectory = root;
            // The access alone starts the session. The fixture is built once for the collection.
            _ = sessionInstance.sessionData;
        }

        public string appDataFile(string name, bool backup = false)
        {
            string p = Path.Combine(appInstance.appData.allUsersDataPath, "AppData");
            return Path.Combine(backup ? Path.Combine(p, "backup") : p, name);
        }

        public string recordsFile(string name)
        {
            return Path.Combine(appInstance.appData.allUsersDataPath, "Records", name);
        }

        /// <summary>
        /// Puts the session on a state as the program's settings change does.
        /// </summary>
        public void useRegion(string regionAbbrev)
        {
            sessionInstance.sessionData.setSessionGeoData("US", regionAbbrev);
            // Setting the geo data alone does not reload the settings, lists and schema, so they
            // are reloaded here.
            sessionInstance.sessionData.loadRegionalData();
        }

        private static void copyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                copyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }

    /// <summary>
    /// Classes in the "session" collection share one fixture, and xUnit does not run them in
    /// parallel.
    /// </summary>
    [CollectionDefinition("session")]
    public class sessionCollection : ICollectionFixture<sessionFixture>
    {
    }
}
