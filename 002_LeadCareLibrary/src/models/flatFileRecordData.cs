/*
 * Flattens lab records and record sets into ordered lists of formField identifier/value pairs for
 * export, pulling in the linked app user and physician or facility entries. flatFileRecordSet
 * builds a flatFileLabRecord for each labRecord in a recordSet. flatFileLabRecord walks the
 * patient, next-of-kin, birth, insurance, employment and test-result data, then calls
 * getFlatFileUserData and getFlatFilePhysicianData for the linked recorder and physicians or
 * facilities. Both helpers read shared session state on DorveDor.sessionInstance.sessionData and
 * report failure through a ref errorState flag. A failing step is logged and leaves its list empty
 * rather than partial. An empty lab record is counted by flatFileRecordSet as failed.
 */
using System;
using System.Collections.Generic;

/// This namespace contains data structure classes for Centralized Data Repository (CDR) record sets, lab records, user data, facility data, etc
/// These are used for serialization, storage and transmitting to remote service providers.
namespace models
{
    /// <summary>
    /// Static class with structures and functions for programmatically ordering and exporting data for system-wide Labrecord and Recordset records.
    /// </summary>
    public static class flatFileRecordData
    {
        /// <summary>
        /// Significant user types for which subclass hosts a list of user data fields with standardized identifiers.
        /// </summary>
        public enum flatFileUserType { recordSet_exporter = 0, labRecord_recorder = 1 };

        /// <summary>
        /// Function to subjectively construct form fields with user data.
        /// </summary>
        /// <param name="userType">Defines field naming convention with regards the data's associative context and role.</param>
        /// <param name="appUserId">Application specific or custom unique identifier.</param>
        /// <param name="errorState">Captures condition in which data parsing failed with exception.</param>
        /// <returns></returns>
        private static List<formField> getFlatFileUserData(flatFileUserType userType, string appUserId, ref bool errorState)
        {
            // The flag is reset on entry, so whatever the caller passed in is overwritten. It
            // turns true again only inside the catch below. A user that cannot be found leaves the
            // flag false and returns an empty list. A found user always yields at least the id
            // field, so an empty list with the flag false means "not found" and an empty list with
            // the flag true means "found but failed".
            errorState = false;
            List<formField> fields = new List<formField>();

            // The prefix sets the namespace of every identifier this method emits. With
            // labRecord_recorder the identifiers look like recorder_firstName, and with
            // recordSet_exporter they look like reporter_firstName. Only recordSet_exporter
            // switches the prefix, so any other enum value gets recorder_.
            string fieldPrefix = "recorder_";
            if (userType == flatFileUserType.recordSet_exporter) fieldPrefix = "reporter_";

            // List.Find does an exact, case-sensitive comparison of id and returns the first match
            // or null. If two users share an id, the earlier entry in appUsers is the one
            // exported.
            appUser appUserData = DorveDor.sessionInstance.sessionData.usersData.appUsers.Find(x => x.id == appUserId);
            // The fallback applies only to the exporter role. An unknown or null appUserId is
            // replaced by the user logged into the current session. A recorder that cannot be
            // found gets no fallback, so its lab record simply carries no recorder_ fields.
            if (appUserData == null && userType == flatFileUserType.recordSet_exporter)
            {
                appUserData = DorveDor.sessionInstance.sessionData.usersData.appUsers.Find(x => x.id == DorveDor.sessionInstance.sessionData.userId);
            }

            if (appUserData != null)
            {
                // All field building sits in one try block. If any nested property access throws,
                // the catch replaces the list and the caller never receives a half-built user.
                try
                {
                    // The id is added without a null check because the user was matched by it. A
                    // non-empty result therefore always begins with <prefix>id. Callers only test
                    // Count > 0 before merging.
                    fields.Add(new formField(fieldPrefix + "id", appUserData.id));

                    // Each nested object (person, name, phone, fax) is null-checked before its
                    // members are read, and each leaf is added only when it is non-null. Empty
                    // strings pass these checks and are exported as empty values; only null is
                    // skipped.
                    if (appUserData.person != null)
                    {
                        if (appUserData.person.name != null)
                        {
                            // Name parts map to fixed suffixes shared with the patient and
                            // physician exports: fullName, namePrefix, firstName, middleName,
                            // middleInit (from middleInitial), lastName and nameSuffix. For
                            // example, an exporter's first name becomes reporter_firstName.
                            if (appUserData.person.name.fullName != null) fields.Add(new formField(fieldPrefix + "fullName", appUserData.person.name.fullName));
                            if (appUserData.person.name.prefix != null) fields.Add(new formField(fieldPrefix + "namePrefix", appUserData.person.name.prefix));
                            if (appUserData.person.name.first != null) fields.Add(new formField(fieldPrefix + "firstName", appUserData.person.name.first));
                            if (appUserData.person.name.middle != null) fields.Add(new formField(fieldPrefix + "middleName", appUserData.person.name.middle));
                            if (appUserData.person.name.middleInitial != null) fields.Add(new formField(fieldPrefix + "middleInit", appUserData.person.name.middleInitial));
                            if (appUserData.person.name.last != null) fields.Add(new formField(fieldPrefix + "lastName", appUserData.person.name.last));
                            if (appUserData.person.name.suffix != null) fields.Add(new formField(fieldPrefix + "nameSuffix", appUserData.person.name.suffix));
                        }

                        // The title is exported at person level between the name parts and the
                        // phone, which keeps the same output order as the physician export.
                        if (appUserData.person.title != null) fields.Add(new formField(fieldPrefix + "title", appUserData.person.title));

                        if (appUserData.person.phone != null)
                        {
                            // Phone parts get no "person" infix here (phonePrefix, phoneAreaCode,
                            // phoneNumber). getFlatFilePhysicianData uses personPhonePrefix and
                            // similar names for the same person data. Matching columns across the
                            // two exports needs this difference in mind.
                            if (appUserData.person.phone.dialPrefix != null) fields.Add(new formField(fieldPrefix + "phonePrefix", appUserData.person.phone.dialPrefix));
                            if (appUserData.person.phone.areaCode != null) fields.Add(new formField(fieldPrefix + "phoneAreaCode", appUserData.person.phone.areaCode));
                            if (appUserData.person.phone.localNumber != null) fields.Add(new formField(fieldPrefix + "phoneNumber", appUserData.person.phone.localNumber));
                            // The combined phoneWithAreaCode value is exported alongside areaCode
                            // and localNumber as stored. Nothing here builds it from its parts or
                            // checks that the three agree.
                            if (appUserData.person.phone.phoneWithAreaCode != null) fields.Add(new formField(fieldPrefix + "phoneWithAreaCode", appUserData.person.phone.phoneWithAreaCode));
                            if (appUserData.person.phone.extension != null) fields.Add(new formField(fieldPrefix + "phoneExtension", appUserData.person.phone.extension));
                            if (appUserData.person.phone.notes != null) fields.Add(new formField(fieldPrefix + "phoneNotes", appUserData.person.phone.notes));
                        }

                        if (appUserData.person.fax != null)
                        {
                            // Fax parts mirror the phone parts with a fax stem (faxPrefix,
                            // faxAreaCode, faxNumber, faxWithAreaCode, faxExtension, faxNotes).
                            // Each is added only when non-null.
                            if (appUserData.person.fax.dialPrefix != null) fields.Add(new formField(fieldPrefix + "faxPrefix", appUserData.person.fax.dialPrefix));
                            if (appUserData.person.fax.areaCode != null) fields.Add(new formField(fieldPrefix + "faxAreaCode", appUserData.person.fax.areaCode));
                            if (appUserData.person.fax.localNumber != null) fields.Add(new formField(fieldPrefix + "faxNumber", appUserData.person.fax.localNumber));
                            if (appUserData.person.fax.phoneWithAreaCode != null) fields.Add(new formField(fieldPrefix + "faxWithAreaCode", appUserData.person.fax.phoneWithAreaCode));
                            if (appUserData.person.fax.extension != null) fields.Add(new formField(fieldPrefix + "faxExtension", appUserData.person.fax.extension));
                            if (appUserData.person.fax.notes != null) fields.Add(new formField(fieldPrefix + "faxNotes", appUserData.person.fax.notes));
                        }

                        // The email is taken straight from person.email as <prefix>email. No
                        // address-location email exists for users, unlike physicians, where a
                        // facility email is exported separately.
                        if (appUserData.person.email != null) fields.Add(new formField(fieldPrefix + "email", appUserData.person.email));
                    }

                    if (appUserData.userData != null)
                    {
                        // Free-form userData entries come last and are renamed to
                        // <prefix>data_<identifier>. An entry is dropped if its identifier or its
                        // value is null, empty or whitespace. For example, identifier "badge" with
                        // value "42" under the exporter role becomes reporter_data_badge = 42,
                        // while a "badge" entry with value "  " is skipped.
                        foreach (formField ff in appUserData.userData)
                        {
                            if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                            {
                                fields.Add(new formField(fieldPrefix + "data_" + ff.identifier, ff.value));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Raising the flag and swapping in a fresh empty list discards every field
                    // added before the throw. Callers therefore see either a complete user or
                    // nothing.
                    errorState = true;
                    fields = new List<formField>();
                    string userAccountLabel = "labRecord last-modified-by user.";
                    // The log label is chosen from the same userType that picked the prefix, so
                    // the log entry names which role failed to parse.
                    if (userType == flatFileUserType.recordSet_exporter) userAccountLabel = "recordSet exported-by user.";
                    DorveDor.logging.log_exception("models.flatFileLabRecord.getUserData() : Failure to parse details of " + userAccountLabel, ex);
                }
            }

            // Fields are returned in insertion order: id, name parts, title, phone, fax, email,
            // then custom data. The list is empty when the user was not found or when parsing
            // threw.
            return fields;
        }

        /// <summary>
        /// Function to subjectively construct form fields with physician and/or facility data.
        /// </summary>
        /// <param name="_physicianFacilityType">Defines field naming convention with regards the physician or facility type.</param>
        /// <param name="_physicianFacilityId">Application specific or custom unique identifier.</param>
        /// <param name="errorState">Captures condition in which data parsing failed with exception.</param>
        /// <returns></returns>
        private static List<formField> getFlatFilePhysicianData(physicianFacilityType _physicianFacilityType, string _physicianFacilityId, ref bool errorState)
        {
            // This follows the same contract as getFlatFileUserData. The flag is reset on entry
            // and set only by a caught exception. An id that matches nothing returns an empty list
            // with the flag still false.
            errorState = false;
            List<formField> fields = new List<formField>();

            // Each of the six handled physicianFacilityType cases maps to its own prefix. A value
            // outside these cases leaves the prefix as String.Empty, so identifiers would come out
            // bare, such as id or ident_NPI.
            string fieldPrefix = String.Empty;
            switch (_physicianFacilityType)
            {
                case physicianFacilityType.CarePhysician: fieldPrefix = "carePhysician_"; break;
                case physicianFacilityType.OtherPhysician: fieldPrefix = "otherPhysician_"; break;
                case physicianFacilityType.CollectionFacility: fieldPrefix = "collectionFacility_"; break;
                case physicianFacilityType.AnalysisFacility: fieldPrefix = "analysisFacility_"; break;
                case physicianFacilityType.ReportingFacility: fieldPrefix = "reportingFacility_"; break;
                case physicianFacilityType.OtherFacility: fieldPrefix = "otherFacility_"; break;
            }

            // The lookup matches by exact id in the session's physiciansFacilities list, and the
            // first match wins. Unlike the user lookup there is no fallback, so a null or unknown
            // id simply produces no fields.
            physicianFacility physicianData = DorveDor.sessionInstance.sessionData.facilityData.physiciansFacilities.Find(x => x.id == _physicianFacilityId);

            if (physicianData != null)
            {
                try
                {
                    // Unlike the user export, the id itself is null-checked here. An entry whose
                    // id is null yields no <prefix>id field but can still export its other
                    // details.
                    if (physicianData.id != null)
                    {
                        fields.Add(new formField(fieldPrefix + "id", physicianData.id));
                    }

                    // Registry identifiers are exported under an ident_ infix, for example
                    // carePhysician_ident_NPI. Each one is added independently when non-null.
                    if (physicianData.identifiers != null)
                    {
                        if (physicianData.identifiers.licenseNumber != null)
                        {
                            fields.Add(new formField(fieldPrefix + "ident_licenseNumber", physicianData.identifiers.licenseNumber));
                        }

                        if (physicianData.identifiers.providerId != null)
                        {
                            fields.Add(new formField(fieldPrefix + "ident_providerId", physicianData.identifiers.providerId));
                        }

                        // The property otherStateId is exported under the shorter name
                        // ident_stateId, so the output identifier differs from the property name.
                        if (physicianData.identifiers.otherStateId != null)
                        {
                            fields.Add(new formField(fieldPrefix + "ident_stateId", physicianData.identifiers.otherStateId));
                        }

                        if (physicianData.identifiers.CLIA != null)
                        {
                            fields.Add(new formField(fieldPrefix + "ident_CLIA", physicianData.identifiers.CLIA));
                        }

                        if (physicianData.identifiers.NPI != null)
                        {
                            fields.Add(new formField(fieldPrefix + "ident_NPI", physicianData.identifiers.NPI));
                        }
                    }

                    // Custom facilityData entries come right after the identifiers and before the
                    // person details, which differs from the user export where custom data comes
                    // last. Entries with a blank identifier or value are skipped. For example,
                    // identifier "dept" with value "Peds" on a collection facility becomes
                    // collectionFacility_data_dept.
                    if (physicianData.facilityData != null)
                    {
                        foreach (formField ff in physicianData.facilityData)
                        {
                            if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                            {
                                fields.Add(new formField(fieldPrefix + "data_" + ff.identifier, ff.value));
                            }
                        }
                    }

                    // The person block uses the same name suffixes as the user export. Phone and
                    // fax here carry a "person" infix so they stay distinct from the facility's
                    // location phone and fax further down.
                    if (physicianData.person != null)
                    {
                        if (physicianData.person.name != null)
                        {
                            if (physicianData.person.name.fullName != null)
                            {
                                // The full name becomes <prefix>fullName. For a care physician
                                // that is carePhysician_fullName.
                                fields.Add(new formField(fieldPrefix + "fullName", physicianData.person.name.fullName));
                            }

                            if (physicianData.person.name.prefix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "namePrefix", physicianData.person.name.prefix));
                            }

                            if (physicianData.person.name.first != null)
                            {
                                fields.Add(new formField(fieldPrefix + "firstName", physicianData.person.name.first));
                            }

                            if (physicianData.person.name.middle != null)
                            {
                                fields.Add(new formField(fieldPrefix + "middleName", physicianData.person.name.middle));
                            }

                            if (physicianData.person.name.middleInitial != null)
                            {
                                fields.Add(new formField(fieldPrefix + "middleInit", physicianData.person.name.middleInitial));
                            }

                            if (physicianData.person.name.last != null)
                            {
                                fields.Add(new formField(fieldPrefix + "lastName", physicianData.person.name.last));
                            }

                            if (physicianData.person.name.suffix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "nameSuffix", physicianData.person.name.suffix));
                            }
                        }

                        // The person title is exported as <prefix>title after the name parts and
                        // before the person phone.
                        if (physicianData.person.title != null)
                        {
                            fields.Add(new formField(fieldPrefix + "title", physicianData.person.title));
                        }

                        // Person phone parts become <prefix>personPhonePrefix,
                        // personPhoneAreaCode, personPhoneNumber, personPhoneWithAreaCode,
                        // personPhoneExtension and personPhoneNotes. For example, a care
                        // physician's area code is exported as carePhysician_personPhoneAreaCode.
                        if (physicianData.person.phone != null)
                        {
                            if (physicianData.person.phone.dialPrefix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhonePrefix", physicianData.person.phone.dialPrefix));
                            }

                            if (physicianData.person.phone.areaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhoneAreaCode", physicianData.person.phone.areaCode));
                            }

                            if (physicianData.person.phone.localNumber != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhoneNumber", physicianData.person.phone.localNumber));
                            }

                            if (physicianData.person.phone.phoneWithAreaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhoneWithAreaCode", physicianData.person.phone.phoneWithAreaCode));
                            }

                            if (physicianData.person.phone.extension != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhoneExtension", physicianData.person.phone.extension));
                            }

                            if (physicianData.person.phone.notes != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personPhoneNotes", physicianData.person.phone.notes));
                            }
                        }

                        // Person fax parts follow the same pattern with a personFax stem, for
                        // example otherPhysician_personFaxNumber. Each is added only when
                        // non-null.
                        if (physicianData.person.fax != null)
                        {
                            if (physicianData.person.fax.dialPrefix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxPrefix", physicianData.person.fax.dialPrefix));
                            }

                            if (physicianData.person.fax.areaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxAreaCode", physicianData.person.fax.areaCode));
                            }

                            if (physicianData.person.fax.localNumber != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxNumber", physicianData.person.fax.localNumber));
                            }

                            if (physicianData.person.fax.phoneWithAreaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxWithAreaCode", physicianData.person.fax.phoneWithAreaCode));
                            }

                            if (physicianData.person.fax.extension != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxExtension", physicianData.person.fax.extension));
                            }

                            if (physicianData.person.fax.notes != null)
                            {
                                fields.Add(new formField(fieldPrefix + "personFaxNotes", physicianData.person.fax.notes));
                            }
                        }

                        // The person email is exported as <prefix>email. The facility's
                        // locationEmail below is exported as <prefix>facilityEmail, so both can
                        // appear for the same entry.
                        if (physicianData.person.email != null)
                        {
                            fields.Add(new formField(fieldPrefix + "email", physicianData.person.email));
                        }
                    }
	
                    // Facility location data follows the person data. locationName becomes
                    // facilityName, locationEmail becomes facilityEmail and locationContact
                    // becomes facilityContact. Phone and fax take a "location" infix, for example
                    // reportingFacility_locationFaxNumber.
                    if (physicianData.facility != null)
                    {
                        if (physicianData.facility.locationName != null)
                        {
                            fields.Add(new formField(fieldPrefix + "facilityName", physicianData.facility.locationName));
                        }

                        // Location phone parts become <prefix>locationPhonePrefix through
                        // <prefix>locationPhoneNotes. Each is null-checked on its own, so a phone
                        // with only localNumber set yields only <prefix>locationPhoneNumber.
                        if (physicianData.facility.locationPhone != null)
                        {
                            if (physicianData.facility.locationPhone.dialPrefix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhonePrefix", physicianData.facility.locationPhone.dialPrefix));
                            }

                            if (physicianData.facility.locationPhone.areaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhoneAreaCode", physicianData.facility.locationPhone.areaCode));
                            }

                            if (physicianData.facility.locationPhone.localNumber != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhoneNumber", physicianData.facility.locationPhone.localNumber));
                            }

                            if (physicianData.facility.locationPhone.phoneWithAreaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhoneWithAreaCode", physicianData.facility.locationPhone.phoneWithAreaCode));
                            }

                            if (physicianData.facility.locationPhone.extension != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhoneExtension", physicianData.facility.locationPhone.extension));
                            }

                            if (physicianData.facility.locationPhone.notes != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationPhoneNotes", physicianData.facility.locationPhone.notes));
                            }
                        }

                        // Location fax parts mirror the location phone with a locationFax stem.
                        if (physicianData.facility.locationFax != null)
                        {
                            if (physicianData.facility.locationFax.dialPrefix != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxPrefix", physicianData.facility.locationFax.dialPrefix));
                            }

                            if (physicianData.facility.locationFax.areaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxAreaCode", physicianData.facility.locationFax.areaCode));
                            }

                            if (physicianData.facility.locationFax.localNumber != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxNumber", physicianData.facility.locationFax.localNumber));
                            }

                            if (physicianData.facility.locationFax.phoneWithAreaCode != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxWithAreaCode", physicianData.facility.locationFax.phoneWithAreaCode));
                            }

                            if (physicianData.facility.locationFax.extension != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxExtension", physicianData.facility.locationFax.extension));
                            }

                            if (physicianData.facility.locationFax.notes != null)
                            {
                                fields.Add(new formField(fieldPrefix + "locationFaxNotes", physicianData.facility.locationFax.notes));
                            }
                        }

                        if (physicianData.facility.locationEmail != null)
                        {
                            fields.Add(new formField(fieldPrefix + "facilityEmail", physicianData.facility.locationEmail));
                        }

                        if (physicianData.facility.locationContact != null)
                        {
                            fields.Add(new formField(fieldPrefix + "facilityContact", physicianData.facility.locationContact));
                        }

                        // From here the address lines use the naming shared with the patient,
                        // insurance, employer and worksite exports: address1 to address3,
                        // aptNumber, city, county, state, zip and country.
                        if (physicianData.facility.address1 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "address1", physicianData.facility.address1));
                        }

                        if (physicianData.facility.address2 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "address2", physicianData.facility.address2));
                        }

                        if (physicianData.facility.address3 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "address3", physicianData.facility.address3));
                        }

                        // The unit property is exported as aptNumber, so the output name does not
                        // match the property name.
                        if (physicianData.facility.unit != null)
                        {
                            fields.Add(new formField(fieldPrefix + "aptNumber", physicianData.facility.unit));
                        }

                        if (physicianData.facility.city != null)
                        {
                            fields.Add(new formField(fieldPrefix + "city", physicianData.facility.city));
                        }

                        // The county name and county code are exported as separate fields, and
                        // neither is derived from the other here. The same holds for the three
                        // state fields below.
                        if (physicianData.facility.countyName != null)
                        {
                            fields.Add(new formField(fieldPrefix + "countyName", physicianData.facility.countyName));
                        }

                        if (physicianData.facility.countyCode != null)
                        {
                            fields.Add(new formField(fieldPrefix + "countyCode", physicianData.facility.countyCode));
                        }

                        if (physicianData.facility.stateName != null)
                        {
                            fields.Add(new formField(fieldPrefix + "stateName", physicianData.facility.stateName));
                        }

                        if (physicianData.facility.stateAbbr != null)
                        {
                            fields.Add(new formField(fieldPrefix + "stateAbbr", physicianData.facility.stateAbbr));
                        }

                        if (physicianData.facility.stateCode != null)
                        {
                            fields.Add(new formField(fieldPrefix + "stateCode", physicianData.facility.stateCode));
                        }

                        // zipcode, zip4 and zipPlus4 are exported independently as stored. Nothing
                        // here combines them or checks them against each other.
                        if (physicianData.facility.zipcode != null)
                        {
                            fields.Add(new formField(fieldPrefix + "zipcode", physicianData.facility.zipcode));
                        }

                        if (physicianData.facility.zip4 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "zip4", physicianData.facility.zip4));
                        }

                        if (physicianData.facility.zipPlus4 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "zipPlus4", physicianData.facility.zipPlus4));
                        }

                        // The country is exported as its name plus the ISO2 and ISO3 codes, each
                        // only when non-null.
                        if (physicianData.facility.countryName != null)
                        {
                            fields.Add(new formField(fieldPrefix + "countryName", physicianData.facility.countryName));
                        }

                        if (physicianData.facility.countryISO2 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "countryISO2", physicianData.facility.countryISO2));
                        }

                        if (physicianData.facility.countryISO3 != null)
                        {
                            fields.Add(new formField(fieldPrefix + "countryISO3", physicianData.facility.countryISO3));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any throw raises the flag and empties the list. The caller, the
                    // flatFileLabRecord constructor, then skips its remaining lookups and discards
                    // its whole field list.
                    errorState = true;
                    fields = new List<formField>();
                    // The failing physicianFacility id is written into the log text so the broken
                    // entry can be traced.
                    DorveDor.logging.log_exception("models.flatFileLabRecord.getPhysicianData(...) : Failure to parse details of physicianFacility with id : " + _physicianFacilityId + ".", ex);
                }
            }

            // An empty result with the flag false means no entry matched. An empty result with the
            // flag true means parsing failed. A non-empty result is complete.
            return fields;
        }


        /// <summary>
        /// Composite class hosting constructor to capture attributes and lab record details of a record set for exports.
        /// </summary>
        public class flatFileRecordSet
        {
            /// <summary>
            /// List of form fields with cascaded sample values as applicable.
            /// </summary>
            public List<formField> fields { get; set; }
            /// <summary>
            /// List of flatFileLabRecord instances.
            /// </summary>
            public List<flatFileLabRecord> records { get; set; }
            /// <summary>
            /// Default constructor
            /// </summary>
            public flatFileRecordSet()
            {
                // Both lists are created before anything else. The instance therefore never
                // exposes null collections, even when the exporter lookup fails and nothing is
                // added.
                fields = new List<formField>();
                records = new List<flatFileLabRecord>();

                // The exporter is the session's current user. If that id is not found, the
                // helper's fallback repeats the lookup with the same id, so a missing current user
                // still yields an empty list without an error.
                string userId = DorveDor.sessionInstance.sessionData.userId;
                bool errorState = false;

                List<formField> exportingUser = getFlatFileUserData(flatFileUserType.recordSet_exporter, userId, ref errorState);

                // Only a throw inside getFlatFileUserData leads to the else branch. In that case
                // this record set carries no fields at all, and the failure is visible only in the
                // log.
                if (!errorState)
                {
                    // export_created is stamped with local DateTime.Now at construction, not when
                    // the data is later serialized. It is formatted through
                    // DorveDor.extensions.ToJSONString.
                    fields.Add(new formField("export_created", DorveDor.extensions.ToJSONString(DateTime.Now)));
                    // This constructor writes export_createdBy with the raw session user id, ahead
                    // of the reporter_ fields. The recordSet constructor below does not emit
                    // export_createdBy.
                    fields.Add(new formField("export_createdBy", userId));

                    // An exporter that cannot be found returns an empty list without error. The
                    // reporter_ fields can therefore be absent even when the constructor succeeds.
                    if (exportingUser.Count > 0)
                    {
                        fields.AddRange(exportingUser);
                    }

                }
                else
                {
                    // A null exception is passed because every path that sets the flag has already
                    // logged the underlying exception inside the helper. This entry only records
                    // that the constructor gave up.
                    DorveDor.logging.log_exception("models.flatFileRecordSet() : Lookup functions for exporting user returned error state.", null);
                }
            }

            /// <summary>
            /// Constructor to capture attributes and lab record details of a record set for exports.
            /// </summary>
            /// <param name="_recordSet">A valid instance of a CDR record set.</param>
            public flatFileRecordSet(recordSet _recordSet)
            {
                // As in the default constructor, both lists exist before any lookup, so a failed
                // exporter lookup still leaves non-null, empty collections.
                fields = new List<formField>();
                records = new List<flatFileLabRecord>();

                string userId = DorveDor.sessionInstance.sessionData.userId;
                bool errorState = false;

                // The exporter is resolved before any record is touched, because its outcome
                // decides whether the record set is converted at all.
                List<formField> exportingUser = getFlatFileUserData(flatFileUserType.recordSet_exporter, userId, ref errorState);

                // The whole conversion is gated on the exporter lookup. If it failed, records
                // stays empty and no recordSet_ or export_ fields are written, even when the lab
                // records themselves are fine.
                if (!errorState)
                {
                    // These counters feed export_labRecords and export_failedLabRecords. Their sum
                    // equals the number of entries in _recordSet.records.
                    int labRecords = 0;
                    int failedRecords = 0;

                    flatFileLabRecord resultRecord;
                    // Records are converted in the set's order and kept in that order. No try
                    // surrounds this loop, so an exception from a null _recordSet or a null
                    // records list reaches the caller. Failures inside flatFileLabRecord are
                    // instead reported as an empty field list.
                    foreach (labRecord _lr in _recordSet.records)
                    {
                            resultRecord = new flatFileLabRecord(_lr);
                            // An empty field list is the failure signal, because the
                            // flatFileLabRecord constructor empties its list rather than throwing.
                            // For example, in a set of 5 records where one has a null patient, 4
                            // are added and the counters end at 4 and 1.
                            if (resultRecord.fields.Count > 0)
                            {
                                records.Add(resultRecord);

                                labRecords++;
                            }
                            else
                            {
                                // A failed record is dropped from records. Only its count
                                // survives, in export_failedLabRecords.
                                failedRecords++;

                            }
                    }

                    // Set metadata is written only after every record has been converted. The id
                    // is copied unchanged, the text attributes pass through
                    // DorveDor.extensions.ParseToString with true, and the created and modified
                    // timestamps go through ToJSONString.
                    fields.Add(new formField("recordSet_id", _recordSet.id));
                    fields.Add(new formField("recordSet_friendlyName", DorveDor.extensions.ParseToString(_recordSet.friendlyName, true)));
                    fields.Add(new formField("recordSet_friendlyDescription", DorveDor.extensions.ParseToString(_recordSet.friendlyDescription, true)));
                    fields.Add(new formField("recordSet_countryISO2", DorveDor.extensions.ParseToString(_recordSet.countryISO2, true)));
                    fields.Add(new formField("recordSet_regionAbbrev", DorveDor.extensions.ParseToString(_recordSet.regionAbbrev, true)));
                    fields.Add(new formField("recordSet_fileName", DorveDor.extensions.ParseToString(_recordSet.fileName, true)));
                    fields.Add(new formField("recordSet_created", DorveDor.extensions.ToJSONString(_recordSet.created)));
                    fields.Add(new formField("recordSet_createdBy", DorveDor.extensions.ParseToString(_recordSet.createdBy, true)));
                    fields.Add(new formField("recordSet_modified", DorveDor.extensions.ToJSONString(_recordSet.modified)));
                    fields.Add(new formField("recordSet_modifiedBy", DorveDor.extensions.ParseToString(_recordSet.modifiedBy, true)));


                    // The export summary holds this conversion's local timestamp and the two
                    // counters as decimal strings. With 4 converted and 1 failed record,
                    // export_labRecords is "4" and export_failedLabRecords is "1".
                    fields.Add(new formField("export_created", DorveDor.extensions.ToJSONString(DateTime.Now)));
                    fields.Add(new formField("export_labRecords", labRecords.ToString()));
                    fields.Add(new formField("export_failedLabRecords", failedRecords.ToString()));

                    // The exporter's reporter_ fields come last, after the summary. They are
                    // skipped when the current session user was not found.
                    if (exportingUser.Count > 0)
                    {
                        fields.AddRange(exportingUser);
                    }
                }
                else
                {
                    // As in the default constructor, the helper has already logged the cause, so
                    // this entry carries no exception object.
                    DorveDor.logging.log_exception("models.flatFileRecordSet(recordSet) : Lookup functions for exporting user returned error state.", null);
                }
            }
        }

        /// <summary>
        /// Composite class hosting constructor to capture attributes and lab record details of a lab record for exports.
        /// </summary>
        public class flatFileLabRecord
        {
            /// <summary>
            /// List of form fields with cascaded sample values as applicable.
            /// </summary>
            public List<formField> fields;

            /// <summary>
            /// Default constructor
            /// </summary>
            public flatFileLabRecord()
            {
                // The list starts out empty. flatFileRecordSet treats a lab record with no fields
                // as failed, so an instance built this way would be counted that way if it were
                // checked.
                fields = new List<formField>();
            }

            /// <summary>
            /// Constructor to capture attributes and lab record details of a lab record for exports.
            /// </summary>
            /// <param name="_labRecord">A valid instance of a lab record.</param>
            /// <param name="include_physicianFacility_details">Toggles whether associative physician and facility details are included.</param>
            /// <param name="include_reporter_details">Toggles whether associative reporter or data entry personell details are included.</param>
            public flatFileLabRecord(labRecord _labRecord, bool include_physicianFacility_details = true, bool include_reporter_details = true)
            {
                // fields is assigned before the try so that both failure paths can replace it.
                // Callers therefore always receive a non-null list.
                fields = new List<formField>();

                // One try block covers the whole conversion. An exception from any null
                // intermediate object discards everything gathered so far, so the constructor
                // never hands back a partial record and does not let such exceptions escape.
                try
                {

                    // The record's audit fields come first. The created and modified dates go
                    // through ToJSONString, while createdBy and modifiedBy are copied as text.
                    if (_labRecord.id != null) fields.Add(new formField("labRecord_id", _labRecord.id));
                    if (_labRecord.created != null) fields.Add(new formField("labRecord_created", DorveDor.extensions.ToJSONString(_labRecord.created)));
                    if (_labRecord.createdBy != null) fields.Add(new formField("labRecord_createdBy", _labRecord.createdBy));
                    if (_labRecord.modified != null) fields.Add(new formField("labRecord_modified", DorveDor.extensions.ToJSONString(_labRecord.modified)));
                    if (_labRecord.modifiedBy != null) fields.Add(new formField("labRecord_modifiedBy", _labRecord.modifiedBy));

                    // ** patient data

                        if (_labRecord.patient.id != null) fields.Add(new formField("patient_id", _labRecord.patient.id));

                        // _labRecord.patient is read without its own null check. If patient is
                        // null, the resulting exception lands in the catch and the record exports
                        // no fields at all. Patient name parts use the patient_ prefix with the
                        // shared name suffixes, for example patient_lastName.
                        if (_labRecord.patient.name != null)
                        {
                            if (_labRecord.patient.name.fullName != null) fields.Add(new formField("patient_fullName", _labRecord.patient.name.fullName));
                            if (_labRecord.patient.name.prefix != null) fields.Add(new formField("patient_namePrefix", _labRecord.patient.name.prefix));
                            if (_labRecord.patient.name.first != null) fields.Add(new formField("patient_firstName", _labRecord.patient.name.first));
                            if (_labRecord.patient.name.middle != null) fields.Add(new formField("patient_middleName", _labRecord.patient.name.middle));
                            if (_labRecord.patient.name.middleInitial != null) fields.Add(new formField("patient_middleInit", _labRecord.patient.name.middleInitial));
                            if (_labRecord.patient.name.last != null) fields.Add(new formField("patient_lastName", _labRecord.patient.name.last));
                            if (_labRecord.patient.name.suffix != null) fields.Add(new formField("patient_nameSuffix", _labRecord.patient.name.suffix));
                        }

                        // The date of birth gates three fields: the serialized date, plus
                        // ageInMonths() and ageInYears() computed by the patient object and
                        // written with ToString. Without a date none of the three appears, so the
                        // ages are never exported alone.
                        if (_labRecord.patient.dateOfBirth != null)
                        {
                            fields.Add(new formField("patient_dateOfBirth", DorveDor.extensions.ToJSONString(_labRecord.patient.dateOfBirth)));
                            fields.Add(new formField("patient_ageInMonths", _labRecord.patient.ageInMonths().ToString()));
                            fields.Add(new formField("patient_ageInYears", _labRecord.patient.ageInYears().ToString()));
                        }

                        if (_labRecord.patient.gender != null) fields.Add(new formField("patient_gender", _labRecord.patient.gender));

                        // Each heritage attribute and its "Other" companion are exported as
                        // separate fields, for example patient_race and patient_raceOther. A
                        // free-text entry therefore sits beside the coded one rather than
                        // replacing it.
                        if (_labRecord.patient.heritage != null)
                        {
                            if (_labRecord.patient.heritage.race != null) fields.Add(new formField("patient_race", _labRecord.patient.heritage.race));
                            if (_labRecord.patient.heritage.raceOther != null) fields.Add(new formField("patient_raceOther", _labRecord.patient.heritage.raceOther));
                            if (_labRecord.patient.heritage.nationalOrigin != null) fields.Add(new formField("patient_nationalOrigin", _labRecord.patient.heritage.nationalOrigin));
                            if (_labRecord.patient.heritage.nationalOriginOther != null) fields.Add(new formField("patient_nationalOriginOther", _labRecord.patient.heritage.nationalOriginOther));
                            if (_labRecord.patient.heritage.isHispanic != null) fields.Add(new formField("patient_isHispanic", _labRecord.patient.heritage.isHispanic));
                            if (_labRecord.patient.heritage.ethnicity != null) fields.Add(new formField("patient_ethnicity", _labRecord.patient.heritage.ethnicity));
                            if (_labRecord.patient.heritage.ethnicityOther != null) fields.Add(new formField("patient_ethnicityOther", _labRecord.patient.heritage.ethnicityOther));
                            if (_labRecord.patient.heritage.language != null) fields.Add(new formField("patient_language", _labRecord.patient.heritage.language));
                            if (_labRecord.patient.heritage.languageOther != null) fields.Add(new formField("patient_languageOther", _labRecord.patient.heritage.languageOther));
                            // raceEthnicityData entries become patient_heritageData_<identifier>.
                            // The infix is heritageData, not raceEthnicityData. Entries with a
                            // blank identifier or value are skipped.
                            if (_labRecord.patient.heritage.raceEthnicityData != null)
                            {
                                foreach (formField ff in _labRecord.patient.heritage.raceEthnicityData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("patient_heritageData_" + ff.identifier, ff.value));
                                    }
                                }
                            }
                        }

                        // The physical address emits phone, fax and email before the address
                        // lines, all with the bare patient_ prefix, for example
                        // patient_phoneNumber and patient_city. The mailing and next-of-kin
                        // addresses below use the longer patient_mail_ and patient_nok_ prefixes.
                        if (_labRecord.patient.physicalAddress != null)
                        {
                            if (_labRecord.patient.physicalAddress.locationPhone != null)
                            {
                                if (_labRecord.patient.physicalAddress.locationPhone.dialPrefix != null) fields.Add(new formField("patient_phonePrefix", _labRecord.patient.physicalAddress.locationPhone.dialPrefix));
                                if (_labRecord.patient.physicalAddress.locationPhone.areaCode != null) fields.Add(new formField("patient_phoneAreaCode", _labRecord.patient.physicalAddress.locationPhone.areaCode));
                                if (_labRecord.patient.physicalAddress.locationPhone.localNumber != null) fields.Add(new formField("patient_phoneNumber", _labRecord.patient.physicalAddress.locationPhone.localNumber));
                                if (_labRecord.patient.physicalAddress.locationPhone.phoneWithAreaCode != null) fields.Add(new formField("patient_phoneWithAreaCode", _labRecord.patient.physicalAddress.locationPhone.phoneWithAreaCode));
                                if (_labRecord.patient.physicalAddress.locationPhone.extension != null) fields.Add(new formField("patient_phoneExtension", _labRecord.patient.physicalAddress.locationPhone.extension));
                                if (_labRecord.patient.physicalAddress.locationPhone.notes != null) fields.Add(new formField("patient_phoneNotes", _labRecord.patient.physicalAddress.locationPhone.notes));
                            }

                            if (_labRecord.patient.physicalAddress.locationFax != null)
                            {
                                if (_labRecord.patient.physicalAddress.locationFax.dialPrefix != null) fields.Add(new formField("patient_faxPrefix", _labRecord.patient.physicalAddress.locationFax.dialPrefix));
                                if (_labRecord.patient.physicalAddress.locationFax.areaCode != null) fields.Add(new formField("patient_faxAreaCode", _labRecord.patient.physicalAddress.locationFax.areaCode));
                                if (_labRecord.patient.physicalAddress.locationFax.localNumber != null) fields.Add(new formField("patient_faxNumber", _labRecord.patient.physicalAddress.locationFax.localNumber));
                                if (_labRecord.patient.physicalAddress.locationFax.phoneWithAreaCode != null) fields.Add(new formField("patient_faxWithAreaCode", _labRecord.patient.physicalAddress.locationFax.phoneWithAreaCode));
                                if (_labRecord.patient.physicalAddress.locationFax.extension != null) fields.Add(new formField("patient_faxExtension", _labRecord.patient.physicalAddress.locationFax.extension));
                                if (_labRecord.patient.physicalAddress.locationFax.notes != null) fields.Add(new formField("patient_faxNotes", _labRecord.patient.physicalAddress.locationFax.notes));
                            }

                            if (_labRecord.patient.physicalAddress.locationEmail != null)
                            {
                                fields.Add(new formField("patient_email", _labRecord.patient.physicalAddress.locationEmail));
                            }

                            if (_labRecord.patient.physicalAddress.address1 != null) fields.Add(new formField("patient_address1", _labRecord.patient.physicalAddress.address1));
                            if (_labRecord.patient.physicalAddress.address2 != null) fields.Add(new formField("patient_address2", _labRecord.patient.physicalAddress.address2));
                            if (_labRecord.patient.physicalAddress.address3 != null) fields.Add(new formField("patient_address3", _labRecord.patient.physicalAddress.address3));
                            if (_labRecord.patient.physicalAddress.unit != null) fields.Add(new formField("patient_aptNumber", _labRecord.patient.physicalAddress.unit));
                            if (_labRecord.patient.physicalAddress.city != null) fields.Add(new formField("patient_city", _labRecord.patient.physicalAddress.city));
                            if (_labRecord.patient.physicalAddress.countyName != null) fields.Add(new formField("patient_countyName", _labRecord.patient.physicalAddress.countyName));
                            if (_labRecord.patient.physicalAddress.countyCode != null) fields.Add(new formField("patient_countyCode", _labRecord.patient.physicalAddress.countyCode));
                            if (_labRecord.patient.physicalAddress.stateName != null) fields.Add(new formField("patient_stateName", _labRecord.patient.physicalAddress.stateName));
                            if (_labRecord.patient.physicalAddress.stateAbbr != null) fields.Add(new formField("patient_stateAbbr", _labRecord.patient.physicalAddress.stateAbbr));
                            if (_labRecord.patient.physicalAddress.stateCode != null) fields.Add(new formField("patient_stateCode", _labRecord.patient.physicalAddress.stateCode));
                            if (_labRecord.patient.physicalAddress.zipcode != null) fields.Add(new formField("patient_zipcode", _labRecord.patient.physicalAddress.zipcode));
                            if (_labRecord.patient.physicalAddress.zip4 != null) fields.Add(new formField("patient_zip4", _labRecord.patient.physicalAddress.zip4));
                            if (_labRecord.patient.physicalAddress.zipPlus4 != null) fields.Add(new formField("patient_zipPlus4", _labRecord.patient.physicalAddress.zipPlus4));
                            if (_labRecord.patient.physicalAddress.countryName != null) fields.Add(new formField("patient_countryName", _labRecord.patient.physicalAddress.countryName));
                            if (_labRecord.patient.physicalAddress.countryISO2 != null) fields.Add(new formField("patient_countryISO2", _labRecord.patient.physicalAddress.countryISO2));
                            if (_labRecord.patient.physicalAddress.countryISO3 != null) fields.Add(new formField("patient_countryISO3", _labRecord.patient.physicalAddress.countryISO3));
                        }

                        // The mailing address uses the patient_mail_ prefix. It exports its
                        // contact name as patient_mail_contactName and its phone, then the address
                        // lines. No fax or email fields are written for it.
                        if (_labRecord.patient.mailingAddress != null)
                        {

                            if (_labRecord.patient.mailingAddress.locationContact != null)
                            {
                                fields.Add(new formField("patient_mail_contactName", _labRecord.patient.mailingAddress.locationContact));
                            }

                            if (_labRecord.patient.mailingAddress.locationPhone != null)
                            {
                                if (_labRecord.patient.mailingAddress.locationPhone.dialPrefix != null) fields.Add(new formField("patient_mail_phonePrefix", _labRecord.patient.mailingAddress.locationPhone.dialPrefix));
                                if (_labRecord.patient.mailingAddress.locationPhone.areaCode != null) fields.Add(new formField("patient_mail_phoneAreaCode", _labRecord.patient.mailingAddress.locationPhone.areaCode));
                                if (_labRecord.patient.mailingAddress.locationPhone.localNumber != null) fields.Add(new formField("patient_mail_phoneNumber", _labRecord.patient.mailingAddress.locationPhone.localNumber));
                                if (_labRecord.patient.mailingAddress.locationPhone.phoneWithAreaCode != null) fields.Add(new formField("patient_mail_phoneWithAreaCode", _labRecord.patient.mailingAddress.locationPhone.phoneWithAreaCode));
                                if (_labRecord.patient.mailingAddress.locationPhone.extension != null) fields.Add(new formField("patient_mail_phoneExtension", _labRecord.patient.mailingAddress.locationPhone.extension));
                                if (_labRecord.patient.mailingAddress.locationPhone.notes != null) fields.Add(new formField("patient_mail_phoneNotes", _labRecord.patient.mailingAddress.locationPhone.notes));
                            }

                            if (_labRecord.patient.mailingAddress.address1 != null) fields.Add(new formField("patient_mail_address1", _labRecord.patient.mailingAddress.address1));
                            if (_labRecord.patient.mailingAddress.address2 != null) fields.Add(new formField("patient_mail_address2", _labRecord.patient.mailingAddress.address2));
                            if (_labRecord.patient.mailingAddress.address3 != null) fields.Add(new formField("patient_mail_address3", _labRecord.patient.mailingAddress.address3));
                            if (_labRecord.patient.mailingAddress.unit != null) fields.Add(new formField("patient_mail_aptNumber", _labRecord.patient.mailingAddress.unit));
                            if (_labRecord.patient.mailingAddress.city != null) fields.Add(new formField("patient_mail_city", _labRecord.patient.mailingAddress.city));
                            if (_labRecord.patient.mailingAddress.countyName != null) fields.Add(new formField("patient_mail_countyName", _labRecord.patient.mailingAddress.countyName));
                            if (_labRecord.patient.mailingAddress.countyCode != null) fields.Add(new formField("patient_mail_countyCode", _labRecord.patient.mailingAddress.countyCode));
                            if (_labRecord.patient.mailingAddress.stateName != null) fields.Add(new formField("patient_mail_stateName", _labRecord.patient.mailingAddress.stateName));
                            if (_labRecord.patient.mailingAddress.stateAbbr != null) fields.Add(new formField("patient_mail_stateAbbr", _labRecord.patient.mailingAddress.stateAbbr));
                            if (_labRecord.patient.mailingAddress.stateCode != null) fields.Add(new formField("patient_mail_stateCode", _labRecord.patient.mailingAddress.stateCode));
                            if (_labRecord.patient.mailingAddress.zipcode != null) fields.Add(new formField("patient_mail_zipcode", _labRecord.patient.mailingAddress.zipcode));
                            if (_labRecord.patient.mailingAddress.zip4 != null) fields.Add(new formField("patient_mail_zip4", _labRecord.patient.mailingAddress.zip4));
                            if (_labRecord.patient.mailingAddress.zipPlus4 != null) fields.Add(new formField("patient_mail_zipPlus4", _labRecord.patient.mailingAddress.zipPlus4));
                            if (_labRecord.patient.mailingAddress.countryName != null) fields.Add(new formField("patient_mail_countryName", _labRecord.patient.mailingAddress.countryName));
                            if (_labRecord.patient.mailingAddress.countryISO2 != null) fields.Add(new formField("patient_mail_countryISO2", _labRecord.patient.mailingAddress.countryISO2));
                            if (_labRecord.patient.mailingAddress.countryISO3 != null) fields.Add(new formField("patient_mail_countryISO3", _labRecord.patient.mailingAddress.countryISO3));
                        }

                        // The social security number, the Medicaid flag and the Medicaid number
                        // are copied as stored, with no formatting or masking applied here.
                        if (_labRecord.patient.socSecNumber != null) fields.Add(new formField("patient_socSecNumber", _labRecord.patient.socSecNumber));
                        if (_labRecord.patient.hasMedicaid != null) fields.Add(new formField("patient_hasMedicaid", _labRecord.patient.hasMedicaid));
                        if (_labRecord.patient.medicaidNumber != null) fields.Add(new formField("patient_medicaidNumber", _labRecord.patient.medicaidNumber));

                        // careData entries become patient_careData_<identifier>, with the same
                        // filter as the other custom lists. For example, identifier "visitType"
                        // with value "routine" becomes patient_careData_visitType.
                        if (_labRecord.patient.careData != null)
                        {
                            foreach (formField ff in _labRecord.patient.careData)
                            {
                                if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                {
                                    fields.Add(new formField("patient_careData_" + ff.identifier, ff.value));
                                }
                            }
                        }

                        // The value's text is lower-cased, so a value whose ToString gives True is
                        // exported as true.
                        if (_labRecord.patient.followUpIsScheduled != null)
                        {
                            fields.Add(new formField("patient_followUpIsScheduled", _labRecord.patient.followUpIsScheduled.ToString().ToLower()));
                        }

                        // The follow-up date is formatted through ToJSONString like the other
                        // dates, and only when it is non-null.
                        if (_labRecord.patient.followUpDate != null)
                        {
                            fields.Add(new formField("patient_followUpDate", DorveDor.extensions.ToJSONString(_labRecord.patient.followUpDate)));
                        }

                        // The next-of-kin type is written as its ToString text under
                        // patient_nok_type. The relationship just below is copied as stored.
                        if (_labRecord.patient.nextOfKinType != null)
                        {
                            fields.Add(new formField("patient_nok_type", _labRecord.patient.nextOfKinType.ToString()));
                        }

                        if (_labRecord.patient.nextOfKinRelationship != null)
                        {
                            fields.Add(new formField("patient_nok_relationship", _labRecord.patient.nextOfKinRelationship));
                        }

                    // ** next of kin **

                        if (_labRecord.patient.nextOfKinContact != null)
                        {
                            // The next-of-kin name uses the patient_nok_ prefix. Its fullName is
                            // exported as patient_nok_personName, while the other parts keep the
                            // shared suffixes such as patient_nok_firstName.
                            if (_labRecord.patient.nextOfKinContact.name != null)
                            {
                                if (_labRecord.patient.nextOfKinContact.name.fullName != null) fields.Add(new formField("patient_nok_personName", _labRecord.patient.nextOfKinContact.name.fullName));
                                if (_labRecord.patient.nextOfKinContact.name.prefix != null) fields.Add(new formField("patient_nok_namePrefix", _labRecord.patient.nextOfKinContact.name.prefix));
                                if (_labRecord.patient.nextOfKinContact.name.first != null) fields.Add(new formField("patient_nok_firstName", _labRecord.patient.nextOfKinContact.name.first));
                                if (_labRecord.patient.nextOfKinContact.name.middle != null) fields.Add(new formField("patient_nok_middleName", _labRecord.patient.nextOfKinContact.name.middle));
                                if (_labRecord.patient.nextOfKinContact.name.middleInitial != null) fields.Add(new formField("patient_nok_middleInit", _labRecord.patient.nextOfKinContact.name.middleInitial));
                                if (_labRecord.patient.nextOfKinContact.name.last != null) fields.Add(new formField("patient_nok_lastName", _labRecord.patient.nextOfKinContact.name.last));
                                if (_labRecord.patient.nextOfKinContact.name.suffix != null) fields.Add(new formField("patient_nok_nameSuffix", _labRecord.patient.nextOfKinContact.name.suffix));
                            }

                            // The contact's title, phone, fax and email all come from
                            // nextOfKinContact, with patient_nok_ identifiers such as
                            // patient_nok_title.
                            if (_labRecord.patient.nextOfKinContact.title != null) fields.Add(new formField("patient_nok_title", _labRecord.patient.nextOfKinContact.title));

                            // Contact phone parts become patient_nok_phonePrefix through
                            // patient_nok_phoneNotes. There is no "person" infix, unlike the
                            // physician export.
                            if (_labRecord.patient.nextOfKinContact.phone != null)
                            {
                                if (_labRecord.patient.nextOfKinContact.phone.dialPrefix != null) fields.Add(new formField("patient_nok_phonePrefix", _labRecord.patient.nextOfKinContact.phone.dialPrefix));
                                if (_labRecord.patient.nextOfKinContact.phone.areaCode != null) fields.Add(new formField("patient_nok_phoneAreaCode", _labRecord.patient.nextOfKinContact.phone.areaCode));
                                if (_labRecord.patient.nextOfKinContact.phone.localNumber != null) fields.Add(new formField("patient_nok_phoneNumber", _labRecord.patient.nextOfKinContact.phone.localNumber));
                                if (_labRecord.patient.nextOfKinContact.phone.phoneWithAreaCode != null) fields.Add(new formField("patient_nok_phoneWithAreaCode", _labRecord.patient.nextOfKinContact.phone.phoneWithAreaCode));
                                if (_labRecord.patient.nextOfKinContact.phone.extension != null) fields.Add(new formField("patient_nok_phoneExtension", _labRecord.patient.nextOfKinContact.phone.extension));
                                if (_labRecord.patient.nextOfKinContact.phone.notes != null) fields.Add(new formField("patient_nok_phoneNotes", _labRecord.patient.nextOfKinContact.phone.notes));
                            }

                            // Contact fax parts mirror the phone parts with a patient_nok_fax
                            // stem.
                            if (_labRecord.patient.nextOfKinContact.fax != null)
                            {
                                if (_labRecord.patient.nextOfKinContact.fax.dialPrefix != null) fields.Add(new formField("patient_nok_faxPrefix", _labRecord.patient.nextOfKinContact.fax.dialPrefix));
                                if (_labRecord.patient.nextOfKinContact.fax.areaCode != null) fields.Add(new formField("patient_nok_faxAreaCode", _labRecord.patient.nextOfKinContact.fax.areaCode));
                                if (_labRecord.patient.nextOfKinContact.fax.localNumber != null) fields.Add(new formField("patient_nok_faxNumber", _labRecord.patient.nextOfKinContact.fax.localNumber));
                                if (_labRecord.patient.nextOfKinContact.fax.phoneWithAreaCode != null) fields.Add(new formField("patient_nok_faxWithAreaCode", _labRecord.patient.nextOfKinContact.fax.phoneWithAreaCode));
                                if (_labRecord.patient.nextOfKinContact.fax.extension != null) fields.Add(new formField("patient_nok_faxExtension", _labRecord.patient.nextOfKinContact.fax.extension));
                                if (_labRecord.patient.nextOfKinContact.fax.notes != null) fields.Add(new formField("patient_nok_faxNotes", _labRecord.patient.nextOfKinContact.fax.notes));
                            }

                            if (_labRecord.patient.nextOfKinContact.email != null) fields.Add(new formField("patient_nok_email", _labRecord.patient.nextOfKinContact.email));
                        }

                        // The next-of-kin address exports locationName and the address lines under
                        // patient_nok_. Its phone, fax and email are taken from nextOfKinContact
                        // above rather than from this address.
                        if (_labRecord.patient.nextOfKinAddress != null)
                        {
                            if (_labRecord.patient.nextOfKinAddress.locationName != null) fields.Add(new formField("patient_nok_locationName", _labRecord.patient.nextOfKinAddress.locationName));
                            if (_labRecord.patient.nextOfKinAddress.address1 != null) fields.Add(new formField("patient_nok_address1", _labRecord.patient.nextOfKinAddress.address1));
                            if (_labRecord.patient.nextOfKinAddress.address2 != null) fields.Add(new formField("patient_nok_address2", _labRecord.patient.nextOfKinAddress.address2));
                            if (_labRecord.patient.nextOfKinAddress.address3 != null) fields.Add(new formField("patient_nok_address3", _labRecord.patient.nextOfKinAddress.address3));
                            if (_labRecord.patient.nextOfKinAddress.unit != null) fields.Add(new formField("patient_nok_aptNumber", _labRecord.patient.nextOfKinAddress.unit));
                            if (_labRecord.patient.nextOfKinAddress.city != null) fields.Add(new formField("patient_nok_city", _labRecord.patient.nextOfKinAddress.city));
                            if (_labRecord.patient.nextOfKinAddress.countyName != null) fields.Add(new formField("patient_nok_countyName", _labRecord.patient.nextOfKinAddress.countyName));
                            if (_labRecord.patient.nextOfKinAddress.countyCode != null) fields.Add(new formField("patient_nok_countyCode", _labRecord.patient.nextOfKinAddress.countyCode));
                            if (_labRecord.patient.nextOfKinAddress.stateName != null) fields.Add(new formField("patient_nok_stateName", _labRecord.patient.nextOfKinAddress.stateName));
                            if (_labRecord.patient.nextOfKinAddress.stateAbbr != null) fields.Add(new formField("patient_nok_stateAbbr", _labRecord.patient.nextOfKinAddress.stateAbbr));
                            if (_labRecord.patient.nextOfKinAddress.stateCode != null) fields.Add(new formField("patient_nok_stateCode", _labRecord.patient.nextOfKinAddress.stateCode));
                            if (_labRecord.patient.nextOfKinAddress.zipcode != null) fields.Add(new formField("patient_nok_zipcode", _labRecord.patient.nextOfKinAddress.zipcode));
                            if (_labRecord.patient.nextOfKinAddress.zip4 != null) fields.Add(new formField("patient_nok_zip4", _labRecord.patient.nextOfKinAddress.zip4));
                            if (_labRecord.patient.nextOfKinAddress.zipPlus4 != null) fields.Add(new formField("patient_nok_zipPlus4", _labRecord.patient.nextOfKinAddress.zipPlus4));
                            if (_labRecord.patient.nextOfKinAddress.countryName != null) fields.Add(new formField("patient_nok_countryName", _labRecord.patient.nextOfKinAddress.countryName));
                            if (_labRecord.patient.nextOfKinAddress.countryISO2 != null) fields.Add(new formField("patient_nok_countryISO2", _labRecord.patient.nextOfKinAddress.countryISO2));
                            if (_labRecord.patient.nextOfKinAddress.countryISO3 != null) fields.Add(new formField("patient_nok_countryISO3", _labRecord.patient.nextOfKinAddress.countryISO3));
                        }

                    // ** birth data **

                        if (_labRecord.patient.birthData != null)
                        {
                            // Place of birth uses the patient_birth_ prefix with the shared city,
                            // county, state, zip and country suffixes, for example
                            // patient_birth_stateAbbr.
                            if (_labRecord.patient.birthData.city != null) fields.Add(new formField("patient_birth_city", _labRecord.patient.birthData.city));
                            if (_labRecord.patient.birthData.countyName != null) fields.Add(new formField("patient_birth_countyName", _labRecord.patient.birthData.countyName));
                            if (_labRecord.patient.birthData.countyCode != null) fields.Add(new formField("patient_birth_countyCode", _labRecord.patient.birthData.countyCode));
                            if (_labRecord.patient.birthData.stateName != null) fields.Add(new formField("patient_birth_stateName", _labRecord.patient.birthData.stateName));
                            if (_labRecord.patient.birthData.stateAbbr != null) fields.Add(new formField("patient_birth_stateAbbr", _labRecord.patient.birthData.stateAbbr));
                            if (_labRecord.patient.birthData.stateCode != null) fields.Add(new formField("patient_birth_stateCode", _labRecord.patient.birthData.stateCode));
                            if (_labRecord.patient.birthData.zipcode != null) fields.Add(new formField("patient_birth_zipcode", _labRecord.patient.birthData.zipcode));
                            if (_labRecord.patient.birthData.zip4 != null) fields.Add(new formField("patient_birth_zip4", _labRecord.patient.birthData.zip4));
                            if (_labRecord.patient.birthData.zipPlus4 != null) fields.Add(new formField("patient_birth_zipPlus4", _labRecord.patient.birthData.zipPlus4));
                            if (_labRecord.patient.birthData.countryName != null) fields.Add(new formField("patient_birth_countryName", _labRecord.patient.birthData.countryName));
                            if (_labRecord.patient.birthData.countryISO2 != null) fields.Add(new formField("patient_birth_countryISO2", _labRecord.patient.birthData.countryISO2));
                            if (_labRecord.patient.birthData.countryISO3 != null) fields.Add(new formField("patient_birth_countryISO3", _labRecord.patient.birthData.countryISO3));
                            // Mother details switch to a patient_mother_ prefix, such as
                            // patient_mother_maidenName. Her date of birth is formatted through
                            // ToJSONString.
                            if (_labRecord.patient.birthData.motherFullName != null) fields.Add(new formField("patient_mother_fullName", _labRecord.patient.birthData.motherFullName));
                            if (_labRecord.patient.birthData.motherMaidenName != null) fields.Add(new formField("patient_mother_maidenName", _labRecord.patient.birthData.motherMaidenName));
                            if (_labRecord.patient.birthData.motherDateOfBirth != null) fields.Add(new formField("patient_mother_dateOfBirth", DorveDor.extensions.ToJSONString(_labRecord.patient.birthData.motherDateOfBirth)));
                            // Plurality and birth order are written as their ToString text under
                            // patient_birth_plurality and patient_birth_order.
                            if (_labRecord.patient.birthData.birthPlurality != null) fields.Add(new formField("patient_birth_plurality", _labRecord.patient.birthData.birthPlurality.ToString()));
                            if (_labRecord.patient.birthData.birthOrder != null) fields.Add(new formField("patient_birth_order", _labRecord.patient.birthData.birthOrder.ToString()));

                            // Custom birthData entries become patient_birthData_<identifier>,
                            // while the fixed birth fields above use patient_birth_. Blank
                            // identifiers or values are skipped.
                            if (_labRecord.patient.birthData.birthData != null)
                            {
                                foreach (formField ff in _labRecord.patient.birthData.birthData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("patient_birthData_" + ff.identifier, ff.value));
                                    }
                                }
                            }
                        }

                    // ** insurance data **

                        if (_labRecord.patient.insurance != null)
                        {
                            // Insurance and every section after it use their own top-level
                            // prefixes (insurance_, employment_, employer_, worksite_,
                            // testResult_) rather than patient_, even though the insurance and
                            // employment data hang off the patient.
                            if (_labRecord.patient.insurance.insuranceName != null) fields.Add(new formField("insurance_name", _labRecord.patient.insurance.insuranceName));

                            // The subscriber name folds into the identifier stem, for example
                            // insurance_subscriberFirstName and insurance_subscriberMiddleInit.
                            // This differs from the separate suffix style used for other names.
                            if (_labRecord.patient.insurance.subscriberName != null)
                            {
                                if (_labRecord.patient.insurance.subscriberName.fullName != null) fields.Add(new formField("insurance_subscriberFullName", _labRecord.patient.insurance.subscriberName.fullName));
                                if (_labRecord.patient.insurance.subscriberName.prefix != null) fields.Add(new formField("insurance_subscriberNamePrefix", _labRecord.patient.insurance.subscriberName.prefix));
                                if (_labRecord.patient.insurance.subscriberName.first != null) fields.Add(new formField("insurance_subscriberFirstName", _labRecord.patient.insurance.subscriberName.first));
                                if (_labRecord.patient.insurance.subscriberName.middle != null) fields.Add(new formField("insurance_subscriberMiddleName", _labRecord.patient.insurance.subscriberName.middle));
                                if (_labRecord.patient.insurance.subscriberName.middleInitial != null) fields.Add(new formField("insurance_subscriberMiddleInit", _labRecord.patient.insurance.subscriberName.middleInitial));
                                if (_labRecord.patient.insurance.subscriberName.last != null) fields.Add(new formField("insurance_subscriberLastName", _labRecord.patient.insurance.subscriberName.last));
                                if (_labRecord.patient.insurance.subscriberName.suffix != null) fields.Add(new formField("insurance_subscriberNameSuffix", _labRecord.patient.insurance.subscriberName.suffix));
                            }

                            // Policy and group numbers and names are copied as stored under
                            // insurance_policyNumber, insurance_policyName, insurance_groupNumber
                            // and insurance_groupName.
                            if (_labRecord.patient.insurance.policyNumber != null) fields.Add(new formField("insurance_policyNumber", _labRecord.patient.insurance.policyNumber));
                            if (_labRecord.patient.insurance.policyName != null) fields.Add(new formField("insurance_policyName", _labRecord.patient.insurance.policyName));
                            if (_labRecord.patient.insurance.groupNumber != null) fields.Add(new formField("insurance_groupNumber", _labRecord.patient.insurance.groupNumber));
                            if (_labRecord.patient.insurance.groupName != null) fields.Add(new formField("insurance_groupName", _labRecord.patient.insurance.groupName));

                            // insuranceData entries become insurance_data_<identifier>. For
                            // example, identifier "planType" with value "HMO" becomes
                            // insurance_data_planType.
                            if (_labRecord.patient.insurance.insuranceData != null)
                            {
                                foreach (formField ff in _labRecord.patient.insurance.insuranceData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("insurance_data_" + ff.identifier, ff.value));
                                    }
                                }
                            }

                            // The insurer's location name and contact become
                            // insurance_locationName and insurance_contactName. Phone, fax, email
                            // and the address lines follow with the insurance_ prefix, for example
                            // insurance_faxNumber.
                            if (_labRecord.patient.insurance.insuranceLocation != null)
                            {
                                if (_labRecord.patient.insurance.insuranceLocation.locationName != null) fields.Add(new formField("insurance_locationName", _labRecord.patient.insurance.insuranceLocation.locationName));

                                if (_labRecord.patient.insurance.insuranceLocation.locationContact != null) fields.Add(new formField("insurance_contactName", _labRecord.patient.insurance.insuranceLocation.locationContact));

                                if (_labRecord.patient.insurance.insuranceLocation.locationPhone != null)
                                {
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.dialPrefix != null) fields.Add(new formField("insurance_phonePrefix", _labRecord.patient.insurance.insuranceLocation.locationPhone.dialPrefix));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.areaCode != null) fields.Add(new formField("insurance_phoneAreaCode", _labRecord.patient.insurance.insuranceLocation.locationPhone.areaCode));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.localNumber != null) fields.Add(new formField("insurance_phoneNumber", _labRecord.patient.insurance.insuranceLocation.locationPhone.localNumber));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.phoneWithAreaCode != null) fields.Add(new formField("insurance_phoneWithAreaCode", _labRecord.patient.insurance.insuranceLocation.locationPhone.phoneWithAreaCode));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.extension != null) fields.Add(new formField("insurance_phoneExtension", _labRecord.patient.insurance.insuranceLocation.locationPhone.extension));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationPhone.notes != null) fields.Add(new formField("insurance_phoneNotes", _labRecord.patient.insurance.insuranceLocation.locationPhone.notes));
                                }

                                if (_labRecord.patient.insurance.insuranceLocation.locationFax != null)
                                {
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.dialPrefix != null) fields.Add(new formField("insurance_faxPrefix", _labRecord.patient.insurance.insuranceLocation.locationFax.dialPrefix));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.areaCode != null) fields.Add(new formField("insurance_faxAreaCode", _labRecord.patient.insurance.insuranceLocation.locationFax.areaCode));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.localNumber != null) fields.Add(new formField("insurance_faxNumber", _labRecord.patient.insurance.insuranceLocation.locationFax.localNumber));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.phoneWithAreaCode != null) fields.Add(new formField("insurance_faxWithAreaCode", _labRecord.patient.insurance.insuranceLocation.locationFax.phoneWithAreaCode));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.extension != null) fields.Add(new formField("insurance_faxExtension", _labRecord.patient.insurance.insuranceLocation.locationFax.extension));
                                    if (_labRecord.patient.insurance.insuranceLocation.locationFax.notes != null) fields.Add(new formField("insurance_faxNotes", _labRecord.patient.insurance.insuranceLocation.locationFax.notes));
                                }

                                if (_labRecord.patient.insurance.insuranceLocation.locationEmail != null) fields.Add(new formField("insurance_email", _labRecord.patient.insurance.insuranceLocation.locationEmail));

                                if (_labRecord.patient.insurance.insuranceLocation.address1 != null) fields.Add(new formField("insurance_address1", _labRecord.patient.insurance.insuranceLocation.address1));
                                if (_labRecord.patient.insurance.insuranceLocation.address2 != null) fields.Add(new formField("insurance_address2", _labRecord.patient.insurance.insuranceLocation.address2));
                                if (_labRecord.patient.insurance.insuranceLocation.address3 != null) fields.Add(new formField("insurance_address3", _labRecord.patient.insurance.insuranceLocation.address3));
                                if (_labRecord.patient.insurance.insuranceLocation.unit != null) fields.Add(new formField("insurance_aptNumber", _labRecord.patient.insurance.insuranceLocation.unit));
                                if (_labRecord.patient.insurance.insuranceLocation.city != null) fields.Add(new formField("insurance_city", _labRecord.patient.insurance.insuranceLocation.city));
                                if (_labRecord.patient.insurance.insuranceLocation.countyName != null) fields.Add(new formField("insurance_countyName", _labRecord.patient.insurance.insuranceLocation.countyName));
                                if (_labRecord.patient.insurance.insuranceLocation.countyCode != null) fields.Add(new formField("insurance_countyCode", _labRecord.patient.insurance.insuranceLocation.countyCode));
                                if (_labRecord.patient.insurance.insuranceLocation.stateName != null) fields.Add(new formField("insurance_stateName", _labRecord.patient.insurance.insuranceLocation.stateName));
                                if (_labRecord.patient.insurance.insuranceLocation.stateAbbr != null) fields.Add(new formField("insurance_stateAbbr", _labRecord.patient.insurance.insuranceLocation.stateAbbr));
                                if (_labRecord.patient.insurance.insuranceLocation.stateCode != null) fields.Add(new formField("insurance_stateCode", _labRecord.patient.insurance.insuranceLocation.stateCode));
                                if (_labRecord.patient.insurance.insuranceLocation.zipcode != null) fields.Add(new formField("insurance_zipcode", _labRecord.patient.insurance.insuranceLocation.zipcode));
                                if (_labRecord.patient.insurance.insuranceLocation.zip4 != null) fields.Add(new formField("insurance_zip4", _labRecord.patient.insurance.insuranceLocation.zip4));
                                if (_labRecord.patient.insurance.insuranceLocation.zipPlus4 != null) fields.Add(new formField("insurance_zipPlus4", _labRecord.patient.insurance.insuranceLocation.zipPlus4));
                                if (_labRecord.patient.insurance.insuranceLocation.countryName != null) fields.Add(new formField("insurance_countryName", _labRecord.patient.insurance.insuranceLocation.countryName));
                                if (_labRecord.patient.insurance.insuranceLocation.countryISO2 != null) fields.Add(new formField("insurance_countryISO2", _labRecord.patient.insurance.insuranceLocation.countryISO2));
                                if (_labRecord.patient.insurance.insuranceLocation.countryISO3 != null) fields.Add(new formField("insurance_countryISO3", _labRecord.patient.insurance.insuranceLocation.countryISO3));
                            }
                            
                        }

                    // ** employment data **

                        if (_labRecord.patient.employment != null)
                        {
                            // The job title and description use employment_. The employer name and
                            // all employer details use employer_, for example employer_name.
                            if (_labRecord.patient.employment.jobTitle != null) fields.Add(new formField("employment_jobTitle", _labRecord.patient.employment.jobTitle));

                            if (_labRecord.patient.employment.jobDescription != null) fields.Add(new formField("employment_jobDescription", _labRecord.patient.employment.jobDescription));

                            if (_labRecord.patient.employment.employerName != null) fields.Add(new formField("employer_name", _labRecord.patient.employment.employerName));

                            // employerData entries become employer_data_<identifier>, with the
                            // shared blank filter.
                            if (_labRecord.patient.employment.employerData != null)
                            {
                                foreach (formField ff in _labRecord.patient.employment.employerData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("employer_data_" + ff.identifier, ff.value));
                                    }
                                }
                            }

                            // The employer location's name and contact become
                            // employer_locationName and employer_contactName. Phone, fax, email
                            // and address lines follow under employer_.
                            if (_labRecord.patient.employment.employerLocation != null)
                            {
                                if (_labRecord.patient.employment.employerLocation.locationName != null) fields.Add(new formField("employer_locationName", _labRecord.patient.employment.employerLocation.locationName));

                                if (_labRecord.patient.employment.employerLocation.locationContact != null) fields.Add(new formField("employer_contactName", _labRecord.patient.employment.employerLocation.locationContact));

                                if (_labRecord.patient.employment.employerLocation.locationPhone != null)
                                {
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.dialPrefix != null) fields.Add(new formField("employer_phonePrefix", _labRecord.patient.employment.employerLocation.locationPhone.dialPrefix));
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.areaCode != null) fields.Add(new formField("employer_phoneAreaCode", _labRecord.patient.employment.employerLocation.locationPhone.areaCode));
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.localNumber != null) fields.Add(new formField("employer_phoneNumber", _labRecord.patient.employment.employerLocation.locationPhone.localNumber));
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.phoneWithAreaCode != null) fields.Add(new formField("employer_phoneWithAreaCode", _labRecord.patient.employment.employerLocation.locationPhone.phoneWithAreaCode));
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.extension != null) fields.Add(new formField("employer_phoneExtension", _labRecord.patient.employment.employerLocation.locationPhone.extension));
                                    if (_labRecord.patient.employment.employerLocation.locationPhone.notes != null) fields.Add(new formField("employer_phoneNotes", _labRecord.patient.employment.employerLocation.locationPhone.notes));
                                }

                                if (_labRecord.patient.employment.employerLocation.locationFax != null)
                                {
                                    if (_labRecord.patient.employment.employerLocation.locationFax.dialPrefix != null) fields.Add(new formField("employer_faxPrefix", _labRecord.patient.employment.employerLocation.locationFax.dialPrefix));
                                    if (_labRecord.patient.employment.employerLocation.locationFax.areaCode != null) fields.Add(new formField("employer_faxAreaCode", _labRecord.patient.employment.employerLocation.locationFax.areaCode));
                                    if (_labRecord.patient.employment.employerLocation.locationFax.localNumber != null) fields.Add(new formField("employer_faxNumber", _labRecord.patient.employment.employerLocation.locationFax.localNumber));
                                    if (_labRecord.patient.employment.employerLocation.locationFax.phoneWithAreaCode != null) fields.Add(new formField("employer_faxWithAreaCode", _labRecord.patient.employment.employerLocation.locationFax.phoneWithAreaCode));
                                    if (_labRecord.patient.employment.employerLocation.locationFax.extension != null) fields.Add(new formField("employer_faxExtension", _labRecord.patient.employment.employerLocation.locationFax.extension));
                                    if (_labRecord.patient.employment.employerLocation.locationFax.notes != null) fields.Add(new formField("employer_faxNotes", _labRecord.patient.employment.employerLocation.locationFax.notes));
                                }

                                if (_labRecord.patient.employment.employerLocation.locationEmail != null) fields.Add(new formField("employer_email", _labRecord.patient.employment.employerLocation.locationEmail));

                                if (_labRecord.patient.employment.employerLocation.address1 != null) fields.Add(new formField("employer_address1", _labRecord.patient.employment.employerLocation.address1));
                                if (_labRecord.patient.employment.employerLocation.address2 != null) fields.Add(new formField("employer_address2", _labRecord.patient.employment.employerLocation.address2));
                                if (_labRecord.patient.employment.employerLocation.address3 != null) fields.Add(new formField("employer_address3", _labRecord.patient.employment.employerLocation.address3));
                                if (_labRecord.patient.employment.employerLocation.unit != null) fields.Add(new formField("employer_aptNumber", _labRecord.patient.employment.employerLocation.unit));
                                if (_labRecord.patient.employment.employerLocation.city != null) fields.Add(new formField("employer_city", _labRecord.patient.employment.employerLocation.city));
                                if (_labRecord.patient.employment.employerLocation.countyName != null) fields.Add(new formField("employer_countyName", _labRecord.patient.employment.employerLocation.countyName));
                                if (_labRecord.patient.employment.employerLocation.countyCode != null) fields.Add(new formField("employer_countyCode", _labRecord.patient.employment.employerLocation.countyCode));
                                if (_labRecord.patient.employment.employerLocation.stateName != null) fields.Add(new formField("employer_stateName", _labRecord.patient.employment.employerLocation.stateName));
                                if (_labRecord.patient.employment.employerLocation.stateAbbr != null) fields.Add(new formField("employer_stateAbbr", _labRecord.patient.employment.employerLocation.stateAbbr));
                                if (_labRecord.patient.employment.employerLocation.stateCode != null) fields.Add(new formField("employer_stateCode", _labRecord.patient.employment.employerLocation.stateCode));
                                if (_labRecord.patient.employment.employerLocation.zipcode != null) fields.Add(new formField("employer_zipcode", _labRecord.patient.employment.employerLocation.zipcode));
                                if (_labRecord.patient.employment.employerLocation.zip4 != null) fields.Add(new formField("employer_zip4", _labRecord.patient.employment.employerLocation.zip4));
                                if (_labRecord.patient.employment.employerLocation.zipPlus4 != null) fields.Add(new formField("employer_zipPlus4", _labRecord.patient.employment.employerLocation.zipPlus4));
                                if (_labRecord.patient.employment.employerLocation.countryName != null) fields.Add(new formField("employer_countryName", _labRecord.patient.employment.employerLocation.countryName));
                                if (_labRecord.patient.employment.employerLocation.countryISO2 != null) fields.Add(new formField("employer_countryISO2", _labRecord.patient.employment.employerLocation.countryISO2));
                                if (_labRecord.patient.employment.employerLocation.countryISO3 != null) fields.Add(new formField("employer_countryISO3", _labRecord.patient.employment.employerLocation.countryISO3));
                            }
                        }

                        // A second, separate check on employment handles the worksite. All
                        // worksite_ fields therefore follow every employer_ field in the output.
                        if (_labRecord.patient.employment != null)
                        {
                            // The worksite location exports its name, contact, phone, fax, email
                            // and address lines under worksite_, for example worksite_city.
                            if (_labRecord.patient.employment.worksiteLocation != null)
                            {
                                if (_labRecord.patient.employment.worksiteLocation.locationName != null) fields.Add(new formField("worksite_locationName", _labRecord.patient.employment.worksiteLocation.locationName));

                                if (_labRecord.patient.employment.worksiteLocation.locationContact != null) fields.Add(new formField("worksite_contactName", _labRecord.patient.employment.worksiteLocation.locationContact));

                                if (_labRecord.patient.employment.worksiteLocation.locationPhone != null)
                                {
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.dialPrefix != null) fields.Add(new formField("worksite_phonePrefix", _labRecord.patient.employment.worksiteLocation.locationPhone.dialPrefix));
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.areaCode != null) fields.Add(new formField("worksite_phoneAreaCode", _labRecord.patient.employment.worksiteLocation.locationPhone.areaCode));
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.localNumber != null) fields.Add(new formField("worksite_phoneNumber", _labRecord.patient.employment.worksiteLocation.locationPhone.localNumber));
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.phoneWithAreaCode != null) fields.Add(new formField("worksite_phoneWithAreaCode", _labRecord.patient.employment.worksiteLocation.locationPhone.phoneWithAreaCode));
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.extension != null) fields.Add(new formField("worksite_phoneExtension", _labRecord.patient.employment.worksiteLocation.locationPhone.extension));
                                    if (_labRecord.patient.employment.worksiteLocation.locationPhone.notes != null) fields.Add(new formField("worksite_phoneNotes", _labRecord.patient.employment.worksiteLocation.locationPhone.notes));
                                }

                                if (_labRecord.patient.employment.worksiteLocation.locationFax != null)
                                {
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.dialPrefix != null) fields.Add(new formField("worksite_faxPrefix", _labRecord.patient.employment.worksiteLocation.locationFax.dialPrefix));
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.areaCode != null) fields.Add(new formField("worksite_faxAreaCode", _labRecord.patient.employment.worksiteLocation.locationFax.areaCode));
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.localNumber != null) fields.Add(new formField("worksite_faxNumber", _labRecord.patient.employment.worksiteLocation.locationFax.localNumber));
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.phoneWithAreaCode != null) fields.Add(new formField("worksite_faxWithAreaCode", _labRecord.patient.employment.worksiteLocation.locationFax.phoneWithAreaCode));
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.extension != null) fields.Add(new formField("worksite_faxExtension", _labRecord.patient.employment.worksiteLocation.locationFax.extension));
                                    if (_labRecord.patient.employment.worksiteLocation.locationFax.notes != null) fields.Add(new formField("worksite_faxNotes", _labRecord.patient.employment.worksiteLocation.locationFax.notes));
                                }

                                if (_labRecord.patient.employment.worksiteLocation.locationEmail != null) fields.Add(new formField("worksite_email", _labRecord.patient.employment.worksiteLocation.locationEmail));

                                if (_labRecord.patient.employment.worksiteLocation.address1 != null) fields.Add(new formField("worksite_address1", _labRecord.patient.employment.worksiteLocation.address1));
                                if (_labRecord.patient.employment.worksiteLocation.address2 != null) fields.Add(new formField("worksite_address2", _labRecord.patient.employment.worksiteLocation.address2));
                                if (_labRecord.patient.employment.worksiteLocation.address3 != null) fields.Add(new formField("worksite_address3", _labRecord.patient.employment.worksiteLocation.address3));
                                if (_labRecord.patient.employment.worksiteLocation.unit != null) fields.Add(new formField("worksite_aptNumber", _labRecord.patient.employment.worksiteLocation.unit));
                                if (_labRecord.patient.employment.worksiteLocation.city != null) fields.Add(new formField("worksite_city", _labRecord.patient.employment.worksiteLocation.city));
                                if (_labRecord.patient.employment.worksiteLocation.countyName != null) fields.Add(new formField("worksite_countyName", _labRecord.patient.employment.worksiteLocation.countyName));
                                if (_labRecord.patient.employment.worksiteLocation.countyCode != null) fields.Add(new formField("worksite_countyCode", _labRecord.patient.employment.worksiteLocation.countyCode));
                                if (_labRecord.patient.employment.worksiteLocation.stateName != null) fields.Add(new formField("worksite_stateName", _labRecord.patient.employment.worksiteLocation.stateName));
                                if (_labRecord.patient.employment.worksiteLocation.stateAbbr != null) fields.Add(new formField("worksite_stateAbbr", _labRecord.patient.employment.worksiteLocation.stateAbbr));
                                if (_labRecord.patient.employment.worksiteLocation.stateCode != null) fields.Add(new formField("worksite_stateCode", _labRecord.patient.employment.worksiteLocation.stateCode));
                                if (_labRecord.patient.employment.worksiteLocation.zipcode != null) fields.Add(new formField("worksite_zipcode", _labRecord.patient.employment.worksiteLocation.zipcode));
                                if (_labRecord.patient.employment.worksiteLocation.zip4 != null) fields.Add(new formField("worksite_zip4", _labRecord.patient.employment.worksiteLocation.zip4));
                                if (_labRecord.patient.employment.worksiteLocation.zipPlus4 != null) fields.Add(new formField("worksite_zipPlus4", _labRecord.patient.employment.worksiteLocation.zipPlus4));
                                if (_labRecord.patient.employment.worksiteLocation.countryName != null) fields.Add(new formField("worksite_countryName", _labRecord.patient.employment.worksiteLocation.countryName));
                                if (_labRecord.patient.employment.worksiteLocation.countryISO2 != null) fields.Add(new formField("worksite_countryISO2", _labRecord.patient.employment.worksiteLocation.countryISO2));
                                if (_labRecord.patient.employment.worksiteLocation.countryISO3 != null) fields.Add(new formField("worksite_countryISO3", _labRecord.patient.employment.worksiteLocation.countryISO3));
                            }
                        }


                    // ** test result data **

                        if (_labRecord.testResult != null)
                        {
                            // Test-result fields follow the specimen's path: collection, specimen
                            // type, receipt and analysis, result, and reporting. Each stage's
                            // custom-data list is placed right after that stage's fixed fields.
                            if (_labRecord.testResult.collectionDate != null) fields.Add(new formField("testResult_collectionDate", DorveDor.extensions.ToJSONString(_labRecord.testResult.collectionDate)));
                            if (_labRecord.testResult.specimenCollectionId != null) fields.Add(new formField("testResult_specimenCollectionId", _labRecord.testResult.specimenCollectionId));

                            // collectionData entries become
                            // testResult_collectionData_<identifier>. For example, identifier
                            // "site" with value "finger" becomes testResult_collectionData_site.
                            if (_labRecord.testResult.collectionData != null)
                            {
                                foreach (formField ff in _labRecord.testResult.collectionData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("testResult_collectionData_" + ff.identifier, ff.value));
                                    }
                                }
                            }

                            // The blood specimen type is copied as stored. Its free-form
                            // specimenData entries follow as testResult_specimenData_<identifier>.
                            if (_labRecord.testResult.bloodSpecimenType != null) fields.Add(new formField("testResult_bloodSpecimenType", _labRecord.testResult.bloodSpecimenType));
                            
                            if (_labRecord.testResult.specimenData != null)
                            {
                                foreach (formField ff in _labRecord.testResult.specimenData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("testResult_specimenData_" + ff.identifier, ff.value));
                                    }
                                }
                            }

                            // receivedDate is exported as testResult_receivedForAnalysisDate, a
                            // name that differs from the property.
                            if (_labRecord.testResult.receivedDate != null) fields.Add(new formField("testResult_receivedForAnalysisDate", DorveDor.extensions.ToJSONString(_labRecord.testResult.receivedDate)));
                            if (_labRecord.testResult.analysisDate != null) fields.Add(new formField("testResult_analysisDate", DorveDor.extensions.ToJSONString(_labRecord.testResult.analysisDate)));
                            if (_labRecord.testResult.specimenAnalysisId != null) fields.Add(new formField("testResult_specimenAnalysisId", _labRecord.testResult.specimenAnalysisId));

                            // analysisData entries become testResult_analysisData_<identifier> and
                            // come before the result value fields.
                            if (_labRecord.testResult.analysisData != null)
                            {
                                foreach (formField ff in _labRecord.testResult.analysisData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("testResult_analysisData_" + ff.identifier, ff.value));
                                    }
                                }
                            }

                            // The below- and above-detection markers, the value and the units are
                            // copied as stored. Nothing here parses resultValue or relates it to
                            // the detection markers.
                            if (_labRecord.testResult.resultBelowDetection != null) fields.Add(new formField("testResult_resultBelowDetection", _labRecord.testResult.resultBelowDetection));
                            if (_labRecord.testResult.resultAboveDetection != null) fields.Add(new formField("testResult_resultAboveDetection", _labRecord.testResult.resultAboveDetection));
                            if (_labRecord.testResult.resultValue != null) fields.Add(new formField("testResult_resultValue", _labRecord.testResult.resultValue));
                            if (_labRecord.testResult.resultUnits != null) fields.Add(new formField("testResult_resultUnits", _labRecord.testResult.resultUnits));
                            if (_labRecord.testResult.reportingDate != null) fields.Add(new formField("testResult_reportingDate", DorveDor.extensions.ToJSONString(_labRecord.testResult.reportingDate)));
                            if (_labRecord.testResult.specimenReportingId != null) fields.Add(new formField("testResult_specimenReportingId", _labRecord.testResult.specimenReportingId));

                            // reportingData entries become testResult_reportingData_<identifier>.
                            // They are the last test-result fields, placed after the reporting
                            // date and id.
                            if (_labRecord.testResult.reportingData != null)
                            {
                                foreach (formField ff in _labRecord.testResult.reportingData)
                                {
                                    if (!String.IsNullOrWhiteSpace(ff.identifier) && !String.IsNullOrWhiteSpace(ff.value))
                                    {
                                        fields.Add(new formField("testResult_reportingData_" + ff.identifier, ff.value));
                                    }
                                }
                            }
                            
                        }

                    // This one flag is shared by every lookup that follows. Once the recorder or
                    // any physician or facility helper raises it, later lookups are skipped and
                    // the whole record is emptied at the end.
                    bool errorState = false;

                    // ** user data **

                        if (include_reporter_details)
                        {
                            // The recorder is looked up only when modifiedBy is non-blank and is
                            // not "system" in any letter case, so "System" and "SYSTEM" are
                            // skipped too. createdBy is never looked up.
                            if (!String.IsNullOrWhiteSpace(_labRecord.modifiedBy) && _labRecord.modifiedBy.ToLower() != "system")
                            {
                                // The recorder role has no session-user fallback. An unknown id
                                // adds nothing and leaves the flag false, while a found user adds
                                // recorder_ fields such as recorder_lastName.
                                List<formField> recordedByUser = getFlatFileUserData(flatFileUserType.labRecord_recorder, _labRecord.modifiedBy, ref errorState);
                                if (recordedByUser.Count > 0)
                                {
                                    fields.AddRange(recordedByUser);
                                }
                            }
                        }

                    // The linked ids are always written, even when
                    // include_physicianFacility_details is false. When details are included and
                    // the lookup finds an entry with a non-null id, the helper adds its own
                    // <prefix>id as well, so carePhysician_id, for example, appears twice with the
                    // same value.
                    if (_labRecord.carePhysicianId != null) fields.Add(new formField("carePhysician_id", _labRecord.carePhysicianId));
                    if (_labRecord.otherPhysicianId != null) fields.Add(new formField("otherPhysician_id", _labRecord.otherPhysicianId));
                    if (_labRecord.collectionFacilityId != null) fields.Add(new formField("collectionFacility_id", _labRecord.collectionFacilityId));
                    if (_labRecord.analysisFacilityId != null) fields.Add(new formField("analysisFacility_id", _labRecord.analysisFacilityId));
                    if (_labRecord.reportingFacilityId != null) fields.Add(new formField("reportingFacility_id", _labRecord.reportingFacilityId));
                    if (_labRecord.otherFacilityId != null) fields.Add(new formField("otherFacility_id", _labRecord.otherFacilityId));

                    // Lookups run in a fixed order: care physician, other physician, then the
                    // collection, analysis, reporting and other facilities. Each is skipped for a
                    // blank id or once the flag is set. A throw in the collection facility lookup
                    // therefore also skips the analysis, reporting and other facility lookups.
                    if (include_physicianFacility_details)
                    {
                        if (!String.IsNullOrWhiteSpace(_labRecord.carePhysicianId) && !errorState)
                        {
                            // An id that matches no entry is not an error. It returns an empty
                            // list, nothing is merged, and the remaining lookups still run.
                            List<formField> carePhysician = getFlatFilePhysicianData(physicianFacilityType.CarePhysician, _labRecord.carePhysicianId, ref errorState);
                            if (carePhysician.Count > 0)
                            {
                                fields.AddRange(carePhysician);
                            }
                        }

                        if (!String.IsNullOrWhiteSpace(_labRecord.otherPhysicianId) && !errorState)
                        {
                            List<formField> otherPhysician = getFlatFilePhysicianData(physicianFacilityType.OtherPhysician, _labRecord.otherPhysicianId, ref errorState);
                            if (otherPhysician.Count > 0)
                            {
                                fields.AddRange(otherPhysician);
                            }
                        }
                        
                        if (!String.IsNullOrWhiteSpace(_labRecord.collectionFacilityId) && !errorState)
                        {
                            List<formField> collectionFacility = getFlatFilePhysicianData(physicianFacilityType.CollectionFacility, _labRecord.collectionFacilityId, ref errorState);
                            if (collectionFacility.Count > 0)
                            {
                                fields.AddRange(collectionFacility);
                            }
                        }
                        
                        if (!String.IsNullOrWhiteSpace(_labRecord.analysisFacilityId) && !errorState)
                        {
                            List<formField> analysisFacility = getFlatFilePhysicianData(physicianFacilityType.AnalysisFacility, _labRecord.analysisFacilityId, ref errorState);
                            if (analysisFacility.Count > 0)
                            {
                                fields.AddRange(analysisFacility);
                            }
                        }

                        if (!String.IsNullOrWhiteSpace(_labRecord.reportingFacilityId) && !errorState)
                        {
                            List<formField> reportingFacility = getFlatFilePhysicianData(physicianFacilityType.ReportingFacility, _labRecord.reportingFacilityId, ref errorState);
                            if (reportingFacility.Count > 0)
                            {
                                fields.AddRange(reportingFacility);
                            }
                        }
                        
                        if (!String.IsNullOrWhiteSpace(_labRecord.otherFacilityId) && !errorState)
                        {
                            List<formField> otherFacility = getFlatFilePhysicianData(physicianFacilityType.OtherFacility, _labRecord.otherFacilityId, ref errorState);
                            if (otherFacility.Count > 0)
                            {
                                fields.AddRange(otherFacility);
                            }
                        }
                    }

                    // Any lookup failure discards the entire record, not just the failing part.
                    // The helper has already logged the cause, so a null exception is passed here.
                    // flatFileRecordSet then counts this record as failed.
                    if (errorState)
                    {
                        fields = new List<formField>();
                        DorveDor.logging.log_exception("models.flatFileLabRecord(labRecord) : Lookup functions for data entry user and physicianFacilities returned error state.", null);
                    }
                }
                catch (Exception ex)
                {
                    // Every other throw in this constructor, such as one from a null patient, is
                    // handled the same way: an empty list and a log entry that carries the
                    // exception.
                    fields = new List<formField>();
                    DorveDor.logging.log_exception("models.flatFileLabRecord(labRecord) : Constructor failed to parse properties.", ex);
                }
            }
        }
    
    }
}
