/*
 * Holds configuration for a country, and optionally one region within it: named setting values and
 * named lists of value/text items. Their countryISO2 and regionAbbrev decide which stored data the
 * persistence loads read. Setting names match ignoring case. Reads pass stored values through
 * UnescapeFromXMLStorage, while writes store values as given.
 */
using DorveDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace models {
    public class settingsData {

        public string countryISO2 { get; set; }
        public string regionAbbrev { get; set; }

        public List<settingItem> settings { get; set; }

        public settingsData() {
            this.countryISO2 = string.Empty;
            this.regionAbbrev = string.Empty;
            this.settings = new List<settingItem>();
        }

        public settingsData(string countryISO2) {
            this.countryISO2 = countryISO2;
            this.regionAbbrev = string.Empty;
            this.settings = new List<settingItem>();
        }

        public settingsData(string countryISO2, string regionAbbrev) {
            this.countryISO2 = countryISO2;
            this.regionAbbrev = regionAbbrev;
            this.settings = new List<settingItem>();
        }

        /// <summary>
        /// Missing and blank values both come back as an empty string, so a caller cannot tell an
        /// absent setting from an empty one.
        /// </summary>
        public string getSetting(string settingItemName) {
            var _rslt = string.Empty;
            var _existing = this.settings.FirstOrDefault(x => x.name.ToLower() == settingItemName.ToLower());
            if (_existing != null) {
                var _val = _existing.value;
                if (!string.IsNullOrWhiteSpace(_val)) {
                    _rslt = _val.UnescapeFromXMLStorage();
                }
            }
            return _rslt;
        }

        /// <summary>
        /// isGlobal is overwritten on update as well, so a call without the third argument resets
        /// an existing setting's flag to false.
        /// </summary>
        public void addOrUpdateSetting(string settingItemName, string settingItemValue, bool settingItemIsGlobal = false) {
            // Add a new setting, or replace an existing setting value with the given value
            var _existing = this.settings.FirstOrDefault(x => x.name.ToLower() == settingItemName.ToLower());
            if (_existing != null) {
                _existing.value = settingItemValue;
                _existing.isGlobal = settingItemIsGlobal;
            } else {
                _existing = new settingItem();
                _existing.name = settingItemName;
                _existing.value = settingItemValue;
                _existing.isGlobal = settingItemIsGlobal;
                this.settings.Add(_existing);
            }
        }
    }

    public class settingItem {

        public string name { get; set; }
        public string value { get; set; }
        public bool? isGlobal { get; set; }
    }

    /// <summary>
    /// An empty regionAbbrev selects the country-wide lists; the listData load merges in country
    /// lists only when it is non-blank.
    /// </summary>
    public class listData {

        public string countryISO2 { get; set; }
        public string regionAbbrev { get; set; }
        public List<itemList> lists { get; set; }

        public listData() {
            this.countryISO2 = string.Empty;
            this.regionAbbrev = string.Empty;
            this.lists = new List<itemList>();
        }
        
        public listData(string countryISO2) {
            this.countryISO2 = countryISO2;
            this.regionAbbrev = string.Empty;
            this.lists = new List<itemList>();
        }

        public listData(string countryISO2, string regionAbbrev) {
            this.countryISO2 = countryISO2;
            this.regionAbbrev = regionAbbrev;
            this.lists = new List<itemList>();
        }
    }

    public class itemList {

        public string listName { get; set; }
        public bool isDefaultOrGlobal { get; set; }
        public List<listItem> items { get; set; }
        
        /// <summary>
        /// New lists default to isDefaultOrGlobal = true, unless the second constructor is given
        /// false.
        /// </summary>
        public itemList() {
            this.listName = string.Empty;
            this.isDefaultOrGlobal = true;
            this.items = new List<listItem>();
        }

        public itemList(string listName, bool isDefaultOrGlobal = true) {
            this.listName = listName;
            this.isDefaultOrGlobal = isDefaultOrGlobal;
            this.items = new List<listItem>();
        }
    }

    public class listItem {
        
        public string value { get; set; }
        public string text { get; set; }
        public bool? isDefault { get; set; }

    }
}
