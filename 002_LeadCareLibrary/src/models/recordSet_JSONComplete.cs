/*
 * Builds the export form of a record set. recordSet_JSONComplete copies a recordSet's descriptive
 * fields and wraps each labRecord in a labRecord_JSONComplete. Stored user and physician/facility
 * ids are replaced with full objects found by id in the current session's lists. Each object found
 * is duplicated through exportCopy before its tracking and role-flag fields are cleared, so the
 * session's own users and physicians/facilities keep their values. The parameterless constructors
 * give empty defaults with a freshly generated id.
 */
using System;
using System.Collections.Generic;

namespace models
{
    public class recordSet_JSONComplete
    {
        // vvv public properties vvv
        public string id { get; set; }
        public string friendlyName { get; set; }
        public string friendlyDescription { get; set; }
        public string countryISO2 { get; set; }
        public string regionAbbrev { get; set; }
        public string fileName { get; set; }

        // tracking
        public System.DateTime modified { get; set; }
        /// <summary>
        /// Unlike recordSet, this holds the full user object rather than its id, and it carries no
        /// created/createdBy pair.
        /// </summary>
        public appUser modifiedBy { get; set; }
        // tracking

        public List<labRecord_JSONComplete> records { get; set; }
        // ^^^ public properties ^^^

        public recordSet_JSONComplete()
        {
            System.DateTime fallbackDateTime = System.DateTime.Now;

            // A new install-attached id is generated even here, so an empty instance never has a
            // null id.
            this.id = DorveDor.appInstance.getLongId_attachedToInstall();
            this.friendlyName = string.Empty;
            this.friendlyDescription = string.Empty;
            this.countryISO2 = string.Empty;
            this.regionAbbrev = string.Empty;
            this.fileName = string.Empty;

            // tracking
            this.modified = fallbackDateTime;
            this.modifiedBy = new appUser();
            // tracking
            this.records = new List<labRecord_JSONComplete>();
            return;
        }
        /// <summary>
        /// Requires DorveDor.sessionInstance.sessionData with usersData.appUsers loaded, and it
        /// throws on a null _recordSet or a null records list. The modified time is copied from the
        /// source rather than restamped.
        /// </summary>
        public recordSet_JSONComplete(recordSet _recordSet)
        {
            this.id = _recordSet.id;
            this.friendlyName = _recordSet.friendlyName;
            this.friendlyDescription = _recordSet.friendlyDescription;
            this.countryISO2 = _recordSet.countryISO2;
            this.regionAbbrev = _recordSet.regionAbbrev;
            this.fileName = _recordSet.fileName;

            // tracking
            this.modified = _recordSet.modified;
            // List.Find returns null when no user has that exact id, and exportCopy passes null
            // through, so an unknown or empty modifiedBy exports as null.
            this.modifiedBy = labRecord_JSONComplete.exportCopy(DorveDor.sessionInstance.sessionData.usersData.appUsers.Find(x => x.id == _recordSet.modifiedBy));
            if (this.modifiedBy != null)
            {
                // Only the copy is changed here, which keeps the exported user free of its own
                // tracking references while the session's user keeps them.
                this.modifiedBy.createdBy = null;
                this.modifiedBy.modifiedBy = null;
            }
            // tracking

            this.records = new List<labRecord_JSONComplete>();
            // Records are converted in list order, so the export keeps the same order as the
            // source set.
            foreach (labRecord labRecord in _recordSet.records)
            {
                this.records.Add(new labRecord_JSONComplete(labRecord));
            }
            return;
        }

    }

    /// <summary>
    /// Export form of one labRecord in which each physician/facility id is replaced by a stripped
    /// copy of the matching session object, or by null when nothing matches.
    /// </summary>
    public class labRecord_JSONComplete
    {
        // vvv public properties vvv
        // vvv tracking vvv
        public string id { get; set; } // getLongId_uniqueToMillisecond()

        public System.DateTime modified { get; set; }
        public appUser modifiedBy { get; set; }
        // ^^^ tracking ^^^

        public patientData patient { get; set; }
        public specimenTestData testResult { get; set; }

        public physicianFacility carePhysician { get; set; }
        public physicianFacility otherPhysician { get; set; }
        public physicianFacility collectionFacility { get; set; }
        public physicianFacility analysisFacility { get; set; }
        public physicianFacility reportingFacility { get; set; }
        public physicianFacility otherFacility { get; set; }
        // ^^^ public properties ^^^

        public labRecord_JSONComplete()
        {
            // This constructor gives empty but non-null defaults for every object field, whereas
            // the converting constructor can leave them null.
            System.DateTime currentDateTimeStamp = System.DateTime.Now;

            this.id = DorveDor.appInstance.getLongId_uniqueToMillisecond();

            this.modified = currentDateTimeStamp;
            this.modifiedBy = new appUser();

            this.patient = new patientData();
            this.testResult = new specimenTestData();

            this.carePhysician = new physicianFacility();
            this.otherPhysician = new physicianFacility();
            this.collectionFacility = new physicianFacility();
            this.analysisFacility = new physicianFacility();
            this.reportingFacility = new physicianFacility();
            this.otherFacility = new physicianFacility();
            return;
        }

        /// <summary>
        /// Every physician/facility lookup and the user lookup read the current session, so
        /// exporting the same labRecord under another session can give different objects.
        /// </summary>
        public labRecord_JSONComplete(labRecord _labRecord)
        {
            this.id = _labRecord.id;

            this.modified = _labRecord.modified;
            this.modifiedBy = exportCopy(DorveDor.sessionInstance.sessionData.usersData.appUsers.Find(x => x.id == _labRecord.modifiedBy));
            if (this.modifiedBy != null)
            {
                this.modifiedBy.createdBy = null;
                this.modifiedBy.modifiedBy = null;
            }

            // The patient and testResult values are assigned directly rather than passed through
            // exportCopy, so they are the same objects the source labRecord holds.
            this.patient = _labRecord.patient;
            this.testResult = _labRecord.testResult;

            // Each Find is a linear scan matching the id exactly; ids left as String.Empty usually
            // find nothing and yield null.
            this.carePhysician = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.carePhysicianId));
            this.otherPhysician = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.otherPhysicianId));
            this.collectionFacility = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.collectionFacilityId));
            this.analysisFacility = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.analysisFacilityId));
            this.reportingFacility = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.reportingFacilityId));
            this.otherFacility = exportCopy(DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _labRecord.otherFacilityId));

            // The purge has to come after the six lookups, because it clears fields on the copies
            // they return.
            purgeExtraneousPhysicianFacilityData();
            return;
        }

        /// <summary>
        /// A copy of a session user or physician/facility, so that purging its export fields leaves the session's own object as it was.
        /// </summary>
        internal static T exportCopy<T>(T source) where T : class
        {
            if (source == null)
                return null;
            T copy = (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
            Newtonsoft.Json.JsonConvert.PopulateObject(Newtonsoft.Json.JsonConvert.SerializeObject(source), copy);
            return copy;
        }

        /// <summary>
        /// For each of the six linked objects that is present, this clears the six role flags and
        /// both tracking fields so that the export carries only the physician/facility's own
        /// details. Null links from unmatched ids are skipped.
        /// </summary>
        private void purgeExtraneousPhysicianFacilityData()
        {
            if (this.carePhysician != null)
            {
                this.carePhysician.isCarePhysician = null;
                this.carePhysician.isOtherPhysician = null;
                this.carePhysician.isCollectionFacility = null;
                this.carePhysician.isAnalysisFacility = null;
                this.carePhysician.isReportingFacility = null;
                this.carePhysician.isOtherFacility = null;
                this.carePhysician.createdBy = null;
                this.carePhysician.modifiedBy = null;
            }
            if (this.otherPhysician != null)
            {
                this.otherPhysician.isCarePhysician = null;
                this.otherPhysician.isOtherPhysician = null;
                this.otherPhysician.isCollectionFacility = null;
                this.otherPhysician.isAnalysisFacility = null;
                this.otherPhysician.isReportingFacility = null;
                this.otherPhysician.isOtherFacility = null;
                this.otherPhysician.createdBy = null;
                this.otherPhysician.modifiedBy = null;
            }
            if (this.collectionFacility != null)
            {
                this.collectionFacility.isCarePhysician = null;
                this.collectionFacility.isOtherPhysician = null;
                this.collectionFacility.isCollectionFacility = null;
                this.collectionFacility.isAnalysisFacility = null;
                this.collectionFacility.isReportingFacility = null;
                this.collectionFacility.isOtherFacility = null;
                this.collectionFacility.createdBy = null;
                this.collectionFacility.modifiedBy = null;
            }
            if (this.analysisFacility != null)
            {
                this.analysisFacility.isCarePhysician = null;
                this.analysisFacility.isOtherPhysician = null;
                this.analysisFacility.isCollectionFacility = null;
                this.analysisFacility.isAnalysisFacility = null;
                this.analysisFacility.isReportingFacility = null;
                this.analysisFacility.isOtherFacility = null;
                this.analysisFacility.createdBy = null;
                this.analysisFacility.modifiedBy = null;
            }
            if (this.reportingFacility != null)
            {
                this.reportingFacility.isCarePhysician = null;
                this.reportingFacility.isOtherPhysician = null;
                this.reportingFacility.isCollectionFacility = null;
                this.reportingFacility.isAnalysisFacility = null;
                this.reportingFacility.isReportingFacility = null;
                this.reportingFacility.isOtherFacility = null;
                this.reportingFacility.createdBy = null;
                this.reportingFacility.modifiedBy = null;
            }
            if (this.otherFacility != null)
            {
                this.otherFacility.isCarePhysician = null;
                this.otherFacility.isOtherPhysician = null;
                this.otherFacility.isCollectionFacility = null;
                this.otherFacility.isAnalysisFacility = null;
                this.otherFacility.isReportingFacility = null;
                this.otherFacility.isOtherFacility = null;
                this.otherFacility.createdBy = null;
                this.otherFacility.modifiedBy = null;
            }
        }
    }
}
