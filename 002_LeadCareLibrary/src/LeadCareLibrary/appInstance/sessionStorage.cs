/*
 * Persistable snapshot of the last session's choices (user, facility, country and region, record
 * set, export path) plus a list of named settings. sessionInstance copies these values out at
 * startup and writes them back when they change. The three constructors differ only in the country
 * and region they set; each starts with user "system", the modified time set to now, and an empty
 * settings list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorveDor
{
    public class sessionStorage
    {
        #region properties

        /// <summary>
        /// Set at construction and again by sessionInstance each time it saves a changed snapshot.
        /// </summary>
        public DateTime modified { get; set; }

        public string modifiedBy { get; set; }

        public DateTime written { get; set; }

        public string writtenBy { get; set; }

        public DateTime lastBackup { get; set; }

        public string userId { get; set; }

        public string facilityId { get; set; }

        public string countryISO2 { get; set; }

        public string regionAbbrev { get; set; }

        public string recordSetId { get; set; }

        public string recordSetFileName { get; set; }

        public string allUsersExportPath { get; set; }

        public List<models.settingItem> sessionSettings { get; set; }

        #endregion properties

        public sessionStorage()
        {
            this.modified = DateTime.Now;
            this.modifiedBy = "system";
            this.userId = "system";
            this.facilityId = string.Empty;
            this.countryISO2 = "US";
            this.regionAbbrev = string.Empty;
            this.recordSetId = string.Empty;
            this.recordSetFileName = string.Empty;
            this.sessionSettings = new List<models.settingItem>();
        }

        public sessionStorage(string countryISO2)
        {
            this.modified = DateTime.Now;
            this.modifiedBy = "system";
            this.userId = "system";
            this.facilityId = string.Empty;
            this.countryISO2 = countryISO2;
            this.regionAbbrev = string.Empty;
            this.recordSetId = string.Empty;
            this.recordSetFileName = string.Empty;
            this.sessionSettings = new List<models.settingItem>();
        }

        public sessionStorage(string countryISO2, string regionAbbrev)
        {
            this.modified = DateTime.Now;
            this.modifiedBy = "system";
            this.userId = "system";
            this.facilityId = string.Empty;
            this.countryISO2 = countryISO2;
            this.regionAbbrev = regionAbbrev;
            this.recordSetId = string.Empty;
            this.recordSetFileName = string.Empty;
            this.sessionSettings = new List<models.settingItem>();
        }

        /// <summary>
        /// Matches the name without regard to case and returns empty when the setting is missing or
        /// blank; otherwise the value is unescaped, so "a &amp;amp; b" comes back as "a &amp; b".
        /// </summary>
        public string getSetting(string settingItemName)
        {
            string retVal = string.Empty;
            models.settingItem q = this.sessionSettings.FirstOrDefault(x =>
                x.name.ToLower() == settingItemName.ToLower());

            if (q != null)
            {
                string settingItemValue = q.value;
                if (!string.IsNullOrWhiteSpace(settingItemValue))
                {
                    retVal = settingItemValue.UnescapeFromXMLStorage();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Matches the name without regard to case, so an existing entry keeps its original casing
        /// and only its value changes. The value is stored as given, and the whole snapshot is
        /// saved on every call.
        /// </summary>
        public void addOrUpdateSetting(string settingItemName, string settingItemValue)
        {
            models.settingItem q = this.sessionSettings.FirstOrDefault(x =>
                x.name.ToLower() == settingItemName.ToLower());

            if (q != null)
            {
                q.value = settingItemValue;
            }
            else
            {
                q = new models.settingItem();
                q.name = settingItemName;
                q.value = settingItemValue;
                this.sessionSettings.Add(q);
            }

            models.persistence_extensions.save(this, false);
        }

    }
}
