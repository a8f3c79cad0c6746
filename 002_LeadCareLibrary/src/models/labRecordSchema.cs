/*
 * Defines the data model for building lab records and for keeping the users, physicians and
 * facilities that feed them. A labRecordSchema ties a country and region to its output format, its
 * text output settings, its physician and facility settings, and an ordered list of labRecordField
 * definitions. Each field carries display placement, output placement and optional input filters,
 * and hasInputRules reports whether any filter is active. appUser and physicianFacility records
 * hold contact, name, phone and location parts, plus a free list of formField identifier/value
 * pairs that is read and written case-insensitively. The name and phone helpers build display
 * strings from those parts when no ready-made full value is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveDor;

namespace models
{
    /// <summary>
    /// Root of one lab record definition, keyed by country and region, holding the field list and
    /// the settings that control output and physician and facility data.
    /// </summary>
    public class labRecordSchema
    {
        public string countryISO2 { get; set; }
        public string regionAbbrev { get; set; }
        public physicianFacilitySettings physicianFacilitySettings { get; set; }
        public outputFormat outputFormat { get; set; }
        public outputSettings outputTextSettings { get; set; }
        public List<labRecordField> fields { get; set; }
        public schemaFieldIdentifiersCollection fieldIdentifiers { get; set; }

        /// <summary>
        /// Both constructors default to Excel output and to empty field and identifier collections.
        /// Neither assigns outputTextSettings, so it stays null until a caller sets it.
        /// </summary>
        public labRecordSchema()
        {
            this.countryISO2 = string.Empty;
            this.regionAbbrev = string.Empty;
            this.physicianFacilitySettings = new physicianFacilitySettings();
            this.outputFormat = outputFormat.Excel;
            this.fields = new List<labRecordField>();
            this.fieldIdentifiers = new schemaFieldIdentifiersCollection();
        }

        public labRecordSchema(string countryISO2, string regionAbbrev)
        {
            this.countryISO2 = countryISO2;
            this.regionAbbrev = regionAbbrev;
            this.physicianFacilitySettings = new physicianFacilitySettings();
            this.outputFormat = outputFormat.Excel;
            this.fields = new List<labRecordField>();
            this.fieldIdentifiers = new schemaFieldIdentifiersCollection();
        }
    }

    /// <summary>
    /// Settings for delimited text output. Header and data rows each have their own field
    /// delimiter, custom delimiter string, space padding flag and row terminator.
    /// </summary>
    public class outputSettings
    {
        public bool useHeaderRow { get; set; }
        public fieldDelimiter headerDelimiter { get; set; }
        public string customHeaderDelimiter { get; set; }
        public bool padHeadersWithSpaces { get; set; }
        public rowDelimiter headerRowDelimiter { get; set; }

        public fieldDelimiter fieldDelimiter { get; set; }
        public string customFieldDelimiter { get; set; }
        public bool padFieldsWithSpaces { get; set; }
        public rowDelimiter rowDelimiter { get; set; }

        /// <summary>
        /// Defaults give comma-separated fields and CRLF row ends with no header row and no
        /// padding. The custom delimiter strings start empty.
        /// </summary>
        public outputSettings()
        {
            this.useHeaderRow = false;
            this.headerDelimiter = fieldDelimiter.comma;
            this.customHeaderDelimiter = string.Empty;
            this.padHeadersWithSpaces = false;
            this.headerRowDelimiter = rowDelimiter.CRLF;
            this.fieldDelimiter = fieldDelimiter.comma;
            this.customFieldDelimiter = string.Empty;
            this.padFieldsWithSpaces = false;
            this.rowDelimiter = rowDelimiter.CRLF;
        }
    }

    /// <summary>
    /// For each physician or facility role, a flag marks whether data for that role is collected,
    /// and singular and plural names are kept for it. The reporting facility has only a singular
    /// name.
    /// </summary>
    public class physicianFacilitySettings
    {
        public bool carePhysician_data { get; set; }
        public string carePhysician_singularName { get; set; }
        public string carePhysician_pluralName { get; set; }
        public bool otherPhysician_data { get; set; }
        public string otherPhysician_singularName { get; set; }
        public string otherPhysician_pluralName { get; set; }
        public bool collectionFacility_data { get; set; }
        public string collectionFacility_singularName { get; set; }
        public string collectionFacility_pluralName { get; set; }
        public bool analysisFacility_data { get; set; }
        public string analysisFacility_singularName { get; set; }
        public string analysisFacility_pluralName { get; set; }
        public bool otherFacility_data { get; set; }
        public string otherFacility_singularName { get; set; }
        public string otherFacility_pluralName { get; set; }
        // reporting
        public string reportingFacility_singularName { get; set; }

        /// <summary>
        /// Every role starts switched off with empty names. The reporting facility name alone gets
        /// a non-empty default, "This Reporting Facility".
        /// </summary>
        public physicianFacilitySettings()
        {
            this.carePhysician_data = false;
            this.carePhysician_singularName = string.Empty;
            this.carePhysician_pluralName = string.Empty;
            this.otherPhysician_data = false;
            this.otherPhysician_singularName = string.Empty;
            this.otherPhysician_pluralName = string.Empty;
            this.collectionFacility_data = false;
            this.collectionFacility_singularName = string.Empty;
            this.collectionFacility_pluralName = string.Empty;
            this.analysisFacility_data = false;
            this.analysisFacility_singularName = string.Empty;
            this.analysisFacility_pluralName = string.Empty;
            this.otherFacility_data = false;
            this.otherFacility_singularName = string.Empty;
            this.otherFacility_pluralName = string.Empty;
            //reporting
            this.reportingFacility_singularName = "This Reporting Facility";
        }
    }

    /// <summary>
    /// One field of a lab record: its output slot and name, its form placement, its data type and
    /// value source, and the optional validation filters. A null filter means the filter is not
    /// set.
    /// </summary>
    public class labRecordField
    {
        /// <summary>
        /// Backing cache for prohibitedStringsList. It is filled from prohibitedStrings on first
        /// read.
        /// </summary>
        private List<string> _prohibitedInputStrings { get; set; }
        public int outputPosition { get; set; }
        public string outputName { get; set; }
        public int? paddedOutputLength { get; set; }
        public string displayName { get; set; }
        public string displayHint { get; set; }
        public int displayColumn { get; set; }
        public int displayOrder { get; set; }
        public string fieldIdentifier { get; set; }
        public string alternateOutputValue { get; set; }
        public fieldDataType fieldType { get; set; }
        public string settingName { get; set; }

        // list data
        public string listName { get; set; }
        public bool allowValuesNotInList { get; set; }
        // basic values
        public string defaultValue { get; set; }
        public bool? defaultToCurrentDate { get; set; }
        public string outputFormatString { get; set; }
        // textbox and dropdown
        public bool allowEmpty { get; set; }
        // string filters
        public int? minimumLength { get; set; }
        public int? maximumLength { get; set; }
        /// <summary>
        /// Pipe-separated list of strings that input may not contain. It is split by
        /// prohibitedStringsList.
        /// </summary>
        public string prohibitedStrings { get; set; }
        // letters and numbers filters
        public bool? noSpaces { get; set; }
        public bool? noNumbers { get; set; }

        public bool? lettersOnly { get; set; }
        public bool? lettersNumbersOnly { get; set; }
        public bool? lettersNumbersSpacesOnly { get; set; }
        public bool? lettersSpacesOnly { get; set; }
        public bool? lettersDashesOnly { get; set; }
        public bool? lettersDashesSpacesOnly { get; set; }
        public bool? lettersDashesSpacesNumbersOnly { get; set; }
        public bool? upperCaseOnly { get; set; }
        public bool? lowerCaseOnly { get; set; }
        // numbers filters
        public bool? integersOnly { get; set; }
        public bool? integersAndPeriodOnly { get; set; }
        public double? minimumNumericValue { get; set; }
        public double? maximumNumericValue { get; set; }
        public int? minimumDecimalPlaces { get; set; }
        public int? maximumDecimalPlaces { get; set; }

        /// <summary>
        /// Returns the cached list if it already has entries. Otherwise it splits prohibitedStrings
        /// on '|' and drops empty pieces, so "a|b||c" yields ["a","b","c"]. After the cache holds
        /// entries, later edits to prohibitedStrings are not seen until the list is emptied or
        /// replaced through the setter.
        /// </summary>
        public List<string> prohibitedStringsList
        {
            get
            {
                if (this._prohibitedInputStrings == null)
                {
                    this._prohibitedInputStrings = new List<string>();
                }
                // The split runs only when the cache is empty, so a list set directly through the
                // setter is kept as is.
                if (this._prohibitedInputStrings.Count == 0 && !string.IsNullOrWhiteSpace(this.prohibitedStrings))
                {
                    char[] delim = { '|' };
                    string[] delimted = this.prohibitedStrings.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                    this._prohibitedInputStrings = new List<string>(delimted);
                }
                return this._prohibitedInputStrings;
            }
            set
            {
                this._prohibitedInputStrings = value;
            }
        }

        /// <summary>
        /// True as soon as any one filter is active. Checks run in order and the first hit returns.
        /// Nullable flags count only when exactly true, so null and false both mean off.
        /// </summary>
        public bool hasInputRules
        {
            get
            {
                // A length limit counts only when its value, passed through Parse with a fallback
                // of 0, is greater than zero. A zero limit is treated as no rule.
                if (this.minimumLength.HasValue && this.minimumLength.Value.Parse(0) > 0)
                {
                    return true;
                }
                if (this.maximumLength.HasValue && this.maximumLength.Value.Parse(0) > 0)
                {
                    return true;
                }
                // Both the raw string and the split list must be non-empty. A list set through the
                // setter while prohibitedStrings is blank does not count as a rule.
                if (!string.IsNullOrWhiteSpace(this.prohibitedStrings) && this.prohibitedStringsList.Count > 0)
                {
                    return true;
                }

                if (this.noSpaces == true)
                {
                    return true;
                }
                if (this.noNumbers == true)
                {
                    return true;
                }
                if (this.lettersOnly == true)
                {
                    return true;
                }
                if (this.lettersNumbersOnly == true)
                {
                    return true;
                }
                if (this.lettersNumbersSpacesOnly == true)
                {
                    return true;
                }
                if (this.lettersSpacesOnly == true)
                {
                    return true;
                }
                if (this.lettersDashesOnly == true)
                {
                    return true;
                }
                if (this.lettersDashesSpacesOnly == true)
                {
                    return true;
                }
                if (this.lettersDashesSpacesNumbersOnly == true)
                {
                    return true;
                }
                if (this.upperCaseOnly == true)
                {
                    return true;
                }
                if (this.lowerCaseOnly == true)
                {
                    return true;
                }
                if (this.integersOnly == true)
                {
                    return true;
                }
                if (this.integersAndPeriodOnly == true)
                {
                    return true;
                }
                // Numeric bounds count only when greater than zero. A bound of 0, or a negative
                // minimum such as -5, does not make the field report rules.
                if (this.minimumNumericValue.HasValue && this.minimumNumericValue.Value.Parse(0.0) > 0)
                {
                    return true;
                }
                if (this.maximumNumericValue.HasValue && this.maximumNumericValue.Value.Parse(0.0) > 0)
                {
                    return true;
                }
                // Decimal-place limits follow the same rule as the length limits: only values
                // above zero count.
                if (this.minimumDecimalPlaces.HasValue && this.minimumDecimalPlaces.Value.Parse(0) > 0)
                {
                    return true;
                }
                if (this.maximumDecimalPlaces.HasValue && this.maximumDecimalPlaces.Value.Parse(0) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Sets identity and display defaults and makes text the field type, with empty values not
        /// allowed. All nullable filters stay null, so a new field has no input rules.
        /// </summary>
        public labRecordField()
        {
            this.outputPosition = 0;
            this.outputName = string.Empty;
            this.displayName = string.Empty;
            this.displayHint = string.Empty;
            this.displayColumn = 0;
            this.displayOrder = 0;
            this.fieldIdentifier = string.Empty;
            this.fieldType = fieldDataType.text;
            this.allowEmpty = false;
        }
    }

    /// <summary>
    /// A single identifier/value pair. Lists of these hold extra data on appUser and
    /// physicianFacility records.
    /// </summary>
    public class formField
    {
        public string identifier { get; set; }
        public string value { get; set; }

        public formField()
        {
            this.identifier = string.Empty;
            this.value = string.Empty;
        }

        public formField(string identifier, string value)
        {
            this.identifier = identifier;
            this.value = value;
        }
    }

    /// <summary>
    /// Name parts for a person. fullName is stored on its own and is not rebuilt from the parts
    /// automatically.
    /// </summary>
    public class personName
    {
        public string fullName { get; set; }
        public string prefix { get; set; }
        public string first { get; set; }
        public string middle { get; set; }
        public string middleInitial { get; set; }
        public string last { get; set; }
        public string suffix { get; set; }

        public personName()
        {

        }

        /// <summary>
        /// Builds the name as first, then middle or middle initial, then last, joined by single
        /// spaces and skipping blank parts. Middle wins over middleInitial when both are set.
        /// Prefix and suffix are added only if at least one core part was found. For example,
        /// prefix "P", first "A", middleInitial "B" and last "C" give "P A B C". All parts blank
        /// gives an empty string.
        /// </summary>
        public string getFullNameFromParts()
        {
            string name = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.first))
            {
                name = this.first;
            }
            if (!string.IsNullOrWhiteSpace(this.middle))
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    name = name + " ";
                }
                name = name + this.middle;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(this.middleInitial))
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        name = name + " ";
                    }
                    name = name + this.middleInitial;
                }
            }
            if (!string.IsNullOrWhiteSpace(this.last))
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    name = name + " ";
                }
                name = name + this.last;
            }
            if (!string.IsNullOrWhiteSpace(name))
            {
                if (!string.IsNullOrWhiteSpace(this.prefix))
                {
                    name = this.prefix + " " + name;
                }
                if (!string.IsNullOrWhiteSpace(this.suffix))
                {
                    name = name + " " + this.suffix;
                }
            }
            return name;
        }
    }

    /// <summary>
    /// Phone number parts. phoneWithAreaCode is a stored value that is separate from the parts.
    /// </summary>
    public class phoneNumber
    {
        private string _phoneWithAreaCode { get; set; }
        public string dialPrefix { get; set; }
        public string areaCode { get; set; }
        public string localNumber { get; set; }
        public string extension { get; set; }
        public string notes { get; set; }
        public string phoneWithAreaCode { get; set; }

        public phoneNumber()
        {

        }

        /// <summary>
        /// Joins area code and local number with no separator, so "12" and "3456" give "123456". A
        /// blank area code yields the local number alone. A blank local number yields null, even
        /// when an area code is present.
        /// </summary>
        public string getPhoneWithAreaCodeFromParts()
        {
            string phone = null;
            if (!string.IsNullOrWhiteSpace(this.localNumber))
            {
                if (string.IsNullOrWhiteSpace(this.areaCode))
                {
                    phone = this.localNumber;
                }
                else
                {
                    phone = this.areaCode + this.localNumber;
                }
            }
            return phone;
        }
    }

    /// <summary>
    /// Contact details for a person. The constructors assign at most the name and leave the phone,
    /// fax and other members null.
    /// </summary>
    public class contact
    {
        public personName name { get; set; }
        public string title { get; set; }
        public phoneNumber phone { get; set; }
        public phoneNumber fax { get; set; }
        public string email { get; set; }

        public contact()
        {

        }

        public contact(personName name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Address and contact details of a physician's or facility's location. Every member starts
    /// null.
    /// </summary>
    public class location
    {
        public string locationName { get; set; }
        public phoneNumber locationPhone { get; set; }
        public phoneNumber locationFax { get; set; }
        public string locationEmail { get; set; }
        public string locationContact { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string unit { get; set; }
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

        public location()
        {

        }
    }

    /// <summary>
    /// Container for all app users, with audit stamps for the last modification, write and backup.
    /// </summary>
    public class appUserList
    {
        public DateTime modified { get; set; }
        public string modifiedBy { get; set; }
        public DateTime written { get; set; }
        public string writtenBy { get; set; }
        public DateTime lastBackup { get; set; }
        public List<appUser> appUsers { get; set; }

        /// <summary>
        /// Only modified, modifiedBy and the user list are set. When no user id is given, "system"
        /// is recorded as the modifier, and written and lastBackup keep the DateTime default.
        /// </summary>
        public appUserList()
        {
            string _modifiedBy = "system";
            this.modified = DateTime.Now;
            this.modifiedBy = _modifiedBy;
            this.appUsers = new List<appUser>();
        }

        public appUserList(string currentUserId)
        {
            this.modified = DateTime.Now;
            this.modifiedBy = currentUserId;
            this.appUsers = new List<appUser>();
        }
    }

    /// <summary>
    /// An application user with audit stamps, contact details and free-form userData entries.
    /// </summary>
    public class appUser
    {
        public string id { get; set; }
        public DateTime created { get; set; }
        public string createdBy { get; set; }
        public DateTime modified { get; set; }
        public string modifiedBy { get; set; }
        public contact person { get; set; }
        public List<formField> userData { get; set; }
        /// <summary>
        /// The id comes from appInstance.getShortId_uniqueToSecond. The created and modified stamps
        /// share one captured time, so a new record shows modified equal to created. userData stays
        /// null here and in the next two constructors.
        /// </summary>
        public appUser()
        {
            string _createdBy = "system";
            DateTime _created = DateTime.Now;
            this.id = appInstance.getShortId_uniqueToSecond();
            this.created = _created;
            this.createdBy = _createdBy;
            this.modified = _created;
            this.modifiedBy = _createdBy;
            this.person = new contact();
        }

        public appUser(string currentUserId)
        {
            DateTime now = DateTime.Now;
            this.id = appInstance.getShortId_uniqueToSecond();
            this.created = now;
            this.createdBy = currentUserId;
            this.modified = now;
            this.modifiedBy = currentUserId;
            this.person = new contact();
        }

        public appUser(string currentUserId, personName name)
        {
            DateTime now = DateTime.Now;
            this.id = appInstance.getShortId_uniqueToSecond();
            this.created = now;
            this.createdBy = currentUserId;
            this.modified = now;
            this.modifiedBy = currentUserId;
            this.person = new contact(name);
        }

        public appUser(string currentUserId, personName name, List<formField> userData)
        {
            DateTime now = DateTime.Now;
            this.id = appInstance.getShortId_uniqueToSecond();
            this.created = now;
            this.createdBy = currentUserId;
            this.modified = now;
            this.modifiedBy = currentUserId;
            this.person = new contact(name);
            this.userData = userData;
        }

        /// <summary>
        /// Case-insensitive lookup that returns the value of the first matching entry, or an empty
        /// string when none matches. A null list is replaced with an empty one before returning,
        /// which makes later inserts append to it. The identifier argument must not be null,
        /// because ToLower is called on it.
        /// </summary>
        public string userData_get(string identifier)
        {
            if (this.userData == null)
            {
                this.userData = new List<formField>();
                return string.Empty;
            }
            foreach (var item in this.userData)
            {
                if (item.identifier.ToLower() == identifier.ToLower())
                {
                    return item.value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Upsert by identifier, compared case-insensitively. The first match gets the new value
        /// and keeps its stored identifier casing. With no match, a new entry is appended, so an
        /// identifier never gets a second entry through this method.
        /// </summary>
        public void userData_insertUpdate(string identifier, string value)
        {
            if (this.userData == null)
            {
                this.userData = new List<formField>();
                this.userData.Add(new formField { identifier = identifier, value = value });
                return;
            }
            bool found = false;
            foreach (var item in this.userData)
            {
                if (item.identifier.ToLower() == identifier.ToLower())
                {
                    found = true;
                    item.value = value;
                    break;
                }
            }
            if (!found) this.userData.Add(new formField { identifier = identifier, value = value });
        }

    }

    /// <summary>
    /// Container for all physician and facility records, with the same audit stamps as appUserList.
    /// </summary>
    public class physicianFacilityList
    {
        public DateTime modified { get; set; }
        public string modifiedBy { get; set; }
        public DateTime written { get; set; }
        public string writtenBy { get; set; }
        public DateTime lastBackup { get; set; }
        public List<physicianFacility> physiciansFacilities { get; set; }

        /// <summary>
        /// Like appUserList, this records "system" as the modifier when no user id is given.
        /// written and lastBackup keep the DateTime default.
        /// </summary>
        public physicianFacilityList()
        {
            string _modifiedBy = "system";
            this.modified = DateTime.Now;
            this.modifiedBy = _modifiedBy;
            this.physiciansFacilities = new List<physicianFacility>();
        }

        public physicianFacilityList(string currentUserId)
        {
            this.modified = DateTime.Now;
            this.modifiedBy = currentUserId;
            this.physiciansFacilities = new List<physicianFacility>();
        }
    }

    /// <summary>
    /// Registration numbers kept for a physician or facility. Every member starts null.
    /// </summary>
    public class commonIdentifiers
    {
        public string licenseNumber { get; set; }
        public string providerId { get; set; }
        public string otherStateId { get; set; }
        public string CLIA { get; set; }
        public string NPI { get; set; }

        public commonIdentifiers()
        {

        }
    }

    /// <summary>
    /// One physician or facility record. A record may hold several roles at once through the
    /// nullable role flags, next to contact, location, identifiers and free-form facilityData
    /// entries.
    /// </summary>
    public class physicianFacility
    {
        public string id { get; set; }
        public DateTime created { get; set; }
        public string createdBy { get; set; }
        public DateTime modified { get; set; }
        public string modifiedBy { get; set; }
        public contact person { get; set; }
        public location facility { get; set; }
        public bool? isCarePhysician { get; set; }
        public bool? isOtherPhysician { get; set; }
        public bool? isCollectionFacility { get; set; }
        public bool? isAnalysisFacility { get; set; }
        public bool? isReportingFacility { get; set; }
        public bool? isOtherFacility { get; set; }
        public commonIdentifiers identifiers { get; set; }
        public List<formField> facilityData { get; set; }
        /// <summary>
        /// The id comes from appInstance.getLongId_uniqueToMillisecond. Person, facility,
        /// identifiers and facilityData all stay null, so readers must check for null.
        /// </summary>
        public physicianFacility()
        {
            string _createdBy = "system";
            DateTime _created = DateTime.Now;
            this.id = appInstance.getLongId_uniqueToMillisecond();
            this.created = _created;
            this.createdBy = _createdBy;
            this.modified = _created;
            this.modifiedBy = _createdBy;
        }

        public physicianFacility(string currentUserId)
        {
            DateTime now = DateTime.Now;
            this.id = appInstance.getLongId_uniqueToMillisecond();
            this.created = now;
            this.createdBy = currentUserId;
            this.modified = now;
            this.modifiedBy = currentUserId;
        }

        /// <summary>
        /// The creator is read from sessionInstance.sessionData.userId rather than passed in. Each
        /// role in the given list sets its flag to true. Roles not in the list stay null, not
        /// false. Duplicates in the list have no extra effect.
        /// </summary>
        public physicianFacility(List<physicianFacilityType> physicianFacilityTypes)
        {
            string currentUserId = sessionInstance.sessionData.userId;
            DateTime now = DateTime.Now;
            this.id = appInstance.getLongId_uniqueToMillisecond();
            this.created = now;
            this.createdBy = currentUserId;
            this.modified = now;
            this.modifiedBy = currentUserId;
            if (physicianFacilityTypes.Contains(physicianFacilityType.CarePhysician))
            {
                this.isCarePhysician = true;
            }
            if (physicianFacilityTypes.Contains(physicianFacilityType.OtherPhysician))
            {
                this.isOtherPhysician = true;
            }
            if (physicianFacilityTypes.Contains(physicianFacilityType.CollectionFacility))
            {
                this.isCollectionFacility = true;
            }
            if (physicianFacilityTypes.Contains(physicianFacilityType.AnalysisFacility))
            {
                this.isAnalysisFacility = true;
            }
            if (physicianFacilityTypes.Contains(physicianFacilityType.ReportingFacility))
            {
                this.isReportingFacility = true;
            }
            if (physicianFacilityTypes.Contains(physicianFacilityType.OtherFacility))
            {
                this.isOtherFacility = true;
            }
        }

        /// <summary>
        /// Same lookup rules as userData_get: first case-insensitive match, an empty string when
        /// none matches, and a null list replaced with an empty one.
        /// </summary>
        public string facilityData_get(string identifier)
        {
            if (this.facilityData == null)
            {
                this.facilityData = new List<formField>();
                return string.Empty;
            }
            foreach (var item in this.facilityData)
            {
                if (item.identifier.ToLower() == identifier.ToLower())
                {
                    return item.value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same upsert rules as userData_insertUpdate: update the first case-insensitive match in
        /// place, or append a new entry.
        /// </summary>
        public void facilityData_insertUpdate(string identifier, string value)
        {
            if (this.facilityData == null)
            {
                this.facilityData = new List<formField>();
                this.facilityData.Add(new formField { identifier = identifier, value = value });
                return;
            }
            bool found = false;
            foreach (var item in this.facilityData)
            {
                if (item.identifier.ToLower() == identifier.ToLower())
                {
                    found = true;
                    item.value = value;
                    break;
                }
            }
            if (!found) this.facilityData.Add(new formField { identifier = identifier, value = value });
        }

        /// <summary>
        /// Picks one display label, with the order depending on role. For a care or other
        /// physician, the person's fullName comes first, then the name built from parts, then the
        /// location name, then the location contact. For any other record, the location name and
        /// contact come first and the person's name after them. A record with no usable value gets
        /// "[No Name]".
        /// </summary>
        public string getNameIdentifier()
        {
            string identifier = string.Empty;
            // A record flagged both as physician and as facility takes the physician order,
            // because only the two physician flags are checked.
            if (this.isCarePhysician == true || this.isOtherPhysician == true)
            {
                if (this.person != null && this.person.name != null)
                {
                    identifier = this.person.name.fullName;
                    if (string.IsNullOrWhiteSpace(identifier))
                    {
                        identifier = this.person.name.getFullNameFromParts();
                    }
                }
                if (string.IsNullOrWhiteSpace(identifier))
                {
                    if (this.facility != null)
                    {
                        identifier = this.facility.locationName;
                        if (string.IsNullOrWhiteSpace(identifier))
                        {
                            identifier = this.facility.locationContact;
                        }
                    }
                }
            }
            else
            {
                if (this.facility != null)
                {
                    identifier = this.facility.locationName;
                    if (string.IsNullOrWhiteSpace(identifier))
                    {
                        identifier = this.facility.locationContact;
                    }
                }
                // The person is consulted only when the facility gave nothing usable, including
                // the case where facility is null.
                if (string.IsNullOrWhiteSpace(identifier) && this.person != null && this.person.name != null)
                {
                    identifier = this.person.name.fullName;
                    if (string.IsNullOrWhiteSpace(identifier))
                    {
                        identifier = this.person.name.getFullNameFromParts();
                    }
                }
            }
            if (string.IsNullOrWhiteSpace(identifier))
            {
                identifier = "[No Name]";
            }
            return identifier;
        }

        /// <summary>
        /// Fills all three outputs at once and resets each to empty first, so callers never see
        /// stale or null values. The physician name is filled from the person whatever the role
        /// flags say.
        /// </summary>
        public void getNameIdentifiers(ref string physicianName, ref string facilityName, ref string facilityContact)
        {
            physicianName = string.Empty;
            facilityName = string.Empty;
            facilityContact = string.Empty;
            if (this.person != null && this.person.name != null)
            {
                // A whitespace-only fullName is copied here but still fails the next check, so the
                // name built from parts replaces it.
                if (this.person.name.fullName != null)
                {
                    physicianName = this.person.name.fullName;
                }
                if (string.IsNullOrWhiteSpace(physicianName))
                {
                    physicianName = this.person.name.getFullNameFromParts();
                    if (string.IsNullOrWhiteSpace(physicianName))
                    {
                        physicianName = String.Empty;
                    }
                }
            }
            // The facility name and contact are copied as stored, with no fallback between them,
            // unlike getNameIdentifier.
            if (this.facility != null)
            {
                if (this.facility.locationName != null)
                {
                    facilityName = this.facility.locationName;
                }
                if (this.facility.locationContact != null)
                {
                    facilityContact = this.facility.locationContact;
                }
            }
        }

        /// <summary>
        /// Resets both outputs to empty, then prefers each stored phoneWithAreaCode and falls back
        /// to the number built from parts. A null result from getPhoneWithAreaCodeFromParts is
        /// turned back into an empty string.
        /// </summary>
        public void getPhoneValues(ref string physicianPhone, ref string facilityPhone)
        {
            physicianPhone = string.Empty;
            facilityPhone = string.Empty;
            if (this.person != null && this.person.phone != null)
            {
                if (this.person.phone.phoneWithAreaCode != null)
                {
                    physicianPhone = this.person.phone.phoneWithAreaCode;
                }
                if (string.IsNullOrWhiteSpace(physicianPhone))
                {
                    physicianPhone = this.person.phone.getPhoneWithAreaCodeFromParts();
                    if (string.IsNullOrWhiteSpace(physicianPhone))
                    {
                        physicianPhone = String.Empty;
                    }
                }
            }
            // The facility phone uses the same rules as the physician phone, read from the
            // location's phone instead of the person's.
            if (this.facility != null && this.facility.locationPhone != null)
            {
                if (this.facility.locationPhone.phoneWithAreaCode != null)
                {
                    facilityPhone = this.facility.locationPhone.phoneWithAreaCode;
                }
                if (string.IsNullOrWhiteSpace(facilityPhone))
                {
                    facilityPhone = this.facility.locationPhone.getPhoneWithAreaCodeFromParts();
                    if (string.IsNullOrWhiteSpace(facilityPhone))
                    {
                        facilityPhone = String.Empty;
                    }
                }
            }
        }
    }
}
