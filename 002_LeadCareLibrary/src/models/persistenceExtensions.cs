/*
 * Adds load and save extension methods to the app's stored objects, with the file work handed to
 * fileIO. Each load reads a fresh object and copies its fields into the instance the caller
 * already holds, so existing references to that instance see the new data. The session, user,
 * facility and record-set loads return false without touching the instance when the read looks
 * empty. Settings, lists and lab record schemas depend on region: a region-specific read is tried
 * first and is combined with, or falls back to, the country-wide read.
 */
using DorveDor;

namespace models {
    public static class persistence_extensions {

        public static bool load(this sessionStorage appSession, bool loadFromBackup = false) {
            var _session = fileIO.readSessionData_fromFile(loadFromBackup);
            // A read counts as empty only when userId and countryISO2 are both blank; if either is
            // present, the whole record is accepted.
            if (string.IsNullOrWhiteSpace(_session.userId) && string.IsNullOrWhiteSpace(_session.countryISO2)){
                return false;
            } else {
                appSession.modified = _session.modified;
                appSession.modifiedBy = _session.modifiedBy;
                appSession.written = _session.written;
                appSession.writtenBy = _session.writtenBy;
                appSession.lastBackup = _session.lastBackup;

                appSession.userId = _session.userId;
                appSession.facilityId = _session.facilityId;
                appSession.countryISO2 = _session.countryISO2;
                appSession.regionAbbrev = _session.regionAbbrev;
                appSession.recordSetId = _session.recordSetId;
                appSession.recordSetFileName = _session.recordSetFileName;
                appSession.allUsersExportPath = _session.allUsersExportPath;
                // sessionSettings is replaced as a whole, not merged with the settings the
                // instance held before.
                appSession.sessionSettings = _session.sessionSettings;
                
                return true;
            }
        }

        /// <summary>
        /// Serialization and writing are left to fileIO, and its boolean result is returned
        /// unchanged.
        /// </summary>
        public static bool save(this sessionStorage appSession, bool indentJSON = false) {
            return fileIO.writeSessionData_toFile(appSession, indentJSON);
        }

        public static bool load(this appUserList appUsers, bool loadFromBackup = false) {
            var _users = fileIO.readApplicationUsers_fromFile(loadFromBackup);
            // An empty user list is treated as a failed load, so a file holding zero users leaves
            // the current list unchanged and returns false.
            if (_users.appUsers.Count == 0) {
                return false;
            } else { 
                appUsers.modified = _users.modified;
                appUsers.modifiedBy = _users.modifiedBy;
                appUsers.written = _users.written;
                appUsers.writtenBy = _users.writtenBy;
                appUsers.lastBackup = _users.lastBackup;
                appUsers.appUsers = _users.appUsers;
                return true;
            }
        }

        public static bool save(this appUserList appUsers, string currentUserId, bool saveReadableFile = false) {
            return fileIO.writeApplicationUsers_toFile(appUsers, currentUserId, saveReadableFile);
        }

        public static bool load(this physicianFacilityList physiciansFacilities, bool loadFromBackup = false) {
            var _facilities = fileIO.readPhysiciansFacilities_fromFile(loadFromBackup);
            // Same rule as the user load: no records means the current list stays and the method
            // returns false.
            if (_facilities.physiciansFacilities.Count == 0) {
                return false;
            } else {
                physiciansFacilities.modified = _facilities.modified;
                physiciansFacilities.modifiedBy = _facilities.modifiedBy;
                physiciansFacilities.written = _facilities.written;
                physiciansFacilities.writtenBy = _facilities.writtenBy;
                physiciansFacilities.lastBackup = _facilities.lastBackup;
                physiciansFacilities.physiciansFacilities = _facilities.physiciansFacilities;
                return true;
            }
        }

        public static bool save(this physicianFacilityList physiciansFacilities, bool saveReadableFile = false) {
            return fileIO.writePhysiciansFacilities_toFile(physiciansFacilities, saveReadableFile);
        }

        /// <summary>
        /// Region-specific values come first and override country-wide ones with the same name,
        /// ignoring case. Example: the region holds timeout=30 and the country holds timeout=60 and
        /// theme=dark, so the result is timeout=30 plus theme=dark. If the region read is empty,
        /// the existing settings list stays and the country entries are merged into it. With a
        /// blank regionAbbrev, the first read uses that blank value and no merge happens.
        /// </summary>
        public static bool load(this settingsData _settingsData, string countryISO3) {
            var _data = fileIO.readSettingsData_fromFile(_settingsData.countryISO2, countryISO3, _settingsData.regionAbbrev);
            if (_data.Count > 0) {
                _settingsData.settings = _data;
            }
            if (!string.IsNullOrWhiteSpace(_settingsData.regionAbbrev)) {
                _data = fileIO.readSettingsData_fromFile(_settingsData.countryISO2, countryISO3, null);
                if (_data.Count > 0) {
                    foreach (var _itm in _data) {
                        var _hasOverride = _settingsData.settings.Find(x => x.name.ToLower() == _itm.name.ToLower());
                        if (_hasOverride == null) { _settingsData.settings.Add(_itm); }
                    }
                }
            }
            // Returns true whenever any settings end up present, including ones the instance held
            // before the call.
            if (_settingsData.settings.Count > 0) { return true; }
            return false;
        }

        public static bool save(this settingsData _settingsData, string regionName = null) {
            return fileIO.writeSettingsData_toFile(_settingsData, regionName);
        }

        /// <summary>
        /// Uses the same region-over-country merge as the settings load, keyed on listName ignoring
        /// case. A country list whose name matches is skipped as a whole, not merged item by item.
        /// </summary>
        public static bool load(this listData _listData, string countryISO3) {
            var _data = fileIO.readListData_fromFile(_listData.countryISO2, countryISO3, _listData.regionAbbrev);
            if (_data.Count > 0) {
                _listData.lists = _data;
            }
            if (!string.IsNullOrWhiteSpace(_listData.regionAbbrev)) {
                _data = fileIO.readListData_fromFile(_listData.countryISO2, countryISO3, null);
                if (_data.Count > 0) {
                    foreach (var _list in _data) {
                        var _hasOverride = _listData.lists.Find(x => x.listName.ToLower() == _list.listName.ToLower());
                        if (_hasOverride == null) { _listData.lists.Add(_list); }
                    }
                }
            }
            if (_listData.lists.Count > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Tries the region-specific schema first and falls back to the country-wide one, read with
        /// a null region, only when the region read has no fields. Whichever read wins replaces
        /// fields and settings outright; the two are never merged.
        /// </summary>
        public static bool load(this labRecordSchema _labRecordSchema, string countryISO3) {
            var _data = fileIO.readLabRecordSchema_fromFile(_labRecordSchema.countryISO2, countryISO3, _labRecordSchema.regionAbbrev);
            if (_data.fields.Count > 0) {
                _labRecordSchema.physicianFacilitySettings = _data.physicianFacilitySettings;
                _labRecordSchema.outputFormat = _data.outputFormat;
                // outputTextSettings is copied only for Delimited and FixedWidth output; for other
                // formats the instance keeps whatever value it already had.
                if (_labRecordSchema.outputFormat == models.outputFormat.Delimited || 
                    _labRecordSchema.outputFormat == models.outputFormat.FixedWidth) {
                        _labRecordSchema.outputTextSettings = _data.outputTextSettings;
                }
                _labRecordSchema.fields = _data.fields;
                return true;
            } 

            _data = fileIO.readLabRecordSchema_fromFile(_labRecordSchema.countryISO2, countryISO3, null);
            if (_data.fields.Count > 0) {
                _labRecordSchema.physicianFacilitySettings = _data.physicianFacilitySettings;
                _labRecordSchema.outputFormat = _data.outputFormat;
                if (_labRecordSchema.outputFormat == models.outputFormat.Delimited || 
                    _labRecordSchema.outputFormat == models.outputFormat.FixedWidth) {
                        _labRecordSchema.outputTextSettings = _data.outputTextSettings;
                }
                _labRecordSchema.fields = _data.fields;
                return true;
            } 
            return false;
        }

        public static bool load(this recordSet recordSet, bool loadFromBackup = false) {
            // The read is keyed on the instance's current fileName, which is then overwritten with
            // the value stored in the file.
            var _record = fileIO.readRecordSet_fromFile(recordSet.fileName, loadFromBackup);
            if (_record.records.Count == 0) {
                return false;
            } else {
                recordSet.id = _record.id;
                recordSet.friendlyName = _record.friendlyName;
                recordSet.friendlyDescription = _record.friendlyDescription;
                recordSet.regionAbbrev = _record.regionAbbrev;
                recordSet.fileName = _record.fileName;
                recordSet.created = _record.created;
                recordSet.createdBy = _record.createdBy;
                recordSet.modified = _record.modified;
                recordSet.modifiedBy = _record.modifiedBy;
                recordSet.lastBackup = _record.lastBackup;
                recordSet.records = _record.records;
                return true;
            }
        }

        public static bool save(this recordSet recordSet, bool saveReadableFile = false) {
            return fileIO.writeRecordSet_toFile(recordSet, saveReadableFile);
        }

    }
}
