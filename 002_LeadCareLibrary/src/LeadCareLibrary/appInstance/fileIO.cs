/*
 * Centralises JSON persistence with Newtonsoft.Json. Each typed read builds a path, calls
 * readJson, replaces a null result with a fresh object or empty list, and fills null collections
 * so callers can iterate without checks. Each write method stamps written, writtenBy and
 * lastBackup on the caller's object; writeJson then serialises it once and writes the same text to
 * the main folder and its backup folder. Most paths are built from appInstance.appData
 * (allUsersDataPath, dataRootPath) at call time, so those must be set first. Record-set, user and
 * physician/facility reads skip constructors so that stored ids are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DorveDor
{
    /// <summary>
    /// Every load and save of the program goes through here. A missing or unreadable file gives an
    /// "empty" object (logged), never null and never a throw.
    /// 
    /// Program files live in allUsersDataPath\AppData (installation, session, users, physicians/facilities)
    /// and allUsersDataPath\Records (record sets), each with a twin in the folder's backup subfolder.
    /// Reference data is read from appInstance.dataRootPath (dataFiles) in geodata, listdata, schemadata
    /// and settingsdata, named {ISO2}_{kind}.json for the country and {ISO2}_{regionAbbrev}_{kind}.json for a region.
    /// </summary>
    public static class fileIO
    {
        /// <summary>
        /// These names are used in both the AppData folder and its backup subfolder: a read picks
        /// one of the two, and each write of these four files produces both.
        /// </summary>
        private const string installationFileName = "installationData.json";
        private const string sessionFileName = "sessionData.json";
        private const string usersFileName = "appUsers.json";
        private const string physiciansFacilitiesFileName = "physiciansFacilities.json";

        #region installation data

        /// <summary>
        /// Takes the root path as an argument instead of reading appInstance.appData, so this read
        /// does not depend on that object. It reads with constructors running (keepFileIds false).
        /// </summary>
        public static installationData readInstallationData_fromFile(string allUsersDataPath, bool loadFromBackup)
        {
            return readJson<installationData>(Path.Combine(appDataFolder(allUsersDataPath, loadFromBackup), installationFileName), false)
                ?? new installationData();
        }

        public static bool writeInstallationData_toFile(installationData data, string allUsersDataPath, bool saveReadableFile)
        {
            // The stamps are set on the caller's object itself, so they stay on it even when the
            // write then fails and returns false; lastBackup equals written because the backup
            // copy is written in the same call.
            data.written = DateTime.Now;
            data.writtenBy = data.modifiedBy;
            data.lastBackup = data.written;
            return writeJson(data, appDataFolder(allUsersDataPath, false), appDataFolder(allUsersDataPath, true), installationFileName, saveReadableFile);
        }

        #endregion installation data

        #region session, users, physicians and facilities

        public static sessionStorage readSessionData_fromFile(bool loadFromBackup)
        {
            // A missing or unreadable file yields a new sessionStorage whose userId and
            // countryISO2 are set to empty strings rather than left null.
            sessionStorage data = readJson<sessionStorage>(Path.Combine(appDataFolder(loadFromBackup), sessionFileName), false);
            if (data == null)
            {
                data = new sessionStorage();
                data.userId = string.Empty;
                data.countryISO2 = string.Empty;
            }
            // A loaded file that lacks these properties would leave them null; normalising them
            // here lets callers use regionAbbrev and sessionSettings directly.
            data.regionAbbrev = data.regionAbbrev ?? string.Empty;
            data.sessionSettings = data.sessionSettings ?? new List<models.settingItem>();
            return data;
        }

        public static bool writeSessionData_toFile(sessionStorage data, bool indentJSON)
        {
            data.written = DateTime.Now;
            // The session records its own userId as writer, whereas the user list takes the
            // writer's id as a parameter.
            data.writtenBy = data.userId;
            data.lastBackup = data.written;
            return writeJson(data, appDataFolder(false), appDataFolder(true), sessionFileName, indentJSON);
        }

        public static models.appUserList readApplicationUsers_fromFile(bool loadFromBackup)
        {
            // keepFileIds is true, so each appUser is created uninitialised and keeps the id from
            // the file; a missing appUsers property becomes an empty list.
            models.appUserList data = readJson<models.appUserList>(Path.Combine(appDataFolder(loadFromBackup), usersFileName), true)
                ?? new models.appUserList();
            data.appUsers = data.appUsers ?? new List<models.appUser>();
            return data;
        }

        public static bool writeApplicationUsers_toFile(models.appUserList data, string currentUserId, bool saveReadableFile)
        {
            data.written = DateTime.Now;
            data.writtenBy = currentUserId;
            data.lastBackup = data.written;
            return writeJson(data, appDataFolder(false), appDataFolder(true), usersFileName, saveReadableFile);
        }

        public static models.physicianFacilityList readPhysiciansFacilities_fromFile(bool loadFromBackup)
        {
            models.physicianFacilityList data = readJson<models.physicianFacilityList>(Path.Combine(appDataFolder(loadFromBackup), physiciansFacilitiesFileName), true)
                ?? new models.physicianFacilityList();
            data.physiciansFacilities = data.physiciansFacilities ?? new List<models.physicianFacility>();
            return data;
        }

        public static bool writePhysiciansFacilities_toFile(models.physicianFacilityList data, bool saveReadableFile)
        {
            data.written = DateTime.Now;
            data.writtenBy = data.modifiedBy;
            data.lastBackup = data.written;
            return writeJson(data, appDataFolder(false), appDataFolder(true), physiciansFacilitiesFileName, saveReadableFile);
        }

        #endregion session, users, physicians and facilities

        #region settings, lists and schema

        /// <summary>
        /// Example of the path for ("us", _, "ca"): dataRootPath\settingsdata\US_CA_settings.json.
        /// A null or empty regionAbbrev gives the country-level file US_settings.json.
        /// </summary>
        public static List<models.settingItem> readSettingsData_fromFile(string countryISO2, string countryISO3, string regionAbbrev)
        {
            return readJson<List<models.settingItem>>(referenceFile("settingsdata", countryISO2, regionAbbrev, "settings"), false)
                ?? new List<models.settingItem>();
        }

        /// <summary>
        /// The region part of the name is regionName when it has text, otherwise data.regionAbbrev.
        /// Only the settings list is written, indented and with no backup copy (the backup folder
        /// is null). The directory is split back out of the full path because writeJson takes
        /// folder and name separately.
        /// </summary>
        public static bool writeSettingsData_toFile(models.settingsData data, string regionName)
        {
            string region = string.IsNullOrWhiteSpace(regionName) ? data.regionAbbrev : regionName;
            string fileName = referenceFile("settingsdata", data.countryISO2, region, "settings");
            return writeJson(data.settings, Path.GetDirectoryName(fileName), null, Path.GetFileName(fileName), true);
        }

        public static List<models.itemList> readListData_fromFile(string countryISO2, string countryISO3, string regionAbbrev)
        {
            return readJson<List<models.itemList>>(referenceFile("listdata", countryISO2, regionAbbrev, "lists"), false)
                ?? new List<models.itemList>();
        }

        public static models.labRecordSchema readLabRecordSchema_fromFile(string countryISO2, string countryISO3, string regionAbbrev)
        {
            // A missing schema becomes a new labRecordSchema built from the same country and
            // region, and fields is forced to a non-null list in either case.
            models.labRecordSchema data = readJson<models.labRecordSchema>(referenceFile("schemadata", countryISO2, regionAbbrev, "schema"), false)
                ?? new models.labRecordSchema(countryISO2, regionAbbrev);
            data.fields = data.fields ?? new List<models.labRecordField>();
            return data;
        }

        #endregion settings, lists and schema

        #region record sets

        public static models.recordSet readRecordSet_fromFile(string fileName, bool loadFromBackup)
        {
            // An empty ignore list means the whole record set, lab records included, is read.
            return readRecordSet(fileName, loadFromBackup, new List<string>());
        }

        /// <summary>
        /// Reads everything of a record set but its lab records.
        /// </summary>
        public static models.recordSet readRecordSetHeader_fromFile(string fileName, bool loadFromBackup)
        {
            // "records" is passed as an ignored property, so the lab record array is not
            // deserialised; readRecordSet then gives the header an empty records list.
            return readRecordSet(fileName, loadFromBackup, new List<string> { "records" });
        }

        public static bool writeRecordSet_toFile(models.recordSet data, bool saveReadableFile)
        {
            // Only lastBackup is stamped here; written and writtenBy stay as the caller set them.
            // The file name comes from the record set, and an empty one points the write at the
            // folder itself, which fails and returns false.
            data.lastBackup = DateTime.Now;
            return writeJson(data, recordsFolder(false), recordsFolder(true), data.fileName, saveReadableFile);
        }

        /// <summary>
        /// Bare file names of the record sets (*.dat), newest first.
        /// </summary>
        public static List<string> readRecordSetFiles_fromDirectory(bool loadFromBackup)
        {
            // listFiles gives an empty list, not an exception, when the folder cannot be listed.
            return listFiles(recordsFolder(loadFromBackup), "*.dat");
        }

        public static List<models.recordSet> readRecordSetHeaders_fromDirectory(int maxHeadersToRead, bool loadFromBackup)
        {
            // Take runs before any file is read, so at most maxHeadersToRead files are opened,
            // newest first. Unreadable files come back as placeholders with an empty id and are
            // removed by Where, so the result can be shorter than the limit. A zero or negative
            // limit gives an empty list.
            return readRecordSetFiles_fromDirectory(loadFromBackup)
                .Take(maxHeadersToRead)
                .Select(x => readRecordSetHeader_fromFile(x, loadFromBackup))
                .Where(x => !string.IsNullOrWhiteSpace(x.id))
                .ToList();
        }

        /// <summary>
        /// Bare file names of the flat-file record sets: text files (*.txt) in the Records folder, newest first.
        /// </summary>
        public static List<string> readFlatFileRecordSetFiles_fromDirectory(bool loadFromBackup)
        {
            // Same Records folder and ordering as the .dat listing; only the pattern differs.
            return listFiles(recordsFolder(loadFromBackup), "*.txt");
        }

        #endregion record sets

        #region geographic data

        public static List<models.geoCountry> readCountries_fromFile()
        {
            // A fixed file name, not built through referenceFile, so it carries no country prefix.
            return readJson<List<models.geoCountry>>(Path.Combine(appInstance.appData.dataRootPath, "geodata", "countries.json"), false)
                ?? new List<models.geoCountry>();
        }

        public static List<models.geoRegion> readRegions_fromFile(string ISO2, string ISO3, models.geoRegionType regionType)
        {
            // Territories and regions are kept in separate files. Passing null as the region makes
            // referenceFile build the country-level name, e.g. US_territories.json.
            string kind = regionType == models.geoRegionType.Territory ? "territories" : "regions";
            return readJson<List<models.geoRegion>>(referenceFile("geodata", ISO2, null, kind), false)
                ?? new List<models.geoRegion>();
        }

        public static List<models.geoSubRegion> readSubregions_fromFile(string ISO2, string ISO3, string regionAbbrev)
        {
            return readJson<List<models.geoSubRegion>>(referenceFile("geodata", ISO2, regionAbbrev, "subregions"), false)
                ?? new List<models.geoSubRegion>();
        }

        /// <summary>
        /// cityScope is used only as output: every branch below overwrites its incoming value.
        /// </summary>
        public static List<models.geoCity> readCitiesPostCodes_fromFile(string ISO2, string ISO3, string regionAbbrev, ref models.geoCityScope cityScope)
        {
            List<models.geoCity> cities = readJson<List<models.geoCity>>(referenceFile("geodata", ISO2, regionAbbrev, "cities"), false)
                ?? new List<models.geoCity>();

            // Tests run in this order: no cities gives NoCities; no region requested gives
            // CitiesByCountry; a city with a subregionIdentifier gives CitiesBySubRegion; anything
            // else gives CitiesByRegion. For example, a region file in which only one city names a
            // subregion still counts as CitiesBySubRegion.
            if (cities.Count == 0)
                cityScope = models.geoCityScope.NoCities;
            else if (string.IsNullOrEmpty(regionAbbrev))
                cityScope = models.geoCityScope.CitiesByCountry;
            else if (cities.Any(x => !string.IsNullOrWhiteSpace(x.subregionIdentifier)))
                cityScope = models.geoCityScope.CitiesBySubRegion;
            else
                cityScope = models.geoCityScope.CitiesByRegion;

            return cities;
        }

        #endregion geographic data

        #region Private Methods

        /// <summary>
        /// Reads appInstance.appData.allUsersDataPath at each call, so a later change to that path
        /// redirects later reads and writes.
        /// </summary>
        private static string appDataFolder(bool backup)
        {
            return appDataFolder(appInstance.appData.allUsersDataPath, backup);
        }

        private static string appDataFolder(string allUsersDataPath, bool backup)
        {
            // E.g. root gives root\AppData, and with backup it gives root\AppData\backup.
            string p = Path.Combine(allUsersDataPath, "AppData");
            return backup ? Path.Combine(p, "backup") : p;
        }

        private static string recordsFolder(bool backup)
        {
            string p = Path.Combine(appInstance.appData.allUsersDataPath, "Records");
            return backup ? Path.Combine(p, "backup") : p;
        }

        private static string referenceFile(string folder, string countryISO2, string regionAbbrev, string kind)
        {
            // Only the country and region parts are upper-cased; kind is used as given. For
            // example, ("geodata", "us", "ca", "cities") gives
            // dataRootPath\geodata\US_CA_cities.json. countryISO2 must be non-null, because
            // ToUpper runs here, outside readJson's try, and a null would throw to the caller.
            string name = string.IsNullOrEmpty(regionAbbrev)
                ? countryISO2.ToUpper() + "_" + kind + ".json"
                : countryISO2.ToUpper() + "_" + regionAbbrev.ToUpper() + "_" + kind + ".json";
            return Path.Combine(appInstance.appData.dataRootPath, folder, name);
        }

        private static List<string> listFiles(string folder, string pattern)
        {
            try
            {
                // Sorted by last write time descending, so the first entry is the most recently
                // written file. Only bare names are returned, so callers rebuild the full path
                // with the same folder. A missing folder makes GetFiles throw, which the catch
                // turns into an empty list.
                return new DirectoryInfo(folder).GetFiles(pattern)
                    .OrderByDescending(x => x.LastWriteTimeUtc)
                    .Select(x => x.Name)
                    .ToList();
            }
            catch (Exception ex)
            {
                logging.log_exception("fileIO.listFiles : Unable to list \"" + folder + "\".", ex);
                return new List<string>();
            }
        }

        private static models.recordSet readRecordSet(string fileName, bool loadFromBackup, List<string> ignoredProperties)
        {
            models.recordSet data = null;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                data = readJson<models.recordSet>(Path.Combine(recordsFolder(loadFromBackup), fileName), true, ignoredProperties);
            }
            if (data == null)
            {
                // The placeholder is created without running the constructor, so no id is
                // generated. id and fileName are set to empty strings, which makes
                // readRecordSetHeaders_fromDirectory's empty-id filter drop it.
                data = (models.recordSet)RuntimeHelpers.GetUninitializedObject(typeof(models.recordSet));
                data.id = string.Empty;
                data.fileName = string.Empty;
            }
            // Ensures that records is non-null both for placeholders and for headers read with
            // records ignored.
            data.records = data.records ?? new List<models.labRecord>();
            return data;
        }

        /// <summary>
        /// Deserialise a JSON file; null (logged) when the file is missing or unreadable.
        /// With keepFileIds, objects are created without running their constructors, which would
        /// generate a new id each (one per second) only for it to be replaced by the one in the file.
        /// </summary>
        private static T readJson<T>(string fileName, bool keepFileIds, List<string> ignoredProperties = null) where T : class
        {
            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                // The custom resolver is used only with keepFileIds; otherwise default settings
                // apply and constructors run as usual.
                if (keepFileIds)
                {
                    settings.ContractResolver = new storedObjectContractResolver(ignoredProperties ?? new List<string>());
                }
                // Any exception, whether from a missing file, bad JSON or an access error, becomes
                // a logged null. A file whose content is the JSON literal null also gives null,
                // but without a log entry.
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName), settings);
            }
            catch (Exception ex)
            {
                logging.log_exception("fileIO.readJson : Unable to read \"" + fileName + "\".", ex);
                return null;
            }
        }

        /// <summary>
        /// Write an object as JSON into a folder, then refresh its twin in the backup folder.
        /// </summary>
        private static bool writeJson(object data, string folder, string backupFolder, string fileName, bool indent)
        {
            try
            {
                // The object is serialised once, so the main and backup copies hold identical
                // text.
                string json = JsonConvert.SerializeObject(data, indent ? Formatting.Indented : Formatting.None);
                Directory.CreateDirectory(folder);
                // The main file is written first. If that write fails, the backup is left
                // untouched. If the backup write fails, the main file has already been replaced,
                // yet the method still returns false.
                File.WriteAllText(Path.Combine(folder, fileName), json);
                if (backupFolder != null)
                {
                    Directory.CreateDirectory(backupFolder);
                    File.WriteAllText(Path.Combine(backupFolder, fileName), json);
                }
                return true;
            }
            catch (Exception ex)
            {
                logging.log_exception("fileIO.writeJson : Unable to write \"" + fileName + "\".", ex);
                return false;
            }
        }

        /// <summary>
        /// Creates stored objects without calling their constructors, so that the ids in the file are kept.
        /// </summary>
        private class storedObjectContractResolver : IgnorePropertyContractResolver
        {
            public storedObjectContractResolver(List<string> namesOfPropertiesToIgnore) : base(namesOfPropertiesToIgnore)
            {
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                // Every object contract, nested ones included, gets this creator, so stored
                // objects skip their constructors and field initialisers. Members absent from the
                // JSON stay at their type defaults (null, 0, false).
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                return contract;
            }
        }

        #endregion Private Methods
    }
}
