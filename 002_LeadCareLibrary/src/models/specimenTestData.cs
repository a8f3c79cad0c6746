/*
 * Holds one specimen's test record across four stages: collection, receipt, analysis and
 * reporting. Each stage has a date, some fixed string fields and a list of formField
 * identifier/value pairs. Every list has a get method and an upsert method, and both match
 * identifiers without regard to case by lowercasing each side. Reading a null list swaps in an
 * empty list, so a get can change the object.
 */
using System;
using System.Collections.Generic;

namespace models
{
    public class specimenTestData
    {
        // Collection Fields
        public DateTime? collectionDate { get; set; }
        public string specimenCollectionId { get; set; }
        /// <summary>
        /// Stays null until collectionData_get or collectionData_insertUpdate first runs on this
        /// object. After that it holds an empty or filled list.
        /// </summary>
        public List<formField> collectionData { get; set; }
        public string bloodSpecimenType { get; set; }

        // Specimen Fields
        public List<formField> specimenData { get; set; }
        public DateTime? receivedDate { get; set; }

        // Analysis Fields
        public DateTime? analysisDate { get; set; }
        public string specimenAnalysisId { get; set; }
        public List<formField> analysisData { get; set; }
        /// <summary>
        /// These result fields, like resultValue and resultUnits below, are plain strings; nothing
        /// in this class parses or checks them.
        /// </summary>
        public string resultBelowDetection { get; set; }
        public string resultAboveDetection { get; set; }
        public string resultValue { get; set; }
        public string resultUnits { get; set; }

        // Reporting Fields
        public DateTime? reportingDate { get; set; }
        public string specimenReportingId { get; set; }
        public List<formField> reportingData { get; set; }

        /// <summary>
        /// Leaves all four lists null; the accessor methods create them when first used.
        /// </summary>
        public specimenTestData()
        {

        }
        /// <summary>
        /// Get the collection data element
        /// </summary>
        public string collectionData_get(string identifier)
        {
            // When the list is null, an empty list is stored and an empty string returned. A
            // caller therefore cannot tell a missing field from one whose stored value is an empty
            // string.
            if (this.collectionData == null)
            {
                this.collectionData = new List<formField>();
                return string.Empty;
            }
            foreach (formField f in this.collectionData)
            {
                // Comparison uses the culture-sensitive ToLower, so "Lab_ID" matches "lab_id". A
                // null stored identifier throws. A null argument also throws once the list has
                // entries. When two entries differ only in case, the earlier one is returned.
                if (f.identifier.ToLower() == identifier.ToLower()) { return f.value; }
            }
            return string.Empty;
        }
        /// <summary>
        /// Upserts a collection data field
        /// </summary>
        public void collectionData_insertUpdate(string identifier, string value)
        {
            // First write to a null list just creates it with this one entry; there is nothing to
            // check for duplicates.
            if (this.collectionData == null)
            {
                this.collectionData = new List<formField>();
                this.collectionData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
                return;
            }
            bool exists = false;
            foreach (formField f in this.collectionData)
            {
                // The break means only the first case-insensitive match is updated. That is the
                // same entry the get method returns, so reads and writes stay consistent even if
                // the public list holds near-duplicates.
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    exists = true;
                    f.value = value;
                    break;
                }
            }
            if (!exists)
            {
                // The identifier keeps the casing of the first insert. A later upsert such as
                // "LAB_ID" after "lab_id" changes only the value, not the stored name.
                this.collectionData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
            }
        }
        /// <summary>
        /// Get the specimen data element
        /// </summary>
        public string specimenData_get(string identifier)
        {
            // Same lazy creation and empty-string result as the collection getter, applied to
            // specimenData.
            if (this.specimenData == null)
            {
                this.specimenData = new List<formField>();
                return string.Empty;
            }
            foreach (formField f in this.specimenData)
            {
                // First case-insensitive match wins; a null identifier on either side throws.
                if (f.identifier.ToLower() == identifier.ToLower()) { return f.value; }
            }
            return string.Empty;
        }
        /// <summary>
        /// Upserts a specimen data field
        /// </summary>
        public void specimenData_insertUpdate(string identifier, string value)
        {
            // Mirrors the collection upsert: create on first write, else overwrite the first match
            // or append.
            if (this.specimenData == null)
            {
                this.specimenData = new List<formField>();
                this.specimenData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
                return;
            }
            bool exists = false;
            foreach (formField f in this.specimenData)
            {
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    exists = true;
                    f.value = value;
                    break;
                }
            }
            if (!exists)
            {
                this.specimenData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
            }
        }
        /// <summary>
        /// Get the analysis data element
        /// </summary>
        public string analysisData_get(string identifier)
        {
            // Analysis lookup follows the same rules; a missing list or field yields an empty
            // string.
            if (this.analysisData == null)
            {
                this.analysisData = new List<formField>();
                return string.Empty;
            }
            foreach (formField f in this.analysisData)
            {
                if (f.identifier.ToLower() == identifier.ToLower()) { return f.value; }
            }
            return string.Empty;
        }
        /// <summary>
        /// Upserts a analysis data field
        /// </summary>
        public void analysisData_insertUpdate(string identifier, string value)
        {

            // Analysis upsert creates the list with one entry when it is null and returns at once.
            if (this.analysisData == null)
            {
                this.analysisData = new List<formField>();
                this.analysisData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
                return;
            }

            bool exists = false;
            foreach (formField f in this.analysisData)
            {
                // Updates only the first matching entry, then stops scanning.
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    exists = true;
                    f.value = value;
                    break;
                }
            }
            if (!exists)
            {
                this.analysisData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
            }
        }
        /// <summary>
        /// Get the reporting data element
        /// </summary>
        public string reportingData_get(string identifier)
        {
            // Reporting lookup; as with the others, calling it on a fresh object leaves
            // reportingData as an empty list rather than null.
            if (this.reportingData == null)
            {
                this.reportingData = new List<formField>();
                return string.Empty;
            }
            foreach (formField f in this.reportingData)
            {
                if (f.identifier.ToLower() == identifier.ToLower()) { return f.value; }
            }
            return string.Empty;
        }
        /// <summary>
        /// Upserts a reporting data field
        /// </summary>
        public void reportingData_insertUpdate(string identifier, string value)
        {
            // Reporting upsert follows the same create, overwrite or append order.
            if (this.reportingData == null)
            {
                this.reportingData = new List<formField>();
                this.reportingData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
                return;
            }
            bool exists = false;
            foreach (formField f in this.reportingData)
            {
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    exists = true;
                    f.value = value;
                    break;
                }
            }
            // Reached only when no existing identifier matched case-insensitively, so each call
            // adds at most one entry.
            if (!exists)
            {
                this.reportingData.Add(new formField()
                {
                    identifier = identifier,
                    value = value
                });
            }
        }
    }
}
