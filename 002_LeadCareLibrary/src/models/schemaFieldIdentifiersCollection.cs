/*
 * Sorts a schema's lab-record field identifiers into per-group lists and flags, so other code can
 * tell which identifiers belong to the app user, to each physician or facility group, or to the
 * lab record itself, and which must be filled. populate lowercases each identifier, routes it by
 * prefix, rewrites some location suffixes to one canonical form, and marks an identifier required
 * when its field disallows empty values. It then calls two private helpers, which make sure the
 * app-user names, each physician or facility group present, and always the reporting facility end
 * up with at least one required name identifier. Last, it adds each group's _id identifier to the
 * lab record's required list.
 */
using System.Linq;

namespace models
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds what populate produces: for each group, a has_ flag that turns true once an identifier
    /// is filed under it, and lists of all, required, data and ident identifiers. Everything stored
    /// is lowercased. Ordinary physician, facility and lab-record identifiers are also
    /// suffix-rewritten, so any lookup must use that same canonical form.
    /// </summary>
    public class schemaFieldIdentifiersCollection
    {
        /// <summary>
        /// populate sets these flags only inside its loop and never back to false. The helper
        /// methods add identifiers without touching them, so a list can be non-empty while its flag
        /// is false, as with the name the reporting-facility helper adds when the schema has no
        /// reportingfacility_ fields.
        /// </summary>
        public bool has_reporter_fieldIDs { get; set; }
        public bool has_reporter_data_fieldIDs { get; set; }
        public bool has_recorder_fieldIDs { get; set; }
        public bool has_recorder_data_fieldIDs { get; set; }
        
        /// <summary>
        /// The appUser group collects both reporter_ and recorder_ identifiers with the prefix
        /// swapped to appuser_, so a schema carrying reporter_firstname and recorder_firstname
        /// yields a single appuser_firstname.
        /// </summary>
        public bool has_appUser_fieldIDs { get; set; }
        public bool has_appUser_required_fieldIDs { get; set; }
        public bool has_appUser_data_fieldIDs { get; set; }
        
        /// <summary>
        /// The physicianFacility flags and lists pool every physician and facility group; each of
        /// the six group prefixes handled in populate also feeds these.
        /// </summary>
        public bool has_physicianFacility_fieldIDs { get; set; }
        public bool has_physicianFacility_data_fieldIDs { get; set; }
        public bool has_physicianFacility_ident_fieldIDs { get; set; }

        public bool has_carePhysician_fieldIDs { get; set; }
        public bool has_carePhysician_required_fieldIDs { get; set; }
        public bool has_carePhysician_data_fieldIDs { get; set; }
        /// <summary>
        /// The _ident_ flags of the physician and facility groups have no matching group list;
        /// their identifiers are kept only in physicianFacility_ident_fieldIDs and in the group's
        /// general field list.
        /// </summary>
        public bool has_carePhysician_ident_fieldIDs { get; set; }
        
        public bool has_otherPhysician_fieldIDs { get; set; }
        public bool has_otherPhysician_required_fieldIDs { get; set; }
        public bool has_otherPhysician_data_fieldIDs { get; set; }
        public bool has_otherPhysician_ident_fieldIDs { get; set; }
        
        public bool has_analysisFacility_fieldIDs { get; set; }
        public bool has_analysisFacility_required_fieldIDs { get; set; }
        public bool has_analysisFacility_data_fieldIDs { get; set; }
        public bool has_analysisFacility_ident_fieldIDs { get; set; }
        
        public bool has_collectionFacility_fieldIDs { get; set; }
        public bool has_collectionFacility_required_fieldIDs { get; set; }
        public bool has_collectionFacility_data_fieldIDs { get; set; }
        public bool has_collectionFacility_ident_fieldIDs { get; set; }
        
        public bool has_reportingFacility_fieldIDs { get; set; }
        public bool has_reportingFacility_required_fieldIDs { get; set; }
        public bool has_reportingFacility_data_fieldIDs { get; set; }
        public bool has_reportingFacility_ident_fieldIDs { get; set; }
        
        public bool has_otherFacility_fieldIDs { get; set; }
        public bool has_otherFacility_required_fieldIDs { get; set; }
        public bool has_otherFacility_data_fieldIDs { get; set; }
        public bool has_otherFacility_ident_fieldIDs { get; set; }
        
        /// <summary>
        /// Every identifier in the schema, lowercased but neither prefix-swapped nor
        /// suffix-rewritten, in input order with duplicates kept. The constructor doesn't create
        /// it, so it is null until populate assigns it.
        /// </summary>
        public List<string> schema_fieldIDs { get; set; }
        
        /// <summary>
        /// reporter_fieldIDs and recorder_fieldIDs take every matching identifier without a
        /// duplicate check, while their _data_ lists skip repeats.
        /// </summary>
        public List<string> reporter_fieldIDs { get; set; }
        public List<string> reporter_data_fieldIDs { get; set; }
        public List<string> recorder_fieldIDs { get; set; }
        public List<string> recorder_data_fieldIDs { get; set; }
        
        /// <summary>
        /// Filled first with prefix-swapped identifiers and then by
        /// getAdditionalRequiredFieldIDs_reporterRecorder, which can add appuser_fullname,
        /// appuser_firstname or appuser_lastname even when the schema has no reporter or recorder
        /// field.
        /// </summary>
        public List<string> appUser_fieldIDs { get; set; }
        public List<string> appUser_required_fieldIDs { get; set; }
        public List<string> appUser_data_fieldIDs { get; set; }
        
        /// <summary>
        /// physicianFacility_fieldIDs and the group field lists below skip duplicates. The _data_
        /// and _ident_ lists append each match as it comes, so a repeated data identifier appears
        /// twice there.
        /// </summary>
        public List<string> physicianFacility_fieldIDs { get; set; }
        public List<string> physicianFacility_data_fieldIDs { get; set; }
        public List<string> physicianFacility_ident_fieldIDs { get; set; }

        /// <summary>
        /// Each physician or facility group's required list holds identifiers whose schema field
        /// has allowEmpty false, plus any name identifier that
        /// getAdditionalRequiredFieldIDs_byPhysFacType makes required.
        /// </summary>
        public List<string> carePhysician_fieldIDs { get; set; }
        public List<string> carePhysician_required_fieldIDs { get; set; }
        public List<string> carePhysician_data_fieldIDs { get; set; }

        public List<string> otherPhysician_fieldIDs { get; set; }
        public List<string> otherPhysician_required_fieldIDs { get; set; }
        public List<string> otherPhysician_data_fieldIDs { get; set; }

        public List<string> collectionFacility_fieldIDs { get; set; }
        public List<string> collectionFacility_required_fieldIDs { get; set; }
        public List<string> collectionFacility_data_fieldIDs { get; set; }

        public List<string> analysisFacility_fieldIDs { get; set; }
        public List<string> analysisFacility_required_fieldIDs { get; set; }
        public List<string> analysisFacility_data_fieldIDs { get; set; }
        
        public List<string> reportingFacility_fieldIDs { get; set; }
        public List<string> reportingFacility_required_fieldIDs { get; set; }
        public List<string> reportingFacility_data_fieldIDs { get; set; }
        
        public List<string> otherFacility_fieldIDs { get; set; }
        public List<string> otherFacility_required_fieldIDs { get; set; }
        public List<string> otherFacility_data_fieldIDs { get; set; }
        
        /// <summary>
        /// Identifiers that match none of the known prefixes land here after suffix rewriting,
        /// appended without duplicate checks. labRecord_required_fieldIDs also receives one group
        /// _id entry, such as carephysician_id, for each physician or facility group that has a
        /// required identifier.
        /// </summary>
        public List<string> labRecord_fieldIDs { get; set; }
        public List<string> labRecord_required_fieldIDs { get; set; }
        public List<string> labRecord_data_fieldIDs { get; set; }

        /// <summary>
        /// Starts every flag false and every group list empty, so populate can call Add and
        /// Contains without null checks; schema_fieldIDs is left for populate to assign.
        /// </summary>
        public schemaFieldIdentifiersCollection()
        {
            has_reporter_fieldIDs = false;
            has_reporter_data_fieldIDs = false;
            has_recorder_fieldIDs = false;
            has_recorder_data_fieldIDs = false;
            
            has_appUser_fieldIDs = false;
            has_appUser_required_fieldIDs = false;
            has_appUser_data_fieldIDs = false;
            
            has_physicianFacility_fieldIDs = false;
            has_physicianFacility_data_fieldIDs = false;
            has_physicianFacility_ident_fieldIDs = false;

            has_carePhysician_fieldIDs = false;
            has_carePhysician_required_fieldIDs = false;
            has_carePhysician_data_fieldIDs = false;
            has_carePhysician_ident_fieldIDs = false;
            
            has_otherPhysician_fieldIDs = false;
            has_otherPhysician_required_fieldIDs = false;
            has_otherPhysician_data_fieldIDs = false;
            has_otherPhysician_ident_fieldIDs = false;
            
            has_analysisFacility_fieldIDs = false;
            has_analysisFacility_required_fieldIDs = false;
            has_analysisFacility_data_fieldIDs = false;
            has_analysisFacility_ident_fieldIDs = false;
            
            has_collectionFacility_fieldIDs = false;
            has_collectionFacility_required_fieldIDs = false;
            has_collectionFacility_data_fieldIDs = false;
            has_collectionFacility_ident_fieldIDs = false;
            
            has_reportingFacility_fieldIDs = false;
            has_reportingFacility_required_fieldIDs = false;
            has_reportingFacility_data_fieldIDs = false;
            has_reportingFacility_ident_fieldIDs = false;
            
            has_otherFacility_fieldIDs = false;
            has_otherFacility_required_fieldIDs = false;
            has_otherFacility_data_fieldIDs = false;
            has_otherFacility_ident_fieldIDs = false;
            
            reporter_fieldIDs = new List<string>();
            reporter_data_fieldIDs = new List<string>();
            recorder_fieldIDs = new List<string>();
            recorder_data_fieldIDs = new List<string>();
            
            appUser_fieldIDs = new List<string>();
            appUser_data_fieldIDs = new List<string>();
            appUser_required_fieldIDs = new List<string>();
            
            physicianFacility_fieldIDs = new List<string>();
            physicianFacility_data_fieldIDs = new List<string>();
            physicianFacility_ident_fieldIDs = new List<string>();
            
            carePhysician_fieldIDs = new List<string>();
            carePhysician_required_fieldIDs = new List<string>();
            carePhysician_data_fieldIDs = new List<string>();
            
            otherPhysician_fieldIDs = new List<string>();
            otherPhysician_required_fieldIDs = new List<string>();
            otherPhysician_data_fieldIDs = new List<string>();

            collectionFacility_fieldIDs = new List<string>();
            collectionFacility_required_fieldIDs = new List<string>();
            collectionFacility_data_fieldIDs = new List<string>();
            
            analysisFacility_fieldIDs = new List<string>();
            analysisFacility_required_fieldIDs = new List<string>();
            analysisFacility_data_fieldIDs = new List<string>();
            
            reportingFacility_fieldIDs = new List<string>();
            reportingFacility_required_fieldIDs = new List<string>();
            reportingFacility_data_fieldIDs = new List<string>();
            
            otherFacility_fieldIDs = new List<string>();
            otherFacility_required_fieldIDs = new List<string>();
            otherFacility_data_fieldIDs = new List<string>();
            
            labRecord_fieldIDs = new List<string>();
            labRecord_required_fieldIDs = new List<string>();
            labRecord_data_fieldIDs = new List<string>();
        }

        /// <summary>
        /// Routes each schema field by its lowercased identifier through a chain of prefix tests,
        /// then runs the name-completion helpers and the _id pass. Nothing is cleared first, so a
        /// second call on the same instance adds to the earlier results. A null list throws from
        /// Select, and a field with a null fieldIdentifier throws at ToLower.
        /// </summary>
        public void populate(List<labRecordField> _schemaFields)
        {
            // Built before the loop from the raw identifiers, so rewrites made later, such as
            // _statename to _stateabbr, never show up here.
            this.schema_fieldIDs = _schemaFields.Select(x => x.fieldIdentifier.ToLower()). ToList();
            
            // Reused across fields; each reporter or recorder branch overwrites it before use, so
            // no value carries over from one field to the next.
            string appUser_fieldID = string.Empty;
            foreach(labRecordField f in _schemaFields)
            {
                // isHandled makes the prefix tests below act like an else-if chain. An identifier
                // matched by none of them falls through to the lab-record branch at the end.
                bool isHandled = false;
                string fieldID = f.fieldIdentifier.ToLower();
                // Example: reporter_data_phone becomes appuser_data_phone. It lands in
                // reporter_fieldIDs, appUser_fieldIDs, reporter_data_fieldIDs and
                // appUser_data_fieldIDs, and also in appUser_required_fieldIDs when allowEmpty is
                // false. string.Replace swaps every occurrence of reporter_ in the identifier, not
                // only the leading one.
                if (fieldID.StartsWith("reporter_"))
                {
                    isHandled = true;
                    this.has_reporter_fieldIDs = true;
                    // Appended without a Contains check, unlike the appUser lists that follow.
                    this.reporter_fieldIDs.Add(fieldID);
                    this.has_appUser_fieldIDs = true;
                    appUser_fieldID = fieldID.Replace("reporter_", "appuser_");
                    if (!this.appUser_fieldIDs.Contains(appUser_fieldID))
                    {
                        this.appUser_fieldIDs.Add(appUser_fieldID);
                    }
                    // allowEmpty false on the source field is what makes the appuser identifier
                    // required; the class has no required list for reporter or recorder
                    // identifiers themselves.
                    if (!f.allowEmpty)
                    {
                        this.has_appUser_required_fieldIDs = true;
                        if(!this.appUser_required_fieldIDs.Contains(appUser_fieldID))
                        {
                            this.appUser_required_fieldIDs.Add(appUser_fieldID);
                        }
                    }
                    // Data identifiers were already added to reporter_fieldIDs and
                    // appUser_fieldIDs above; this step only adds them to the two data lists as
                    // well.
                    if(fieldID.StartsWith("reporter_data_"))
                    {
                        this.has_reporter_data_fieldIDs = true;
                        if(!this.reporter_data_fieldIDs.Contains(fieldID))
                        {
                            this.reporter_data_fieldIDs.Add(fieldID);
                        }
                        this.has_appUser_data_fieldIDs = true;
                        if (!this.appUser_data_fieldIDs.Contains(appUser_fieldID))
                        {
                            this.appUser_data_fieldIDs.Add(appUser_fieldID);
                        }
                    }
                }
                // Same steps as the reporter branch, with recorder_ swapped for appuser_. Both
                // branches share the appUser lists and check Contains, so a field present under
                // both prefixes is stored once there, and it is required if either source field
                // disallows empty.
                if (!isHandled && fieldID.StartsWith("recorder_"))
                {
                    isHandled = true;
                    this.has_recorder_fieldIDs = true;
                    this.recorder_fieldIDs.Add(fieldID);
                    this.has_appUser_fieldIDs = true;
                    appUser_fieldID = fieldID.Replace("recorder_", "appuser_");
                    if (!this.appUser_fieldIDs.Contains(appUser_fieldID))
                    {
                        this.appUser_fieldIDs.Add(appUser_fieldID);
                    }
                    if (!f.allowEmpty)
                    {
                        this.has_appUser_required_fieldIDs = true;
                        if(!this.appUser_required_fieldIDs.Contains(appUser_fieldID))
                        {
                            this.appUser_required_fieldIDs.Add(appUser_fieldID);
                        }
                    }
                    if(fieldID.StartsWith("recorder_data_"))
                    {
                        this.has_recorder_data_fieldIDs = true;
                        if(!this.recorder_data_fieldIDs.Contains(fieldID))
                        {
                            this.recorder_data_fieldIDs.Add(fieldID);
                        }
                        this.has_appUser_data_fieldIDs = true;
                        if (!this.appUser_data_fieldIDs.Contains(appUser_fieldID))
                        {
                            this.appUser_data_fieldIDs.Add(appUser_fieldID);
                        }
                    }
                }
                // Every physician and facility branch has the same shape. _data_ identifiers go to
                // the pooled and group data lists, _ident_ identifiers go only to the pooled ident
                // list, and any other identifier has its location suffix rewritten. All three
                // kinds then go to the pooled and group field lists and, if required, to the group
                // required list.
                if (!isHandled && fieldID.StartsWith("carephysician_"))
                {
                    if(fieldID.StartsWith("carephysician_data_"))
                    {
                        // Data identifiers are appended to both data lists without a Contains
                        // check and keep their original suffix.
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_carePhysician_data_fieldIDs = true;
                        this.carePhysician_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("carephysician_ident_"))
                    {
                        // There is no group-level ident list, so only this flag records the
                        // group's ident identifiers; they still reach carePhysician_fieldIDs
                        // below.
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_carePhysician_ident_fieldIDs = true;
                    }
                    else
                    {
                        // Each test checks the current identifier, but no rewritten suffix matches
                        // a later test. Example: carephysician_statecode becomes
                        // carephysician_stateabbr, the same result as carephysician_statename, and
                        // the Contains checks below keep a single copy when a schema has both.
                        if(fieldID.EndsWith("_countyname"))
                        {
                            // Replace rewrites every occurrence of the suffix text in the
                            // identifier, not only the trailing one.
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if(fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if(fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    // Reached by data, ident and ordinary identifiers alike, so
                    // carePhysician_fieldIDs holds all three kinds. Data and ident identifiers
                    // keep their unrewritten suffix.
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }
                    this.has_carePhysician_fieldIDs = true;
                    if(!this.carePhysician_fieldIDs.Contains(fieldID))
                    {
                        this.carePhysician_fieldIDs.Add(fieldID);
                    }
                    // A required field adds the rewritten identifier to the group's required list
                    // and adds carephysician_id to the lab record's required list. The _id is
                    // added only once, however many required fields the group has.
                    if (!f.allowEmpty)
                    {
                        this.has_carePhysician_required_fieldIDs = true;
                        if(!this.carePhysician_required_fieldIDs.Contains(fieldID))
                        {
                            this.carePhysician_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("carephysician_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("carephysician_id");
                        }
                    }
                    isHandled = true;
                }
                // Mirrors the carephysician_ branch, using the otherPhysician lists and
                // otherphysician_id.
                if (!isHandled && fieldID.StartsWith("otherphysician_"))
                {
                    
                    if(fieldID.StartsWith("otherphysician_data_"))
                    {
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_otherPhysician_data_fieldIDs = true;
                        this.otherPhysician_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("otherphysician_ident_"))
                    {
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_otherPhysician_ident_fieldIDs = true;
                    }
                    else
                    {
                        if(fieldID.EndsWith("_countyname"))
                        {
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if(fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if(fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }
                    this.has_otherPhysician_fieldIDs = true;
                    if(!this.otherPhysician_fieldIDs.Contains(fieldID))
                    {
                        this.otherPhysician_fieldIDs.Add(fieldID);
                    }
                    if (!f.allowEmpty)
                    {
                        this.has_otherPhysician_required_fieldIDs = true;
                        if(!this.otherPhysician_required_fieldIDs.Contains(fieldID))
                        {
                            this.otherPhysician_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("otherphysician_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("otherphysician_id");
                        }
                    }
                    isHandled = true;
                }
                // Mirrors the physician branches. Facility groups differ only later, in
                // getAdditionalRequiredFieldIDs_byPhysFacType, where facilityname comes first when
                // choosing a name to require.
                if(!isHandled && fieldID.StartsWith("collectionfacility_"))
                {
                    if (fieldID.StartsWith("collectionfacility_data_")) 
                    {
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_collectionFacility_data_fieldIDs = true;
                        this.collectionFacility_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("collectionfacility_ident_"))
                    {
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_collectionFacility_ident_fieldIDs = true;
                    }
                    else
                    {
                        if (fieldID.EndsWith("_countyname"))
                        {
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if (fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if (fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if (fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if (fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }    
                    this.has_collectionFacility_fieldIDs = true;
                    if(!this.collectionFacility_fieldIDs.Contains(fieldID))
                    {
                        this.collectionFacility_fieldIDs.Add(fieldID);
                    }    
                    if (!f.allowEmpty)
                    {
                        this.has_collectionFacility_required_fieldIDs = true;
                        if(!this.collectionFacility_required_fieldIDs.Contains(fieldID))
                        {
                            this.collectionFacility_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("collectionfacility_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("collectionfacility_id");
                        }
                    }
                    isHandled = true;
                }
                // Same routing as the other facility groups; a required field adds
                // analysisfacility_id to the lab record's required list.
                if(!isHandled && fieldID.StartsWith("analysisfacility_"))
                {
                    if(fieldID.StartsWith("analysisfacility_data_"))
                    {
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_analysisFacility_data_fieldIDs = true;
                        this.analysisFacility_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("analysisfacility_ident_"))
                    {
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_analysisFacility_ident_fieldIDs = true;
                    }
                    else
                    {
                        if(fieldID.EndsWith("_countyname"))
                        {
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if(fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if(fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }    
                    this.has_analysisFacility_fieldIDs = true;
                    if(!this.analysisFacility_fieldIDs.Contains(fieldID))
                    {
                        this.analysisFacility_fieldIDs.Add(fieldID);
                    }    
                    if (!f.allowEmpty)
                    {
                        this.has_analysisFacility_required_fieldIDs = true;
                        if(!this.analysisFacility_required_fieldIDs.Contains(fieldID))
                        {
                            this.analysisFacility_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("analysisfacility_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("analysisfacility_id");
                        }
                    }
                    isHandled = true;
                }
                // Same routing again. Unlike the other groups, reporting-facility names are
                // completed after the loop even if this branch never runs.
                if(!isHandled && fieldID.StartsWith("reportingfacility_"))
                {
                    if(fieldID.StartsWith("reportingfacility_data_"))
                    {
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_reportingFacility_data_fieldIDs = true;
                        this.reportingFacility_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("reportingfacility_ident_"))
                    {
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_reportingFacility_ident_fieldIDs = true;
                    }
                    else
                    {
                        if(fieldID.EndsWith("_countyname"))
                        {
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if(fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if(fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }    
                    this.has_reportingFacility_fieldIDs = true;
                    if(!this.reportingFacility_fieldIDs.Contains(fieldID))
                    {
                        this.reportingFacility_fieldIDs.Add(fieldID);
                    }
                    if (!f.allowEmpty)
                    {
                        this.has_reportingFacility_required_fieldIDs = true;
                        if(!this.reportingFacility_required_fieldIDs.Contains(fieldID))
                        {
                            this.reportingFacility_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("reportingfacility_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("reportingfacility_id");
                        }
                    }
                    isHandled = true;
                }
                // This is the last prefix tested. An identifier that starts with none of the eight
                // prefixes reaches the lab-record branch below.
                if(!isHandled && fieldID.StartsWith("otherfacility_"))
                {
                    if(fieldID.StartsWith("otherfacility_data_"))
                    {
                        this.has_physicianFacility_data_fieldIDs = true;
                        this.physicianFacility_data_fieldIDs.Add(fieldID);
                        this.has_otherFacility_data_fieldIDs = true;
                        this.otherFacility_data_fieldIDs.Add(fieldID);
                    }
                    else if(fieldID.StartsWith("otherfacility_ident_"))
                    {
                        this.has_physicianFacility_ident_fieldIDs = true;
                        this.physicianFacility_ident_fieldIDs.Add(fieldID);
                        this.has_otherFacility_ident_fieldIDs = true;
                    }
                    else
                    {
                        if(fieldID.EndsWith("_countyname"))
                        {
                            fieldID = fieldID.Replace("_countyname", "_countycode");
                        }
                        if(fieldID.EndsWith("_statename"))
                        {
                            fieldID = fieldID.Replace("_statename", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_statecode"))
                        {
                            fieldID = fieldID.Replace("_statecode", "_stateabbr");
                        }
                        if(fieldID.EndsWith("_countryname"))
                        {
                            fieldID = fieldID.Replace("_countryname", "_countryiso2");
                        }
                        if(fieldID.EndsWith("_countryiso3"))
                        {
                            fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                        }
                    }
                    this.has_physicianFacility_fieldIDs = true;
                    if(!this.physicianFacility_fieldIDs.Contains(fieldID))
                    {
                        this.physicianFacility_fieldIDs.Add(fieldID);
                    }
                    this.has_otherFacility_fieldIDs = true;
                    if(!this.otherFacility_fieldIDs.Contains(fieldID))
                    {
                        this.otherFacility_fieldIDs.Add(fieldID);
                    }
                    if (!f.allowEmpty)
                    {
                        this.has_otherFacility_required_fieldIDs = true;
                        
                        if(!this.otherFacility_required_fieldIDs.Contains(fieldID))
                        {
                            this.otherFacility_required_fieldIDs.Add(fieldID);
                        }
                        if(!this.labRecord_required_fieldIDs.Contains("otherfacility_id"))
                        {
                            this.labRecord_required_fieldIDs.Add("otherfacility_id");
                        }
                    }
                    isHandled = true;
                }
                // Lab-record identifiers get the same suffix rewriting but are appended without
                // Contains checks. Two schema fields that rewrite to one identifier, such as
                // x_statename and x_statecode, each leave an entry in labRecord_fieldIDs.
                if(!isHandled)
                {
                    if (fieldID.EndsWith("_countyname"))
                    {
                        fieldID = fieldID.Replace("_countyname", "_countycode");
                    }
                    if (fieldID.EndsWith("_statename"))
                    {
                        fieldID = fieldID.Replace("_statename", "_stateabbr");
                    }
                    if (fieldID.EndsWith("_statecode"))
                    {
                        fieldID = fieldID.Replace("_statecode", "_stateabbr");
                    }
                    if (fieldID.EndsWith("_countryname"))
                    {
                        fieldID = fieldID.Replace("_countryname", "_countryiso2");
                    }
                    if (fieldID.EndsWith("_countryiso3"))
                    {
                        fieldID = fieldID.Replace("_countryiso3", "_countryiso2");
                    }
                    this.labRecord_fieldIDs.Add(fieldID);
                    // Also appended once per field, so a rewritten identifier coming from two
                    // required fields appears twice in this list.
                    if (!f.allowEmpty)
                    {
                        this.labRecord_required_fieldIDs.Add(fieldID);
                    }
                    // IndexOf greater than 0 means _data_ appears after the first character.
                    // result_data_value qualifies at index 6, while an identifier that begins with
                    // _data_ returns 0 and is skipped.
                    if (fieldID.IndexOf("_data_") > 0)
                    {
                        this.labRecord_data_fieldIDs.Add(fieldID);
                    }
                }
            }
            

            // Always runs, so the app-user lists end with at least one required name identifier
            // even for a schema with no reporter_ or recorder_ fields; it leaves
            // has_appUser_fieldIDs unchanged.
            getAdditionalRequiredFieldIDs_reporterRecorder();
            // Name completion runs only for groups the loop saw, except the reporting facility,
            // which is completed unconditionally below.
            if (this.has_carePhysician_fieldIDs)
            {
                getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.CarePhysician);
            }
            if (this.has_otherPhysician_fieldIDs)
            {
                getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.OtherPhysician);
            }
            if (this.has_collectionFacility_fieldIDs)
            {
                getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.CollectionFacility);
            }
            if (this.has_analysisFacility_fieldIDs)
            {
                getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.AnalysisFacility);
            }
            if (this.has_otherFacility_fieldIDs)
            {
                getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.OtherFacility);
            }
            // With no reportingfacility_ fields, the helper's facility branch adds
            // reportingfacility_facilityname to both reporting lists, while
            // has_reportingFacility_fieldIDs stays false.
            getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType.ReportingFacility);

            // The has_..._required flags come only from the loop, which added the matching _id
            // whenever it set one, so the Contains guard keeps these checks from adding a second
            // copy. Required names added by the helpers don't set these flags, so a group whose
            // only required identifiers come from the helpers gets no _id entry here.
            if (this.has_carePhysician_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("carephysician_id"))
            {
                this.labRecord_required_fieldIDs.Add("carephysician_id");
            }
            if (this.has_otherPhysician_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("otherphysician_id"))
            {
                this.labRecord_required_fieldIDs.Add("otherphysician_id");
            }
            if (this.has_collectionFacility_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("collectionfacility_id"))
            {
                this.labRecord_required_fieldIDs.Add("collectionfacility_id");
            }
            if (this.has_analysisFacility_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("analysisfacility_id"))
            {
                this.labRecord_required_fieldIDs.Add("analysisfacility_id");
            }
            if (this.has_reportingFacility_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("reportingfacility_id"))
            {
                this.labRecord_required_fieldIDs.Add("reportingfacility_id");
            }
            if (this.has_otherFacility_required_fieldIDs && !this.labRecord_required_fieldIDs.Contains("otherfacility_id"))
            {
                this.labRecord_required_fieldIDs.Add("otherfacility_id");
            }
        }

        /// <summary>
        /// Leaves the app-user names with a usable required set. A required full name, or both
        /// parts required, is left alone. A single required part gets its partner added as
        /// required. When nothing is required, one present name is promoted in the order fullname,
        /// firstname, lastname, and appuser_fullname is added when none exists. It edits
        /// appUser_fieldIDs and appUser_required_fieldIDs in place.
        /// </summary>
        private void getAdditionalRequiredFieldIDs_reporterRecorder()
        {
            // Identifiers are built by appending fullname, firstname or lastname to this prefix,
            // matching the lowercased, prefix-swapped form that populate stores.
            string appUser_id = "appuser_";
            
            var has_appUser_fullName = false;
            var has_appUser_fullName_required = false;
            
            var has_appUser_firstName = false;
            var has_appUser_firstName_required = false;
            
            var has_appUser_lastName = false;
            var has_appUser_lastName_required = false;
            
            // Requiredness is checked only for names already present, because populate puts an
            // identifier in the required list only after also adding it to appUser_fieldIDs.
            if (this.appUser_fieldIDs.Contains(appUser_id + "fullname"))
            {
                has_appUser_fullName = true;
                if (this.appUser_required_fieldIDs.Contains(appUser_id + "fullname"))
                {
                    has_appUser_fullName_required = true;
                }
            }
            if(this.appUser_fieldIDs.Contains(appUser_id + "firstname"))
            {
                has_appUser_firstName = true;
                if(this.appUser_required_fieldIDs.Contains(appUser_id + "firstname"))
                {
                    has_appUser_firstName_required = true;
                }
            }
            if(this.appUser_fieldIDs.Contains(appUser_id + "lastname"))
            {
                has_appUser_lastName = true;
                if (this.appUser_required_fieldIDs.Contains(appUser_id + "lastname"))
                {
                    has_appUser_lastName_required = true;
                }
            }
            
            // Example: reporter_firstname with allowEmpty false and reporter_lastname with
            // allowEmpty true give a present, required firstname and a present, optional lastname.
            // This branch then leaves appUser_fieldIDs as is and adds appuser_lastname to the
            // required list, so both parts end up required.
            if (has_appUser_fullName_required || has_appUser_firstName_required || has_appUser_lastName_required)
            {
                // A required full name needs nothing more, and firstname and lastname both
                // required match neither inner test.
                if (!has_appUser_fullName_required)
                {
                    if (has_appUser_firstName_required && !has_appUser_lastName_required)
                    {
                        if (!has_appUser_lastName)
                        {
                            this.appUser_fieldIDs.Add(appUser_id + "lastname");
                        }
                        if (!has_appUser_lastName_required)
                        {
                            this.appUser_required_fieldIDs.Add(appUser_id + "lastname");
                        }
                    }
                    if (!has_appUser_firstName_required && has_appUser_lastName_required)
                    {
                        if (!has_appUser_firstName)
                        {
                            this.appUser_fieldIDs.Add(appUser_id + "firstname");
                        }
                        if (!has_appUser_firstName_required)
                        {
                            this.appUser_required_fieldIDs.Add(appUser_id + "firstname");
                        }
                    }
                }
            }
            else
            {
                // Nothing is required yet, so exactly one choice is made. The first present name
                // in the order fullname, firstname, lastname becomes required, and a part is
                // paired with its partner, which is added to the field list if missing.
                if (has_appUser_fullName)
                {
                    this.appUser_required_fieldIDs.Add(appUser_id + "fullname");
                }
                else if (has_appUser_firstName)
                {
                    // Example: a schema with only recorder_firstname, allowEmpty true, ends with
                    // appuser_firstname required and appuser_lastname added to both lists.
                    this.appUser_required_fieldIDs.Add(appUser_id + "firstname");
                    if (!has_appUser_lastName)
                    {
                        this.appUser_fieldIDs.Add(appUser_id + "lastname");
                    }
                    this.appUser_required_fieldIDs.Add(appUser_id + "lastname");
                }
                else if(has_appUser_lastName)
                {
                    this.appUser_required_fieldIDs.Add(appUser_id + "lastname");
                    if (!has_appUser_firstName)
                    {
                        this.appUser_fieldIDs.Add(appUser_id + "firstname");
                    }
                    this.appUser_required_fieldIDs.Add(appUser_id + "firstname");
                }
                else
                {
                    // No name identifier came from the schema at all, so appuser_fullname is added
                    // to both lists and made required.
                    this.appUser_fieldIDs.Add(appUser_id + "fullname");
                    this.appUser_required_fieldIDs.Add(appUser_id + "fullname");
                }
            }
        }

        /// <summary>
        /// Applies the same completion to one physician or facility group, with facilityname as a
        /// fourth name. It binds locals to the group's own list objects, edits them in place with
        /// Add, and writes the same references back at the end; the pooled physicianFacility lists
        /// are never touched. An enum value not listed in the switch returns at once without
        /// changes.
        /// </summary>
        private void getAdditionalRequiredFieldIDs_byPhysFacType(physicianFacilityType physFacType)
        {
            // These empty lists are replaced by the group's lists in every listed case, so they
            // are never the ones edited.
            List<string> _fieldIDs = new List<string>();
            List<string> _required_fieldIDs = new List<string>();
            string fieldID_name = string.Empty;
            switch(physFacType)
            {
                case physicianFacilityType.CarePhysician:

                    _fieldIDs = this.carePhysician_fieldIDs;
                    _required_fieldIDs = this.carePhysician_required_fieldIDs;
                    fieldID_name = "carephysician_";
                    
                    break;
                case physicianFacilityType.OtherPhysician:

                    _fieldIDs = this.otherPhysician_fieldIDs;
                    _required_fieldIDs = this.otherPhysician_required_fieldIDs;
                    fieldID_name = "otherphysician_";

                    break;
                case physicianFacilityType.CollectionFacility:

                    _fieldIDs = this.collectionFacility_fieldIDs;
                    _required_fieldIDs = this.collectionFacility_required_fieldIDs;
                    fieldID_name = "collectionfacility_";

                    break;
                case physicianFacilityType.AnalysisFacility:

                    _fieldIDs = this.analysisFacility_fieldIDs;
                    _required_fieldIDs = this.analysisFacility_required_fieldIDs;
                    fieldID_name = "analysisfacility_";

                    break;
                case physicianFacilityType.ReportingFacility:

                    _fieldIDs = this.reportingFacility_fieldIDs;
                    _required_fieldIDs = this.reportingFacility_required_fieldIDs;
                    fieldID_name = "reportingfacility_";

                    break;
                case physicianFacilityType.OtherFacility:

                    _fieldIDs = this.otherFacility_fieldIDs;
                    _required_fieldIDs = this.otherFacility_required_fieldIDs;
                    fieldID_name = "otherfacility_";

                    break;
                default:

                    return;
            }
            
            var has_fullName = false;
            var has_fullName_required = false;
            
            var has_firstName = false;
            var has_firstName_required = false;
            
            var has_lastName = false;
            var has_lastName_required = false;
            
            var has_facilityName = false;
            var has_facilityName_required = false;
            
            // A name counts as required only if it is also in the group's field list, matching how
            // populate fills both lists together.
            if (_fieldIDs.Contains(fieldID_name + "fullname"))
            {
                has_fullName = true;
                if (_required_fieldIDs.Contains(fieldID_name + "fullname"))
                {
                    has_fullName_required = true;
                }
            }
            if(_fieldIDs.Contains(fieldID_name + "firstname"))
            {
                has_firstName = true;
                if(_required_fieldIDs.Contains(fieldID_name + "firstname"))
                {
                    has_firstName_required = true;
                }
            }
            if(_fieldIDs.Contains(fieldID_name + "lastname"))
            {
                has_lastName = true;
                if (_required_fieldIDs.Contains(fieldID_name + "lastname"))
                {
                    has_lastName_required = true;
                }
            }
            if(_fieldIDs.Contains(fieldID_name + "facilityname"))
            {
                has_facilityName = true;
                if (_required_fieldIDs.Contains(fieldID_name + "facilityname"))
                {
                    has_facilityName_required = true;
                }
            }
            
            // If any name is already required, completion only pairs a lone required firstname or
            // lastname with its partner, and only when neither fullname nor facilityname is
            // required; a required full or facility name counts as enough.
            if (has_fullName_required || has_firstName_required || has_lastName_required || has_facilityName_required)
            {
                if (!has_fullName_required && !has_facilityName_required)
                {
                    // Example: a required otherphysician_firstname with no otherphysician_lastname
                    // adds otherphysician_lastname to both lists.
                    if (has_firstName_required && !has_lastName_required)
                    {
                        if (!has_lastName)
                        {
                            _fieldIDs.Add(fieldID_name + "lastname");
                        }
                        if (!has_lastName_required)
                        {
                            _required_fieldIDs.Add(fieldID_name + "lastname");
                        }
                    }
                    if (!has_firstName_required && has_lastName_required)
                    {
                        if (!has_firstName)
                        {
                            _fieldIDs.Add(fieldID_name + "firstname");
                        }
                        if (!has_firstName_required)
                        {
                            _required_fieldIDs.Add(fieldID_name + "firstname");
                        }
                    }
                }
            }
            else
            {
                // Nothing is required yet. Both branches promote the first present name in a fixed
                // order, but the order depends on whether the group is a physician or a facility.
                switch(physFacType)
                {
                    // Physicians prefer personal names: fullname, then firstname with lastname,
                    // then lastname with firstname, then facilityname; fullname is added when none
                    // is present. Example: carephysician_lastname and carephysician_facilityname,
                    // both optional, end with lastname and a newly added firstname required, while
                    // facilityname stays optional.
                    case physicianFacilityType.CarePhysician:
                    case physicianFacilityType.OtherPhysician:
                        if (has_fullName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "fullname");
                        }
                        else if (has_firstName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "firstname");
                            if (!has_lastName)
                            {
                                _fieldIDs.Add(fieldID_name + "lastname");
                            }
                            _required_fieldIDs.Add(fieldID_name + "lastname");
                        }
                        else if(has_lastName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "lastname");
                            if (!has_firstName)
                            {
                                _fieldIDs.Add(fieldID_name + "firstname");
                            }
                            _required_fieldIDs.Add(fieldID_name + "firstname");
                        }
                        else if (has_facilityName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "facilityname");
                        }
                        else
                        {
                            _fieldIDs.Add(fieldID_name + "fullname");
                            _required_fieldIDs.Add(fieldID_name + "fullname");
                        }
                        
                        break;
                    // All four facility groups land here and prefer facilityname, then fullname,
                    // firstname and lastname, adding facilityname when none is present. For a
                    // reporting facility absent from the schema, this is what creates
                    // reportingfacility_facilityname.
                    default:
                        if (has_facilityName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "facilityname");
                        }
                        else if (has_fullName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "fullname");
                        }
                        else if(has_firstName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "firstname");
                            if (!has_lastName)
                            {
                                _fieldIDs.Add(fieldID_name + "lastname");
                            }
                            _required_fieldIDs.Add(fieldID_name + "lastname");
                        }
                        else if(has_lastName)
                        {
                            _required_fieldIDs.Add(fieldID_name + "lastname");
                            if (!has_firstName)
                            {
                                _fieldIDs.Add(fieldID_name + "firstname");
                            }
                            _required_fieldIDs.Add(fieldID_name + "firstname");
                        }
                        else
                        {
                            _fieldIDs.Add(fieldID_name + "facilityname");
                            _required_fieldIDs.Add(fieldID_name + "facilityname");
                        }
                        
                        break;
                }
            }
            
            // List<string> is a reference type, so _fieldIDs and _required_fieldIDs already point
            // to the group's lists; these assignments put back the same objects the Adds above
            // changed.
            switch(physFacType)
            {
                case physicianFacilityType.CarePhysician:

                    this.carePhysician_fieldIDs = _fieldIDs;
                    this.carePhysician_required_fieldIDs = _required_fieldIDs;
                    
                    break;
                case physicianFacilityType.OtherPhysician:

                    this.otherPhysician_fieldIDs = _fieldIDs;
                    this.otherPhysician_required_fieldIDs = _required_fieldIDs;

                    break;
                case physicianFacilityType.CollectionFacility:

                    this.collectionFacility_fieldIDs = _fieldIDs;
                    this.collectionFacility_required_fieldIDs = _required_fieldIDs;

                    break;
                case physicianFacilityType.AnalysisFacility:

                    this.analysisFacility_fieldIDs = _fieldIDs;
                    this.analysisFacility_required_fieldIDs = _required_fieldIDs;

                    break;
                case physicianFacilityType.ReportingFacility:

                    this.reportingFacility_fieldIDs = _fieldIDs;
                    this.reportingFacility_required_fieldIDs = _required_fieldIDs;

                    break;
                case physicianFacilityType.OtherFacility:

                    this.otherFacility_fieldIDs = _fieldIDs;
                    this.otherFacility_required_fieldIDs = _required_fieldIDs;

                    break;
                default:

                    return;
            }
        }
    }
}
