/*
 * Holds one birth's place, mother and plurality details together with an open list of named form
 * fields in birthData. The two methods treat that list as a small key/value store matched by
 * identifier without regard to case: birthData_get reads a value and birthData_insertUpdate
 * overwrites or appends one, and either creates the list when it is still null.
 */
using System;
using System.Collections.Generic;

namespace models
{
    public class birthRecord
    {
        // vvv public properties vvv
        public string city { get; set; }

        public string stateName { get; set; }
        public string stateAbbr { get; set; }
        public string stateCode { get; set; }

        public string countyName { get; set; }
        public string countyCode { get; set; }

        public string zipcode { get; set; }
        public string zip4 { get; set; }
        public string zipPlus4 { get; set; }

        public string countryName { get; set; }
        public string countryISO2 { get; set; }
        public string countryISO3 { get; set; }


        public string motherFullName { get; set; }
        public string motherMaidenName { get; set; }
        public DateTime? motherDateOfBirth { get; set; }

        public string birthPlurality { get; set; }
        public string birthOrder { get; set; }

        public List<formField> birthData { get; set; }
        // ^^^ public properties ^^^

        public birthRecord() { return; }

        /// <summary>
        /// Returns the value of the first field whose identifier equals the argument ignoring case,
        /// so "Weight" finds a field stored as "weight". An unknown identifier returns
        /// String.Empty, the same result as a field whose value is empty.
        /// </summary>
        public string birthData_get(string identifier)
        {

            // Even a read replaces a null list with an empty one, so birthData is non-null after
            // any call to either method.
            if (birthData == null)
            {
                birthData = new List<formField>();
                return String.Empty;
            }
            foreach (formField f in birthData)
            {
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    return f.value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Overwrites the first case-insensitive match or appends a new field. For example, calling
        /// with "Weight" and then "weight" leaves one entry, still spelled "Weight", holding the
        /// second value.
        /// </summary>
        public void birthData_insertUpdate(string identifier, string value)
        {
            if (birthData == null)
            {
                birthData = new List<formField>();
                birthData.Add(new formField { identifier = identifier, value = value });
                return;
            }
            bool existingRecord = false;
            foreach (formField f in birthData)
            {
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    existingRecord = true;
                    f.value = value;
                    // Stopping at the first match means only that entry changes if duplicates were
                    // put into the list directly.
                    break;
                }
            }
            if (!existingRecord)
            {
                birthData.Add(new formField { identifier = identifier, value = value });
            }
        }
    }
}
