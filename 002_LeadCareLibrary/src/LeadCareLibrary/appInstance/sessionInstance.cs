/*
 * Holds the app-wide session context as one lazily created instance: the signed-in user, facility,
 * country and region, regional settings, lists, record schema and the active record set. The
 * private constructor restores a persisted sessionStorage snapshot and then loads users,
 * facilities, geo data, regional data and the record set, in that order, because each later step
 * reads ids that earlier steps set (userId, facilityId, countryISO2 and regionAbbrev, the stored
 * recordSetFileName). It then writes any ids that changed back to storage. Geo objects are cached
 * in private backing fields, which setSessionGeoData fills directly and the public getters fill
 * lazily. Progress is reported through appInstance.appData.statusMessage as each step runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DorveDor
{
    /// <summary>
    /// Note :: The model sessionInstance
    /// Must be initialized once at the app level (e.g. within the ViewController)
    /// via a call to
    ///     sessionData = sessionInstance.sessionData;
    /// Then it is THE global context holder
    /// </summary>
    public sealed class sessionInstance
    {
        /// <summary>
        /// Guards the first creation of the single instance in sessionData.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Volatile, so a thread that skips the lock still sees the reference only after another
        /// thread has fully assigned it.
        /// </summary>
        private static volatile sessionInstance _singleton;

        /// <summary>
        /// Caches behind allCountries, activeCountry, allRegions and activeRegion;
        /// setSessionGeoData overwrites them directly.
        /// </summary>
        private models.geoCountries _countries { get; set; }
        private models.geoCountry _country { get; set; }
        private List<models.geoRegion> _regions { get; set; }
        private models.geoRegion _region { get; set; }

        #region session context properties for the signed-in user

        /// <summary>
        /// Starts as "system", is replaced from the stored snapshot, and is finally set by
        /// setSessionUserData to the id of the user it resolves.
        /// </summary>
        public string userId { get; set; }

        public string userDisplayName { get; set; }

        public string facilityId { get; set; }

        public string facilityDisplayName { get; set; }

        #endregion session context properties for the signed-in user

        #region session storage snapshot

        /// <summary>
        /// The snapshot loaded at startup; updateSessionStorageObject compares the live ids with it
        /// and saves it only when something differs.
        /// </summary>
        public sessionStorage sessionStorageData { get; set; }

        #endregion session storage snapshot

        #region instances of main objects

        public models.appUserList usersData { get; set; }

        public models.physicianFacilityList facilityData { get; set; }

        #endregion instances of main objects

        #region session context properties for lists, geo data and record data

        public string countryISO2 { get; set; }

        public string regionAbbrev { get; set; }

        /// <summary>
        /// Reloads the countries from file whenever the cache is null or holds no countries, so an
        /// empty country file is read again on every access.
        /// </summary>
        public models.geoCountries allCountries
        {
            get
            {
                if (this._countries == null ||
                    this._countries.countries.Count == 0)
                {
                    this._countries = new models.geoCountries(loadFromFile: true);
                }
                return this._countries;
            }
        }

        /// <summary>
        /// Resolved once from countryISO2; after that it is not refreshed when countryISO2 changes
        /// unless setSessionGeoData replaces the cached country.
        /// </summary>
        public models.geoCountry activeCountry
        {
            get
            {
                if (this._country == null)
                {
                    this._country = this.allCountries.getCountry(this.countryISO2);
                }
                return this._country;
            }
        }

        /// <summary>
        /// Taken from the active country's regions and read again while the cached list is empty.
        /// </summary>
        public List<models.geoRegion> allRegions
        {
            get
            {
                if (this._regions == null ||
                    this._regions.Count == 0)
                {
                    this._regions = this.activeCountry.regions;
                }
                return this._regions;
            }
        }

        /// <summary>
        /// Matches regionAbbrev without regard to case, so "ca" finds a region stored as "CA"; when
        /// nothing matches, a new geoRegion is built from the current country and abbreviation and
        /// cached, so the search is not repeated and the getter does not return null.
        /// </summary>
        public models.geoRegion activeRegion
        {
            get
            {
                if (this._region == null)
                {
                    this._region = this.allRegions.Find(x =>
                        x.abbrev.ToLower() == this.regionAbbrev.ToLower());
                }

                if (this._region == null)
                {
                    this._region = new models.geoRegion(this.countryISO2, this.regionAbbrev);
                }

                return this._region;
            }
        }

        public models.settingsData settingsData { get; set; }

        public models.listData listData { get; set; }

        public models.labRecordSchema recordSchema { get; set; }

        public string recordSetId { get; set; }

        public string recordSetFileName { get; set; }

        /// <summary>
        /// Stays null unless setSessionRecordSetData read a record set that has both an id and a
        /// file name.
        /// </summary>
        public models.recordSet activeRecordSet { get; set; }

        #endregion session context properties for lists, geo data and record data

        #region instance constructor

        // Note: constructor is 'private'
        // When the app starts, call the session layer...
        // sessionData = sessionInstance.sessionData;
        private sessionInstance()
        {
            // Defaults used when no snapshot loads; loadSessionStorageData overwrites them when
            // one does.
            this.userId = "system";
            this.userDisplayName = string.Empty;
            this.facilityId = string.Empty;
            this.facilityDisplayName = string.Empty;
            this.countryISO2 = "US";
            this.regionAbbrev = string.Empty;
            this.recordSetId = string.Empty;
            this.recordSetFileName = string.Empty;

            // The order matters: each loader reads values set by the ones before it, and the geo
            // step must run before loadRegionalData, which reads activeCountry.ISO3.
            this.loadSessionStorageData();
            this.loadUsersData();
            this.loadFacilityData();
            this.loadGeoData();
            this.loadRegionalData();
            this.loadSessionRecordSetData();

            // Persists the ids as the loaders left them, for example a user id that fell back to
            // "system".
            this.updateSessionStorageObject();

            appInstance.appData.statusMessage = "Session initialized";
        }

        #endregion instance constructor

        #region session data load/restore methods

        /// <summary>
        /// Double-checked locking: the first access runs the whole constructor, including every
        /// file load, and later accesses return the same instance without locking.
        /// </summary>
        public static sessionInstance sessionData
        {
            get
            {
                if (sessionInstance._singleton == null)
                {
                    lock (sessionInstance._lockObj)
                    {
                        if (sessionInstance._singleton == null)
                        {
                            sessionInstance._singleton = new sessionInstance();
                        }
                    }
                }

                return sessionInstance._singleton;
            }
        }

        /// <summary>
        /// Tries a load with the flag false, then retries with it true; the live ids are copied
        /// from the snapshot only when one of the two loads succeeds.
        /// </summary>
        public void loadSessionStorageData()
        {
            bool loadedFromStorage;

            appInstance.appData.statusMessage = "Initializing session";

            this.sessionStorageData = new sessionStorage();
            loadedFromStorage = models.persistence_extensions.load(this.sessionStorageData, false);
            if (!loadedFromStorage)
            {
                loadedFromStorage = models.persistence_extensions.load(this.sessionStorageData, true);
            }

            if (loadedFromStorage)
            {
                this.countryISO2 = this.sessionStorageData.countryISO2;
                this.regionAbbrev = this.sessionStorageData.regionAbbrev;
                this.userId = this.sessionStorageData.userId;
                this.facilityId = this.sessionStorageData.facilityId;
                this.recordSetId = this.sessionStorageData.recordSetId;
                this.recordSetFileName = this.sessionStorageData.recordSetFileName;

                // The stored export path reaches appData only if the directory still exists;
                // otherwise appData keeps its own value, and updateSessionStorageObject later
                // replaces the stored path with it.
                string allUsersExportPath = this.sessionStorageData.allUsersExportPath.ParseToString(true);
                // if we operated on a path, verify that it is still valid
                if (!string.IsNullOrEmpty(allUsersExportPath) &&
                    Directory.Exists(allUsersExportPath))
                {
                    appInstance.appData.allUsersExportPath = this.sessionStorageData.allUsersExportPath;
                }
            }
        }

        public void loadUsersData()
        {
            bool loadedFromStorage;

            appInstance.appData.statusMessage = "Loading users list";

            // A blank stored id falls back to "system", so the user list is always built for some
            // id.
            if (string.IsNullOrWhiteSpace(this.userId))
            {
                this.userId = "system";
            }

            this.usersData = new models.appUserList(this.userId);
            loadedFromStorage = models.persistence_extensions.load(this.usersData, false);
            if (!loadedFromStorage)
            {
                loadedFromStorage = models.persistence_extensions.load(this.usersData, true);
            }

            // A default user is created only when both loads failed and the list is still empty;
            // it is given id "system", which matches the fallback id used just above.
            if (!loadedFromStorage && this.usersData.appUsers.Count == 0)
            {
                appInstance.appData.statusMessage = "Creating default user";

                models.personName pName = new models.personName();
                pName.first = "LeadCare";
                pName.last = "User";
                pName.fullName = "LeadCare User";
                models.appUser newUser = new models.appUser(this.userId, pName);
                newUser.person.title = "Default User";
                newUser.id = "system";

                this.usersData.appUsers.Add(newUser);
                models.persistence_extensions.save(this.usersData, this.userId, false);
            }

            this.setSessionUserData(this.userId);
        }

        /// <summary>
        /// Does nothing when the id is blank or there are no users. An unknown id falls back to the
        /// user with id "system", then to the first user: with id "abc" and users [u1, system] it
        /// picks "system"; with users [u1, u2] it picks u1.
        /// </summary>
        public void setSessionUserData(string userId)
        {
            if (!string.IsNullOrWhiteSpace(userId) &&
                this.usersData.appUsers.Count > 0)
            {
                models.appUser q = this.usersData.appUsers.Find(x => x.id == userId);
                if (q == null)
                {
                    if (this.usersData.appUsers.Count == 0)
                    {
                        appInstance.appData.statusMessage = "Creating default user";

                        models.personName pName = new models.personName();
                        pName.first = "LeadCare";
                        pName.last = "User";
                        pName.fullName = "LeadCare User";
                        q = new models.appUser(this.userId, pName);
                        q.person.title = "Default User";
                        q.id = "system";

                        this.usersData.appUsers.Add(q);
                        models.persistence_extensions.save(this.usersData, this.userId, false);
                    }
                    else
                    {
                        q = this.usersData.appUsers.Find(x => x.id == "system");
                        if(q == null)
                        {
                            q = this.usersData.appUsers[0];
                        }
                    }
                }

                // The session id becomes the resolved user's id, so an unknown id is replaced by
                // the fallback and is persisted as that by updateSessionStorageObject.
                this.userId = q.id;

                // The trimmed full name is preferred; when it is blank, the name is built from its
                // parts.
                string fullName = q.person.name.fullName.ParseToString(true);
                if (string.IsNullOrWhiteSpace(fullName))
                {
                    fullName = q.person.name.getFullNameFromParts();
                }
                this.userDisplayName = fullName;
            }

        }

        /// <summary>
        /// The facility is resolved only when one of the two loads succeeded; otherwise facilityId
        /// keeps its stored value and the display name stays empty.
        /// </summary>
        public void loadFacilityData()
        {
            bool loadedFromStorage;

            appInstance.appData.statusMessage = "Loading physicians/facilities list";

            this.facilityData = new models.physicianFacilityList();
            loadedFromStorage = models.persistence_extensions.load(this.facilityData, false);
            if (!loadedFromStorage)
            {
                loadedFromStorage = models.persistence_extensions.load(this.facilityData, true);
            }

            if (loadedFromStorage)
            {
                this.setSessionFacilityData(this.facilityId);
            }
        }

        /// <summary>
        /// An id that is blank or not found leaves facilityId and facilityDisplayName unchanged.
        /// </summary>
        public void setSessionFacilityData(string facilityId)
        {
            if (!string.IsNullOrWhiteSpace(facilityId) &&
                this.facilityData.physiciansFacilities.Count > 0)
            {
                models.physicianFacility q = this.facilityData.physiciansFacilities.Find(x => x.id == facilityId);
                if (q != null)
                {
                    this.facilityId = q.id;
                    this.facilityDisplayName = q.facility.locationName;
                }
            }
        }

        public void loadGeoData()
        {
            appInstance.appData.statusMessage = "Loading geographic data";
            this.setSessionGeoData(this.countryISO2, this.regionAbbrev);
        }

        /// <summary>
        /// A blank country falls back to "US". A country whose name comes back empty is treated as
        /// not found: countryISO2 keeps the requested code and no regions are loaded. On a match,
        /// countryISO2 is replaced by the country's own ISO2 and its regions are loaded. A region
        /// abbreviation that matches nothing clears regionAbbrev and the cached region. If the
        /// country has no regions, regionAbbrev and the cached region are left as they were.
        /// </summary>
        public void setSessionGeoData(string countryISO2, string regionAbbrev)
        {
            if (string.IsNullOrWhiteSpace(countryISO2))
            {
                this.countryISO2 = "US";
            }
            else
            {
                this.countryISO2 = countryISO2;
            }

            if (this._countries == null ||
                this._countries.countries.Count == 0)
            {
                this._countries = new models.geoCountries(loadFromFile: true);
            }

            if (this._countries.countries.Count > 0)
            {
                this._country = this._countries.getCountry(this.countryISO2);
                if (!string.IsNullOrEmpty(this._country.name))
                {
                    this.countryISO2 = this._country.ISO2;

                    // The regions must be loaded before loadRegion is called on the country below.
                    this._country.loadRegions(false, false);
                    this._regions = this._country.regions;
                    if (this._regions.Count > 0)
                    {
                        models.geoRegion q = this._country.loadRegion(regionAbbrev, true, true);
                        if (string.IsNullOrWhiteSpace(q.name))
                        {
                            // no valid region found for abbreviation
                            this.regionAbbrev = string.Empty;
                            this._region = null;
                            return;
                        }
                        else
                        {
                            this.regionAbbrev = q.abbrev;
                            this._region = q;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settings, lists and schema are each keyed by the country and region resolved in
        /// loadGeoData and loaded with the active country's ISO3 code.
        /// </summary>
        public void loadRegionalData()
        {
            appInstance.appData.statusMessage = "Loading region fields, settings and lists";
            this.setSessionSettingsData();
            this.setSessionListData();
            this.setSessionRecordSchema();
        }

        public void setSessionSettingsData()
        {
            this.settingsData = new models.settingsData(this.countryISO2, this.regionAbbrev);
            // The regional settings are loaded first, so the session's own settings applied below
            // override values with the same name.
            models.persistence_extensions.load(this.settingsData, this.activeCountry.ISO3);

            foreach (models.settingItem item in this.sessionStorageData.sessionSettings)
            {
                this.settingsData.addOrUpdateSetting(item.name, item.value, false);
            }
        }

        public void setSessionListData()
        {
            this.listData = new models.listData(this.countryISO2, this.regionAbbrev);
            models.persistence_extensions.load(this.listData, this.activeCountry.ISO3);
        }

        /// <summary>
        /// Field identifiers are filled only when the loaded schema has at least one field.
        /// </summary>
        public void setSessionRecordSchema()
        {
            this.recordSchema = new models.labRecordSchema(this.countryISO2, this.regionAbbrev);
            models.persistence_extensions.load(this.recordSchema, this.activeCountry.ISO3);

            if (this.recordSchema.fields.Count > 0)
            {
                this.recordSchema.fieldIdentifiers.populate(this.recordSchema.fields);
            }
        }

        public void loadSessionRecordSetData()
        {
            appInstance.appData.statusMessage = "Validating lab records ...";
            // Uses the file name from the stored snapshot, which setSessionRecordSetData then
            // replaces with the name of the set it actually read, or with empty.
            this.setSessionRecordSetData(this.sessionStorageData.recordSetFileName);
        }

        public void setSessionRecordSetData(string fileName)
        {
            // The current selection is cleared first, so a blank name or a failed read leaves no
            // active set and empty ids.
            this.activeRecordSet = null;
            this.recordSetId = string.Empty;
            this.recordSetFileName = string.Empty;

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                models.recordSet recordSet = fileIO.readRecordSet_fromFile(fileName, false);
                // A read result missing either its id or its file name is rejected.
                if (!string.IsNullOrWhiteSpace(recordSet.id) &&
                    !string.IsNullOrWhiteSpace(recordSet.fileName))
                {
                    this.activeRecordSet = recordSet;
                    this.recordSetId = this.activeRecordSet.id;
                    this.recordSetFileName = this.activeRecordSet.fileName;
                }
            }
        }
        #endregion session data load/restore methods

        #region utility methods

        /// <summary>
        /// Copies each live id that differs from the snapshot into it and saves only if at least
        /// one differed, stamping modified and modifiedBy. The export path is compared without
        /// regard to case, so a stored "C:\Export" and a live "c:\export" do not cause a save.
        /// </summary>
        public void updateSessionStorageObject()
        {
            bool doSave = false;

            if (this.sessionStorageData.userId != this.userId)
            {
                this.sessionStorageData.userId = this.userId;
                doSave = true;
            }

            if (this.sessionStorageData.facilityId != this.facilityId)
            {
                this.sessionStorageData.facilityId = this.facilityId;
                doSave = true;
            }

            if (this.sessionStorageData.countryISO2 != this.countryISO2)
            {
                this.sessionStorageData.countryISO2 = this.countryISO2;
                doSave = true;
            }

            if (this.sessionStorageData.regionAbbrev != this.regionAbbrev)
            {
                this.sessionStorageData.regionAbbrev = this.regionAbbrev;
                doSave = true;
            }

            if (this.sessionStorageData.recordSetId != this.recordSetId)
            {
                this.sessionStorageData.recordSetId = this.recordSetId;
                doSave = true;
            }

            if (this.sessionStorageData.recordSetFileName != this.recordSetFileName)
            {
                this.sessionStorageData.recordSetFileName = this.recordSetFileName;
                doSave = true;
            }

            string storageSetting = this.sessionStorageData.allUsersExportPath.ParseToString(true);
            if (storageSetting.ToLower() != appInstance.appData.allUsersExportPath.ToLower())
            {
                this.sessionStorageData.allUsersExportPath = appInstance.appData.allUsersExportPath;
                doSave = true;
            }

            if (doSave)
            {
                this.sessionStorageData.modified = DateTime.Now;
                this.sessionStorageData.modifiedBy = this.userId;
                models.persistence_extensions.save(this.sessionStorageData, false);
            }
        }

        /// <summary>
        /// Return list of one or more *.json files in a directory
        /// </summary>
        /// <param name="loadFromBackup"></param>
        /// <returns></returns>
        public List<string> getAvailableRecordSetFiles(bool loadFromBackup = false)
        {
            // Delegates to fileIO; the flag chooses which directory is listed.
            return fileIO.readRecordSetFiles_fromDirectory(loadFromBackup);
        }

        /// <summary>
        /// Run through the JSON files in a particular directory and read their headers
        /// using a JSON deserialize operator against each valid file. This is *somewhat*
        /// performance-intensive because the files are fully read from disk, so it's best
        /// to use a caching model when manipulating the files once they are read from disk.
        /// </summary>
        /// <param name="maxHeadersToRead">
        /// Limit the headers to a particular count. This is done so there is only so long
        /// this method will operate, and avoid slow clients waiting too long for a reply.
        /// </param>
        /// <param name="loadFromBackup"></param>
        /// <returns></returns>
        public List<models.recordSet> getAvailableRecordSetHeaders(int maxHeadersToRead, bool loadFromBackup = false)
        {
            // Delegates to fileIO, which stops after maxHeadersToRead headers.
            return fileIO.readRecordSetHeaders_fromDirectory(maxHeadersToRead, loadFromBackup);
        }

        public List<string> getAvailableFlatFileRecordSets(bool loadFromBackup = false)
        {
            // Delegates to fileIO to list the flat-file record sets.
            return fileIO.readFlatFileRecordSetFiles_fromDirectory(loadFromBackup);
        }

        #endregion utility methods

    }
}
