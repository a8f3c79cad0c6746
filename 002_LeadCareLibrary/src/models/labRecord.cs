/*
 * Describes one lab result: tracking stamps, the patient and specimen-test data, and the ids of
 * the physicians and facilities tied to it. Both constructors stamp created and modified with one
 * shared local time, take a fresh id from DorveDor.appInstance and create empty patient and test
 * objects. The parameterless one records the user as "system", while the other takes the user id
 * from its caller. The six physician/facility ids start empty and are resolved only at export,
 * when labRecord_JSONComplete looks each one up by id in the session's physician/facility list.
 */
using System;

namespace models
{
    public class labRecord
    {
        // vvv public properties vvv
        // vvv tracking vvv
        public string id { get; set; } // getLongId_uniqueToMillisecond()

        public System.DateTime created { get; set; }
        public string createdBy { get; set; }

        public System.DateTime modified { get; set; }
        public string modifiedBy { get; set; }
        // ^^^ tracking ^^^

        public patientData patient { get; set; }
        public specimenTestData testResult { get; set; }

        /// <summary>
        /// An id here that matches no entry in the session's physiciansFacilities list exports as
        /// null in labRecord_JSONComplete.
        /// </summary>
        public string carePhysicianId { get; set; }
        public string otherPhysicianId { get; set; }
        public string collectionFacilityId { get; set; }
        public string analysisFacilityId { get; set; }
        public string reportingFacilityId { get; set; }
        public string otherFacilityId { get; set; }
        // ^^^ public properties ^^^

        // vvv constructors vvv
        public labRecord()
        {
            // One timestamp is read once so that created and modified are exactly equal on a new
            // record.
            DateTime currentDateTimeStamp = DateTime.Now;
            string currentUserId = @"system";

            this.id = DorveDor.appInstance.getLongId_uniqueToMillisecond();

            this.created = currentDateTimeStamp;
            this.createdBy = currentUserId;

            this.modified = currentDateTimeStamp;
            this.modifiedBy = currentUserId;

            // Sub-objects are created up front so that a freshly built record can have patient and
            // testResult read without a null check.
            this.patient = new patientData();
            this.testResult = new specimenTestData();

            this.carePhysicianId = String.Empty;
            this.otherPhysicianId = String.Empty;
            this.collectionFacilityId = String.Empty;
            this.analysisFacilityId = String.Empty;
            this.reportingFacilityId = String.Empty;
            this.otherFacilityId = String.Empty;
            return;
        }

        /// <summary>
        /// Matches the parameterless constructor except that createdBy and modifiedBy take
        /// currentUserId as given, so a null argument is stored as null.
        /// </summary>
        public labRecord(string currentUserId)
        {
            DateTime currentDateTimeStamp = DateTime.Now;

            this.id = DorveDor.appInstance.getLongId_uniqueToMillisecond();

            this.created = currentDateTimeStamp;
            this.createdBy = currentUserId;

            this.modified = currentDateTimeStamp;
            this.modifiedBy = currentUserId;

            this.patient = new patientData();
            this.testResult = new specimenTestData();

            this.carePhysicianId = String.Empty;
            this.otherPhysicianId = String.Empty;
            this.collectionFacilityId = String.Empty;
            this.analysisFacilityId = String.Empty;
            this.reportingFacilityId = String.Empty;
            this.otherFacilityId = String.Empty;
            return;
        }
        // ^^^ constructors ^^^
    }
}
