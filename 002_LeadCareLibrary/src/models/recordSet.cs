/*
 * Represents a named set of lab records for one country and region, with tracking stamps and a
 * generated storage file name. The parameterless constructor leaves country, region, file name and
 * user empty. The other two read country and region from DorveDor.sessionInstance.sessionData and
 * build the file name from the creation time, region and id, so that session data has to be filled
 * before they run. The file-name helpers can rebuild the storage name at the current time or
 * produce a separate export name.
 */
using System;
using System.Collections.Generic;

namespace models
{
    public class recordSet
    {
        // vvv public properties vvv
        public string id { get; set; }
        public string friendlyName { get; set; }
        public string friendlyDescription { get; set; }
        public string countryISO2 { get; set; }
        public string regionAbbrev { get; set; }
        public string fileName { get; set; }

        // tracking
        public System.DateTime created { get; set; }
        public string createdBy { get; set; }

        public System.DateTime modified { get; set; }
        public string modifiedBy { get; set; }

        /// <summary>
        /// No constructor sets this, so a new set holds DateTime.MinValue until something assigns
        /// it.
        /// </summary>
        public System.DateTime lastBackup { get; set; }
        // tracking

        public List<labRecord> records { get; set; }
        // ^^^ public properties ^^^


        // vvv public methods vvv
        // vvv constructors vvv
        public recordSet()
        {
            DateTime currentDateTime = DateTime.Now;
            // Here createdBy and modifiedBy start as an empty string rather than null.
            string currentUserId = string.Empty;

            this.id = DorveDor.appInstance.getLongId_attachedToInstall();
            this.friendlyName = String.Empty;
            this.friendlyDescription = String.Empty;
            this.countryISO2 = String.Empty;
            this.regionAbbrev = String.Empty;
            this.fileName = String.Empty;

            // tracking
            this.created = currentDateTime;
            this.createdBy = currentUserId;

            this.modified = currentDateTime;
            this.modifiedBy = currentUserId;
            // tracking
            this.records = new List<labRecord>();
            return;
        }

        /// <summary>
        /// With a single string argument, recordSet("x") binds to this overload rather than the
        /// (friendlyName, friendlyDescription) one, because C# prefers a candidate that needs no
        /// default arguments; "x" therefore becomes the user id, not the name.
        /// </summary>
        public recordSet(string currentUserId)
        {
            DateTime currentDateTime = DateTime.Now;

            this.id = DorveDor.appInstance.getLongId_attachedToInstall();
            this.friendlyName = String.Empty;
            this.friendlyDescription = String.Empty;
            this.countryISO2 = DorveDor.sessionInstance.sessionData.countryISO2;
            this.regionAbbrev = DorveDor.sessionInstance.sessionData.regionAbbrev;
            // The name uses the same timestamp as created, so its minute matches the creation
            // stamp. A null regionAbbrev from the session would throw in ToLower.
            this.fileName = generateFileName(currentDateTime, this.id, regionAbbrev);

            // tracking
            this.created = currentDateTime;
            this.createdBy = currentUserId;

            this.modified = currentDateTime;
            this.modifiedBy = currentUserId;
            // tracking
            this.records = new List<labRecord>();
            return;
        }

        public recordSet(string friendlyName, string friendlyDescription = null)
        {
            DateTime currentDateTime = DateTime.Now;
            // Unlike the other constructors, this one takes the user from the session instead of
            // from an argument.
            string currentUserId = DorveDor.sessionInstance.sessionData.userId;

            this.id = DorveDor.appInstance.getLongId_attachedToInstall();
            this.friendlyName = friendlyName;
            // When omitted, friendlyDescription stays null, while the other constructors store
            // String.Empty.
            this.friendlyDescription = friendlyDescription;
            this.countryISO2 = DorveDor.sessionInstance.sessionData.countryISO2;
            this.regionAbbrev = DorveDor.sessionInstance.sessionData.regionAbbrev;
            this.fileName = generateFileName(currentDateTime, this.id, regionAbbrev);

            // tracking
            this.created = currentDateTime;
            this.createdBy = currentUserId;

            this.modified = currentDateTime;
            this.modifiedBy = currentUserId;
            // tracking
            this.records = new List<labRecord>();
            return;
        }
        // ^^^ constructors ^^^

        // vvv helpers vvv
        private string generateFileName(DateTime dtValue, string recordSetId, string regionIdentifier)
        {
            // The result has the form yyyy-MM-dd-HHmm-<region>-<id>.dat with the region
            // lowercased, so region "AB" with id "42" yields "...-ab-42.dat". The minute
            // resolution means two sets named in the same minute differ only by id.
            return dtValue.ToString(@"yyyy-MM-dd-HHmm")
                + "-" + regionIdentifier.ToLower() + "-" + recordSetId
                + @".dat";
        }

        /// <summary>
        /// Rebuilds fileName at the current time from this set's own region and id, replacing the
        /// name set at construction. It throws if regionAbbrev is null, which cannot happen after
        /// the parameterless constructor because that sets it to String.Empty.
        /// </summary>
        public void generateFileName()
        {
            DateTime exportDate = DateTime.Now;
            this.fileName = exportDate.ToString(@"yyyy-MM-dd-HHmm")
                + "-" + this.regionAbbrev.ToLower() + "-" + this.id
                + @".dat";
        }

        /// <summary>
        /// Produces LeadCare_&lt;REGION&gt;_yyyyMMdd_HHmmss_&lt;id&gt;.&lt;extension&gt;, with the
        /// region uppercased and a per-second time. The caller passes the extension without its
        /// period, so "json" ends the name in ".json", while ".json" would give "..json". The
        /// stored fileName is left unchanged.
        /// </summary>
        public string generateExportFileName(string fileName_extension_noPeriod)
        {
            DateTime exportDate = DateTime.Now;
            return @"LeadCare_" + this.regionAbbrev.ToUpper() + @"_" + exportDate.ToString(@"yyyyMMdd_HHmmss")
                + @"_" + this.id + @"." + fileName_extension_noPeriod;
        }
        // ^^^ helpers ^^^
        // ^^^ public methods ^^^
    }
}
