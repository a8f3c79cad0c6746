/*
 * Copies values between flat-file lab records and the nested lab record model, keyed by lowercase,
 * underscore-separated identifiers such as "patient_mail_city". The reader does a case-insensitive
 * lookup in a flat record's field list. The two writers split an identifier into a prefix that
 * picks the target object and a remainder that picks the property. They create any missing nested
 * object (address, phone, name, insurance, employment, birth data) just before writing into it.
 * Prefixes ending in "data_" route the value into a generic formField list through that
 * container's *_insertUpdate helper rather than into a named property. Identifiers that match no
 * case are ignored, and any exception is logged and swallowed instead of being passed to the
 * caller.
 */
using models;
using static models.flatFileRecordData;
using System;
using System.Collections.Generic;
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.POIFS;
using NPOI.XSSF.UserModel;
using OfficeOpenXml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace DorveDor {
	/// <summary>
	/// Static extension class with no fields. Its three methods share no state and can be called in
	/// any order; each one only reads or mutates the record it is given.
	/// </summary>
	public static class recordData_extensions
	{

		/// <summary>
		/// Returns the value of the first field whose identifier equals the given one, ignoring
		/// case, or String.Empty when no field matches. For example, "Patient_LastName" finds a
		/// field stored as "patient_lastname". Unlike the setters, this method has no try/catch, so
		/// exceptions raised here reach the caller.
		/// </summary>
		public static string getValue_byIdentifier(this flatFileLabRecord _ff_labRecord, String identifier)
		{
			// Both sides are lowercased inside the predicate, so the comparison ignores case.
			// List.Find stops at the first match, which means a duplicate identifier later in the
			// list is never returned.
			formField _value = _ff_labRecord.fields.Find(x => x.identifier.ToLower() == identifier.ToLower());
			// The stored value goes through the ParseToString extension before it is returned, so
			// the caller gets a string whatever the field's value type is.
			if (_value != null)
				return _value.value.ParseToString();

			// A missing field and a field whose value converts to an empty string look the same to
			// the caller.
			return String.Empty;
		}

		/// <summary>
		/// Writes a nullable date into the record. Seven fixed identifiers map to dedicated date
		/// properties. Any other identifier of three or more parts is stored as JSON in one of the
		/// generic formField lists, chosen by its first two parts. A null date is passed through
		/// unchanged, so it clears a fixed property rather than being skipped.
		/// </summary>
		public static void setValue_byIdentifier(this labRecord _labRecord, string identifier, Nullable<DateTime> nullableDateTimeValue)
		{
			try
			{
				// This overload trims before lowercasing, so " TestResult_AnalysisDate " still
				// matches "testresult_analysisdate". The string overload below lowercases but does
				// not trim.
				identifier = identifier.Trim().ToLower();
				// The fixed identifiers are checked first and each returns immediately. Only
				// identifiers that match none of them reach the prefix-splitting logic in the
				// default branch.
				switch (identifier)
				{
					case "patient_dateofbirth":
						// Assumes patient is already set. Only the nested birthData object is
						// created on demand in this method, so a null patient raises an exception
						// that the catch below logs.
						_labRecord.patient.dateOfBirth = nullableDateTimeValue;
						return;
					case "patient_followupdate":
						_labRecord.patient.followUpDate = nullableDateTimeValue;
						return;
					// This is the only fixed date that lives in a nested object, so birthData is
					// created first if it is absent. Its other contents are left as they are.
					case "patient_mother_dateofbirth":
						if (_labRecord.patient.birthData == null)
							_labRecord.patient.birthData = new birthRecord();
						_labRecord.patient.birthData.motherDateOfBirth = nullableDateTimeValue;
						return;
					// testResult is never created here. The four test dates require the caller to
					// supply a record whose testResult already exists.
					case "testresult_collectiondate":
						_labRecord.testResult.collectionDate = nullableDateTimeValue;
						return;
					case "testresult_receivedforanalysisdate":
						_labRecord.testResult.receivedDate = nullableDateTimeValue;
						return;
					case "testresult_analysisdate":
						_labRecord.testResult.analysisDate = nullableDateTimeValue;
						return;
					case "testresult_reportingdate":
						_labRecord.testResult.reportingDate = nullableDateTimeValue;
						return;
					// Handles identifiers that address an entry in a formField list instead of a
					// named date property.
					default:
						string[] identifierParts = { };
						// RemoveEmptyEntries drops empty pieces, so leading, trailing or doubled
						// underscores do not produce blank parts.
						identifierParts = identifier.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
						// Two or fewer parts cannot carry both a list prefix and a field name.
						// Such identifiers fall through to the break below and nothing is written.
						if (identifierParts.Length > 2)
						{
							// Rebuilds the prefix from the first two parts. For example,
							// "testresult_collectiondata_drawtime" splits into three parts, giving
							// the prefix "testresult_collectiondata_" and the remainder
							// "drawtime".
							string identifierPrefix = identifierParts[0] + "_" + identifierParts[1] + "_";
							// String.Replace removes every occurrence of the prefix text, not only
							// the leading one. Whatever remains, including any further
							// underscores, becomes the key inside the list.
							string realIdentifier = identifier.Replace(identifierPrefix, "");

							// The date is serialized once, before the switch, with the
							// ToJSONString extension. Every list branch below therefore stores the
							// same JSON text.
							string json = nullableDateTimeValue.ToJSONString();
							// Only the nine list prefixes below are recognized. Any other two-part
							// prefix leaves the switch without writing anything, and the method
							// still returns.
							switch (identifierPrefix)
							{
								// For each list target, the parent object and then its list are
								// created if missing, so the insertUpdate helper is always called
								// on a record that has both.
								case "patient_heritagedata_":
									if (_labRecord.patient.heritage == null)
										_labRecord.patient.heritage = new raceEthnicity();
									if (_labRecord.patient.heritage.raceEthnicityData == null)
										_labRecord.patient.heritage.raceEthnicityData = new List<formField>();
									_labRecord.patient.heritage.raceEthnicityData_insertUpdate(realIdentifier, json);
									break;
								// careData hangs directly off patient, so only the list itself
								// needs creating here.
								case "patient_caredata_":
									if (_labRecord.patient.careData == null)
										_labRecord.patient.careData = new List<formField>();
									_labRecord.patient.careData_insertUpdate(realIdentifier, json);
									break;
								// birthData is shared with the fixed "patient_mother_dateofbirth"
								// case and with the string overload's birth and mother fields, so
								// all of them write into the same birthRecord.
								case "patient_birthdata_":
									if (_labRecord.patient.birthData == null)
										_labRecord.patient.birthData = new birthRecord();
									if (_labRecord.patient.birthData.birthData == null)
										_labRecord.patient.birthData.birthData = new List<formField>();
									_labRecord.patient.birthData.birthData_insertUpdate(realIdentifier, json);
									break;
								// The top-level part here is "insurance", not "patient", even
								// though the target lives under patient.insurance. The string
								// overload uses the same spelling.
								case "insurance_data_":
									if (_labRecord.patient.insurance == null)
										_labRecord.patient.insurance = new insuranceCoverage();
									if (_labRecord.patient.insurance.insuranceData == null)
										_labRecord.patient.insurance.insuranceData = new List<formField>();
									_labRecord.patient.insurance.insuranceData_insertUpdate(realIdentifier, json);
									break;
								// The "employer_data_" list is stored on the patient's employment
								// object, which is created first if missing.
								case "employer_data_":
									if (_labRecord.patient.employment == null)
										_labRecord.patient.employment = new employmentData();
									if (_labRecord.patient.employment.employerData == null)
										_labRecord.patient.employment.employerData = new List<formField>();
									_labRecord.patient.employment.employerData_insertUpdate(realIdentifier, json);
									break;
								// The four test-result lists sit directly on testResult. Each list
								// is created on demand, but testResult itself must already exist.
								case "testresult_collectiondata_":
									if (_labRecord.testResult.collectionData == null)
										_labRecord.testResult.collectionData = new List<formField>();
									_labRecord.testResult.collectionData_insertUpdate(realIdentifier, json);
									break;
								case "testresult_specimendata_":
									if (_labRecord.testResult.specimenData == null)
										_labRecord.testResult.specimenData = new List<formField>();
									_labRecord.testResult.specimenData_insertUpdate(realIdentifier, json);
									break;
								case "testresult_analysisdata_":
									if (_labRecord.testResult.analysisData == null)
										_labRecord.testResult.analysisData = new List<formField>();
									_labRecord.testResult.analysisData_insertUpdate(realIdentifier, json);
									break;
								case "testresult_reportingdata_":
									if (_labRecord.testResult.reportingData == null)
										_labRecord.testResult.reportingData = new List<formField>();
									_labRecord.testResult.reportingData_insertUpdate(realIdentifier, json);
									break;
							}
							// Returns whether or not a list prefix matched, so unmatched
							// three-part identifiers are dropped silently.
							return;
						}
						// Reached only for identifiers of one or two parts that matched none of
						// the fixed date cases. No field is changed.
						break;
				}

			}
			catch (Exception _e)
			{
				// Every failure, including a null identifier or a null patient or testResult, is
				// logged with the exception and then swallowed. The caller cannot tell a failed
				// write from a successful one.
				DorveDor.logging.log_exception("recordData_extensions.setValue_byIdentifier() : Failure to update labRecord with Nullable DateTime value.", _e);
			}
		}

		/// <summary>
		/// Writes a string value into the record. First the six top-level id fields are tried.
		/// After that, the first part of the identifier selects a section (patient, insurance,
		/// employment, employer, worksite, test result), and for three-part identifiers the second
		/// part selects a subsection. Missing nested objects are created before the final property
		/// assignment. Unrecognized identifiers are ignored.
		/// </summary>
		public static void setValue_byIdentifier(this labRecord _labRecord, string identifier, string stringValue)
		{
			try
			{
				// Shared flag that each section reuses while deciding which nested object to
				// prepare. Once set, it stops later preparation checks in the same section from
				// creating objects the field does not need.
				bool dataDone = false;
				// Lowercases but does not trim, so surrounding spaces cause no match. The result
				// is passed through ParseToString before it is used.
				identifier = identifier.ToLower().ParseToString();
				// These ids are single properties on the record itself. They are matched by the
				// whole identifier and return before any splitting happens.
				switch (identifier)
				{
					case "carephysician_id":
						_labRecord.carePhysicianId = stringValue;
						return;
					case "otherphysician_id":
						_labRecord.otherPhysicianId = stringValue;
						return;
					case "collectionfacility_id":
						_labRecord.collectionFacilityId = stringValue;
						return;
					case "analysisfacility_id":
						_labRecord.analysisFacilityId = stringValue;
						return;
					case "reportingfacility_id":
						_labRecord.reportingFacilityId = stringValue;
						return;
					case "otherfacility_id":
						_labRecord.otherFacilityId = stringValue;
						return;
				}

				string identifierPrefix = String.Empty;
				string identifierSecondaryPrefix = String.Empty;
				string realIdentifier = String.Empty;
				string[] identifierParts = { };
				// Splits on underscores and drops empty pieces. An empty identifier, or one made
				// only of underscores, leaves no parts, so the next line throws and the catch logs
				// the failure.
				identifierParts = identifier.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
				// The primary prefix is always the first part plus an underscore, for example
				// "insurance_" for "insurance_policynumber".
				identifierPrefix = identifierParts[0] + "_";
				// Three or more parts mean the second part names a subsection. The remainder is
				// then taken after both parts instead of after the first one.
				if (identifierParts.Length > 2)
				{
					// For example, "patient_nok_firstname" gives the secondary prefix
					// "patient_nok_" and the remainder "firstname".
					identifierSecondaryPrefix = identifierPrefix + identifierParts[1] + "_";
					realIdentifier = identifier.Replace(identifierSecondaryPrefix, "");
				}
				else
				{
					// Two-part identifiers keep identifierSecondaryPrefix empty. For example,
					// "patient_gender" yields the remainder "gender" and is handled by the patient
					// default branch. A one-part identifier such as "patient" contains no
					// "patient_" text, so the remainder is the whole word.
					realIdentifier = identifier.Replace(identifierPrefix, "");
				}
				// Sections are chosen by primary prefix only. Within a section, the secondary
				// prefix decides whether a subsection or the section's plain fields apply.
				switch (identifierPrefix)
				{
					// The patient section splits further by secondary prefix. An empty or
					// unrecognized secondary prefix falls to the default branch, which handles the
					// patient's own fields, name, heritage and physical address.
					case "patient_":
						switch (identifierSecondaryPrefix)
						{
							// Heritage list entries are created on demand, the same way as in the
							// date overload, and receive the raw string.
							case "patient_heritagedata_":
								if (_labRecord.patient.heritage == null)
									_labRecord.patient.heritage = new raceEthnicity();
								if (_labRecord.patient.heritage.raceEthnicityData == null)
									_labRecord.patient.heritage.raceEthnicityData = new List<formField>();
								_labRecord.patient.heritage.raceEthnicityData_insertUpdate(realIdentifier, stringValue);
								break;
							// The mailing address accepts a contact name, phone parts and address
							// fields. It has no case for fax, email or location name, so those
							// remainders create the address and write nothing.
							case "patient_mail_":
								if (_labRecord.patient.mailingAddress == null)
									_labRecord.patient.mailingAddress = new location();
								// The phone object is created for any remainder starting with
								// "phone", and every phone case below starts that way. This
								// prevents a null reference when the switch assigns a phone part.
								if (realIdentifier.StartsWith("phone") && _labRecord.patient.mailingAddress.locationPhone == null)
									_labRecord.patient.mailingAddress.locationPhone = new phoneNumber();
								// The remainder is matched exactly. For example,
								// "patient_mail_zipplus4" sets zipPlus4, while "patient_mail_zip"
								// matches nothing.
								switch (realIdentifier)
								{
									case "contactname":
										_labRecord.patient.mailingAddress.locationContact = stringValue;
										break;
									case "phoneprefix":
										_labRecord.patient.mailingAddress.locationPhone.dialPrefix = stringValue;
										break;
									case "phoneareacode":
										_labRecord.patient.mailingAddress.locationPhone.areaCode = stringValue;
										break;
									case "phonenumber":
										_labRecord.patient.mailingAddress.locationPhone.localNumber = stringValue;
										break;
									case "phonewithareacode":
										_labRecord.patient.mailingAddress.locationPhone.phoneWithAreaCode = stringValue;
										break;
									case "phoneextension":
										_labRecord.patient.mailingAddress.locationPhone.extension = stringValue;
										break;
									case "phonenotes":
										_labRecord.patient.mailingAddress.locationPhone.notes = stringValue;
										break;
									case "address1":
										_labRecord.patient.mailingAddress.address1 = stringValue;
										break;
									case "address2":
										_labRecord.patient.mailingAddress.address2 = stringValue;
										break;
									case "address3":
										_labRecord.patient.mailingAddress.address3 = stringValue;
										break;
									case "aptnumber":
										_labRecord.patient.mailingAddress.unit = stringValue;
										break;
									case "city":
										_labRecord.patient.mailingAddress.city = stringValue;
										break;
									case "countyname":
										_labRecord.patient.mailingAddress.countyName = stringValue;
										break;
									case "countycode":
										_labRecord.patient.mailingAddress.countyCode = stringValue;
										break;
									case "statename":
										_labRecord.patient.mailingAddress.stateName = stringValue;
										break;
									case "stateabbr":
										_labRecord.patient.mailingAddress.stateAbbr = stringValue;
										break;
									case "statecode":
										_labRecord.patient.mailingAddress.stateCode = stringValue;
										break;
									case "zipcode":
										_labRecord.patient.mailingAddress.zipcode = stringValue;
										break;
									case "zip4":
										_labRecord.patient.mailingAddress.zip4 = stringValue;
										break;
									case "zipplus4":
										_labRecord.patient.mailingAddress.zipPlus4 = stringValue;
										break;
									case "countryname":
										_labRecord.patient.mailingAddress.countryName = stringValue;
										break;
									case "countryiso2":
										_labRecord.patient.mailingAddress.countryISO2 = stringValue;
										break;
									case "countryiso3":
										_labRecord.patient.mailingAddress.countryISO3 = stringValue;
										break;

								}
								break;
							// careData is a generic list, so any remainder is accepted as a key
							// and passed to the insertUpdate helper together with the string.
							case "patient_caredata_":
								if (_labRecord.patient.careData == null)
									_labRecord.patient.careData = new List<formField>();
								_labRecord.patient.careData_insertUpdate(realIdentifier, stringValue);
								break;
							// Next-of-kin fields are spread over three places. Type and
							// relationship live on patient, contact details live in
							// nextOfKinContact, and address details live in nextOfKinAddress. The
							// chained checks create only the objects the remainder needs before
							// the switch writes into them.
							case "patient_nok_":
								dataDone = false;
								// Type and relationship are plain properties on patient, so no
								// nested object is prepared for them.
								if (realIdentifier == "type" || realIdentifier == "relationship")
								{
									dataDone = true;
								}
								else if (realIdentifier == "title" || realIdentifier == "email")
								{
									if (_labRecord.patient.nextOfKinContact == null)
										_labRecord.patient.nextOfKinContact = new contact();
									dataDone = true;
								}
								if (!dataDone)
								{
									// The next-of-kin full name uses the key "personname", while
									// the patient's own full name below uses "fullname".
									if (realIdentifier == "personname" || realIdentifier == "nameprefix" || realIdentifier == "firstname" || realIdentifier == "middlename" || realIdentifier == "middleinit" || realIdentifier == "lastname" || realIdentifier == "namesuffix")
									{
										if (_labRecord.patient.nextOfKinContact == null)
											_labRecord.patient.nextOfKinContact = new contact();
										if (_labRecord.patient.nextOfKinContact.name == null)
											_labRecord.patient.nextOfKinContact.name = new personName();
										dataDone = true;
									}
								}
								if (!dataDone)
								{
									// Phone parts need both the contact and its phone object.
									// Setting dataDone keeps the later fax and address checks from
									// running.
									if (realIdentifier == "phoneprefix" || realIdentifier == "phoneareacode" || realIdentifier == "phonenumber" || realIdentifier == "phonewithareacode" || realIdentifier == "phoneextension" || realIdentifier == "phonenotes")
									{
										dataDone = true;
										if (_labRecord.patient.nextOfKinContact == null)
											_labRecord.patient.nextOfKinContact = new contact();
										if (_labRecord.patient.nextOfKinContact.phone == null)
											_labRecord.patient.nextOfKinContact.phone = new phoneNumber();
										dataDone = true;
									}
								}
								if (!dataDone)
								{
									// Fax parts use a separate phoneNumber object on the same
									// contact.
									if (realIdentifier == "faxprefix" || realIdentifier == "faxareacode" || realIdentifier == "faxnumber" || realIdentifier == "faxwithareacode" || realIdentifier == "faxextension" || realIdentifier == "faxnotes")
									{
										if (_labRecord.patient.nextOfKinContact == null)
											_labRecord.patient.nextOfKinContact = new contact();
										if (_labRecord.patient.nextOfKinContact.fax == null)
											_labRecord.patient.nextOfKinContact.fax = new phoneNumber();
										dataDone = true;
									}
								}
								// Any remainder not claimed above creates nextOfKinAddress,
								// including remainders that no case below uses. For example,
								// "patient_nok_city" creates the address and then sets city.
								if (!dataDone)
								{
									if (_labRecord.patient.nextOfKinAddress == null)
										_labRecord.patient.nextOfKinAddress = new location();
								}


								// Every case here relies on the object prepared above. If a case
								// is added without a matching preparation rule, its target may be
								// null, and the resulting exception is logged and swallowed.
								switch (realIdentifier)
								{
									case "type":
										_labRecord.patient.nextOfKinType = stringValue;
										break;
									case "relationship":
										_labRecord.patient.nextOfKinRelationship = stringValue;
										break;
									// Writes to name, which the name-field check above guarantees
									// exists.
									case "personname":
										_labRecord.patient.nextOfKinContact.name.fullName = stringValue;
										break;
									case "nameprefix":
										_labRecord.patient.nextOfKinContact.name.prefix = stringValue;
										break;
									case "firstname":
										_labRecord.patient.nextOfKinContact.name.first = stringValue;
										break;
									case "middlename":
										_labRecord.patient.nextOfKinContact.name.middle = stringValue;
										break;
									case "middleinit":
										_labRecord.patient.nextOfKinContact.name.middleInitial = stringValue;
										break;
									case "lastname":
										_labRecord.patient.nextOfKinContact.name.last = stringValue;
										break;
									case "namesuffix":
										_labRecord.patient.nextOfKinContact.name.suffix = stringValue;
										break;
									case "title":
										_labRecord.patient.nextOfKinContact.title = stringValue;
										break;
									case "phoneprefix":
										_labRecord.patient.nextOfKinContact.phone.dialPrefix = stringValue;
										break;
									case "phoneareacode":
										_labRecord.patient.nextOfKinContact.phone.areaCode = stringValue;
										break;
									case "phonenumber":
										_labRecord.patient.nextOfKinContact.phone.localNumber = stringValue;
										break;
									case "phonewithareacode":
										_labRecord.patient.nextOfKinContact.phone.phoneWithAreaCode = stringValue;
										break;
									case "phoneextension":
										_labRecord.patient.nextOfKinContact.phone.extension = stringValue;
										break;
									case "phonenotes":
										_labRecord.patient.nextOfKinContact.phone.notes = stringValue;
										break;
									case "faxprefix":
										_labRecord.patient.nextOfKinContact.fax.dialPrefix = stringValue;
										break;
									case "faxareacode":
										_labRecord.patient.nextOfKinContact.fax.areaCode = stringValue;
										break;
									case "faxnumber":
										_labRecord.patient.nextOfKinContact.fax.localNumber = stringValue;
										break;
									case "faxwithareacode":
										_labRecord.patient.nextOfKinContact.fax.phoneWithAreaCode = stringValue;
										break;
									case "faxextension":
										_labRecord.patient.nextOfKinContact.fax.extension = stringValue;
										break;
									case "faxnotes":
										_labRecord.patient.nextOfKinContact.fax.notes = stringValue;
										break;
									case "email":
										_labRecord.patient.nextOfKinContact.email = stringValue;
										break;
									// The address fields from here down write to nextOfKinAddress,
									// which the fallback step created for every remainder not
									// claimed by the earlier checks.
									case "locationname":
										_labRecord.patient.nextOfKinAddress.locationName = stringValue;
										break;
									case "address1":
										_labRecord.patient.nextOfKinAddress.address1 = stringValue;
										break;
									case "address2":
										_labRecord.patient.nextOfKinAddress.address2 = stringValue;
										break;
									case "address3":
										_labRecord.patient.nextOfKinAddress.address3 = stringValue;
										break;
									case "aptnumber":
										_labRecord.patient.nextOfKinAddress.unit = stringValue;
										break;
									case "city":
										_labRecord.patient.nextOfKinAddress.city = stringValue;
										break;
									case "countyname":
										_labRecord.patient.nextOfKinAddress.countyName = stringValue;
										break;
									case "countycode":
										_labRecord.patient.nextOfKinAddress.countyCode = stringValue;
										break;
									case "statename":
										_labRecord.patient.nextOfKinAddress.stateName = stringValue;
										break;
									case "stateabbr":
										_labRecord.patient.nextOfKinAddress.stateAbbr = stringValue;
										break;
									case "statecode":
										_labRecord.patient.nextOfKinAddress.stateCode = stringValue;
										break;
									case "zipcode":
										_labRecord.patient.nextOfKinAddress.zipcode = stringValue;
										break;
									case "zip4":
										_labRecord.patient.nextOfKinAddress.zip4 = stringValue;
										break;
									case "zipplus4":
										_labRecord.patient.nextOfKinAddress.zipPlus4 = stringValue;
										break;
									case "countryname":
										_labRecord.patient.nextOfKinAddress.countryName = stringValue;
										break;
									case "countryiso2":
										_labRecord.patient.nextOfKinAddress.countryISO2 = stringValue;
										break;
									case "countryiso3":
										_labRecord.patient.nextOfKinAddress.countryISO3 = stringValue;
										break;
								}
								break;
							// Place-of-birth and plurality fields live directly on birthRecord,
							// which is created on demand and shared with the mother fields and the
							// birth data list.
							case "patient_birth_":
								if (_labRecord.patient.birthData == null)
									_labRecord.patient.birthData = new birthRecord();
								switch (realIdentifier)
								{
									case "city":
										_labRecord.patient.birthData.city = stringValue;
										break;
									case "countyname":
										_labRecord.patient.birthData.countyName = stringValue;
										break;
									case "countycode":
										_labRecord.patient.birthData.countyCode = stringValue;
										break;
									case "statename":
										_labRecord.patient.birthData.stateName = stringValue;
										break;
									case "stateabbr":
										_labRecord.patient.birthData.stateAbbr = stringValue;
										break;
									case "statecode":
										_labRecord.patient.birthData.stateCode = stringValue;
										break;
									case "countryname":
										_labRecord.patient.birthData.countryName = stringValue;
										break;
									case "countryiso2":
										_labRecord.patient.birthData.countryISO2 = stringValue;
										break;
									case "countryiso3":
										_labRecord.patient.birthData.countryISO3 = stringValue;
										break;
									// Plurality and order are stored as strings, exactly as
									// received.
									case "plurality":
										_labRecord.patient.birthData.birthPlurality = stringValue;
										break;
									case "order":
										_labRecord.patient.birthData.birthOrder = stringValue;
										break;
								}
								break;
							// The mother's names are stored on the patient's birthRecord, not on a
							// separate object. Her birth date is set only through the date
							// overload.
							case "patient_mother_":
								if (_labRecord.patient.birthData == null)
									_labRecord.patient.birthData = new birthRecord();
								switch (realIdentifier)
								{
									case "fullname":
										_labRecord.patient.birthData.motherFullName = stringValue;
										break;
									case "maidenname":
										_labRecord.patient.birthData.motherMaidenName = stringValue;
										break;
								}
								break;
							// A generic list under birthData. Both the record and the list are
							// created before the helper is called.
							case "patient_birthdata_":
								if (_labRecord.patient.birthData == null)
									_labRecord.patient.birthData = new birthRecord();
								if (_labRecord.patient.birthData.birthData == null)
									_labRecord.patient.birthData.birthData = new List<formField>();
								_labRecord.patient.birthData.birthData_insertUpdate(realIdentifier, stringValue);
								break;
							// Handles two-part "patient_" identifiers and three-part ones whose
							// subsection is unrecognized. The same chain of dataDone checks picks
							// the object to prepare before the assignment switch.
							default:
								dataDone = false;
								// These fields are plain properties on patient and need no nested
								// object.
								if (realIdentifier == "id" || realIdentifier == "socsecnumber" || realIdentifier == "hasmedicaid" || realIdentifier == "medicaidnumber" || realIdentifier == "followupisscheduled")
								{
									dataDone = true;
								}
								if (!dataDone)
								{
									// The patient name object is created only for name fields,
									// with "fullname" as the full-name key.
									if (realIdentifier == "fullname" || realIdentifier == "nameprefix" || realIdentifier == "firstname" || realIdentifier == "middlename" || realIdentifier == "middleinit" || realIdentifier == "lastname" || realIdentifier == "namesuffix")
									{
										if (_labRecord.patient.name == null)
											_labRecord.patient.name = new personName();
										dataDone = true;
									}
								}
								if (!dataDone)
								{
									// Race, national origin, ethnicity and language go to the
									// heritage object, not to its raceEthnicityData list.
									if (realIdentifier == "race" || realIdentifier == "raceother" || realIdentifier == "nationalorigin" || realIdentifier == "nationaloriginother" || realIdentifier == "ishispanic" || realIdentifier == "ethnicity" || realIdentifier == "ethnicityother" || realIdentifier == "language" || realIdentifier == "languageother")
									{
										if (_labRecord.patient.heritage == null)
											_labRecord.patient.heritage = new raceEthnicity();
										dataDone = true;
									}
								}
								// Every remainder still unclaimed creates physicalAddress. That
								// includes "gender" and any unknown key, so writing gender also
								// leaves an empty physical address on the patient.
								if (!dataDone)
								{
									if (_labRecord.patient.physicalAddress == null)
										_labRecord.patient.physicalAddress = new location();
									// Phone parts also need the address's phone object. Because
									// physicalAddress is created just above, it already exists at
									// this point.
									if (realIdentifier == "phoneprefix" || realIdentifier == "phoneareacode" || realIdentifier == "phonenumber" || realIdentifier == "phonewithareacode" || realIdentifier == "phoneextension" || realIdentifier == "phonenotes")
									{
										if (_labRecord.patient.physicalAddress.locationPhone == null)
											_labRecord.patient.physicalAddress.locationPhone = new phoneNumber();
										dataDone = true;
									}
								}
								if (!dataDone)
								{
									// The fax check can rely on physicalAddress, since every path
									// that reaches it ran the address step first.
									if (realIdentifier == "faxprefix" || realIdentifier == "faxareacode" || realIdentifier == "faxnumber" || realIdentifier == "faxwithareacode" || realIdentifier == "faxextension" || realIdentifier == "faxnotes")
									{
										if (_labRecord.patient.physicalAddress.locationFax == null)
											_labRecord.patient.physicalAddress.locationFax = new phoneNumber();
										dataDone = true;
									}
								}
								// The final assignment switch. Remainders with no case here end
								// after whatever objects were prepared above have been created.
								switch (realIdentifier)
								{
									case "id":
										_labRecord.patient.id = stringValue;
										break;
									case "fullname":
										_labRecord.patient.name.fullName = stringValue;
										break;
									case "nameprefix":
										_labRecord.patient.name.prefix = stringValue;
										break;
									case "firstname":
										_labRecord.patient.name.first = stringValue;
										break;
									case "middlename":
										_labRecord.patient.name.middle = stringValue;
										break;
									case "middleinit":
										_labRecord.patient.name.middleInitial = stringValue;
										break;
									case "lastname":
										_labRecord.patient.name.last = stringValue;
										break;
									case "namesuffix":
										_labRecord.patient.name.suffix = stringValue;
										break;
									// Gender has no preparation rule of its own, so it runs
									// through the address step described above before it is
									// assigned.
									case "gender":
										_labRecord.patient.gender = stringValue;
										break;
									case "race":
										_labRecord.patient.heritage.race = stringValue;
										break;
									case "raceother":
										_labRecord.patient.heritage.raceOther = stringValue;
										break;
									case "nationalorigin":
										_labRecord.patient.heritage.nationalOrigin = stringValue;
										break;
									case "nationaloriginother":
										_labRecord.patient.heritage.nationalOriginOther = stringValue;
										break;
									case "ishispanic":
										_labRecord.patient.heritage.isHispanic = stringValue;
										break;
									case "ethnicity":
										_labRecord.patient.heritage.ethnicity = stringValue;
										break;
									case "ethnicityother":
										_labRecord.patient.heritage.ethnicityOther = stringValue;
										break;
									case "language":
										_labRecord.patient.heritage.language = stringValue;
										break;
									case "languageother":
										_labRecord.patient.heritage.languageOther = stringValue;
										break;
									case "phoneprefix":
										_labRecord.patient.physicalAddress.locationPhone.dialPrefix = stringValue;
										break;
									case "phoneareacode":
										_labRecord.patient.physicalAddress.locationPhone.areaCode = stringValue;
										break;
									case "phonenumber":
										_labRecord.patient.physicalAddress.locationPhone.localNumber = stringValue;
										break;
									case "phonewithareacode":
										_labRecord.patient.physicalAddress.locationPhone.phoneWithAreaCode = stringValue;
										break;
									case "phoneextension":
										_labRecord.patient.physicalAddress.locationPhone.extension = stringValue;
										break;
									case "phonenotes":
										_labRecord.patient.physicalAddress.locationPhone.notes = stringValue;
										break;
									case "faxprefix":
										_labRecord.patient.physicalAddress.locationFax.dialPrefix = stringValue;
										break;
									case "faxareacode":
										_labRecord.patient.physicalAddress.locationFax.areaCode = stringValue;
										break;
									case "faxnumber":
										_labRecord.patient.physicalAddress.locationFax.localNumber = stringValue;
										break;
									case "faxwithareacode":
										_labRecord.patient.physicalAddress.locationFax.phoneWithAreaCode = stringValue;
										break;
									case "faxextension":
										_labRecord.patient.physicalAddress.locationFax.extension = stringValue;
										break;
									case "faxnotes":
										_labRecord.patient.physicalAddress.locationFax.notes = stringValue;
										break;
									// On the patient, email is stored on the physical address as
									// locationEmail, not on a contact.
									case "email":
										_labRecord.patient.physicalAddress.locationEmail = stringValue;
										break;
									case "address1":
										_labRecord.patient.physicalAddress.address1 = stringValue;
										break;
									case "address2":
										_labRecord.patient.physicalAddress.address2 = stringValue;
										break;
									case "address3":
										_labRecord.patient.physicalAddress.address3 = stringValue;
										break;
									case "aptnumber":
										_labRecord.patient.physicalAddress.unit = stringValue;
										break;
									case "city":
										_labRecord.patient.physicalAddress.city = stringValue;
										break;
									case "countyname":
										_labRecord.patient.physicalAddress.countyName = stringValue;
										break;
									case "countycode":
										_labRecord.patient.physicalAddress.countyCode = stringValue;
										break;
									case "statename":
										_labRecord.patient.physicalAddress.stateName = stringValue;
										break;
									case "stateabbr":
										_labRecord.patient.physicalAddress.stateAbbr = stringValue;
										break;
									case "statecode":
										_labRecord.patient.physicalAddress.stateCode = stringValue;
										break;
									case "zipcode":
										_labRecord.patient.physicalAddress.zipcode = stringValue;
										break;
									case "zip4":
										_labRecord.patient.physicalAddress.zip4 = stringValue;
										break;
									case "zipplus4":
										_labRecord.patient.physicalAddress.zipPlus4 = stringValue;
										break;
									case "countryname":
										_labRecord.patient.physicalAddress.countryName = stringValue;
										break;
									case "countryiso2":
										_labRecord.patient.physicalAddress.countryISO2 = stringValue;
										break;
									case "countryiso3":
										_labRecord.patient.physicalAddress.countryISO3 = stringValue;
										break;
									// Social security, Medicaid and follow-up flags are stored as
									// plain strings with no format check.
									case "socsecnumber":
										_labRecord.patient.socSecNumber = stringValue;
										break;
									case "hasmedicaid":
										_labRecord.patient.hasMedicaid = stringValue;
										break;
									case "medicaidnumber":
										_labRecord.patient.medicaidNumber = stringValue;
										break;
									case "followupisscheduled":
										_labRecord.patient.followUpIsScheduled = stringValue;
										break;
								}
								break;
						}
						break;
					// Insurance data hangs under patient.insurance, which is created first. As a
					// result, any "insurance_" identifier, even one that matches no field, leaves
					// an insurance object on the patient.
					case "insurance_":
						if (_labRecord.patient.insurance == null)
							_labRecord.patient.insurance = new insuranceCoverage();
						// The "data" subsection sends the value to a generic list. Every other
						// insurance identifier is matched on its remainder below.
						if (identifierSecondaryPrefix == "insurance_data_")
						{
							if (_labRecord.patient.insurance.insuranceData == null)
								_labRecord.patient.insurance.insuranceData = new List<formField>();
							_labRecord.patient.insurance.insuranceData_insertUpdate(realIdentifier, stringValue);
						}
						else
						{
							dataDone = false;
							// Name, policy and group fields are plain properties on
							// insuranceCoverage and need no preparation.
							if (realIdentifier == "name" || realIdentifier == "policynumber" || realIdentifier == "policyname" || realIdentifier == "groupnumber" || realIdentifier == "groupname")
							{
								dataDone = true;
							}
							if (!dataDone)
							{
								// Any remainder starting with "subscriber" creates the subscriber
								// name, including prefixes that no case uses.
								if (realIdentifier.StartsWith("subscriber"))
								{
									if (_labRecord.patient.insurance.subscriberName == null)
										_labRecord.patient.insurance.subscriberName = new personName();
									dataDone = true;
								}
								if (!dataDone)
								{
									// Every remaining remainder creates insuranceLocation. Phone
									// and fax parts then also create their own phoneNumber
									// objects.
									if (_labRecord.patient.insurance.insuranceLocation == null)
										_labRecord.patient.insurance.insuranceLocation = new location();
									if (realIdentifier == "phoneprefix" || realIdentifier == "phoneareacode" || realIdentifier == "phonenumber" || realIdentifier == "phonewithareacode" || realIdentifier == "phoneextension" || realIdentifier == "phonenotes")
									{
										if (_labRecord.patient.insurance.insuranceLocation.locationPhone == null)
											_labRecord.patient.insurance.insuranceLocation.locationPhone = new phoneNumber();
										dataDone = true;
									}
								}
								if (!dataDone)
								{
									// Fax parts are checked only when the remainder is not a phone
									// part. No later step depends on dataDone here, so the flag is
									// not set.
									if (realIdentifier == "faxprefix" || realIdentifier == "faxareacode" || realIdentifier == "faxnumber" || realIdentifier == "faxwithareacode" || realIdentifier == "faxextension" || realIdentifier == "faxnotes")
									{
										if (_labRecord.patient.insurance.insuranceLocation.locationFax == null)
											_labRecord.patient.insurance.insuranceLocation.locationFax = new phoneNumber();
									}
								}
							}
							// Subscriber keys keep the "subscriber" word at the front, for example
							// "insurance_subscriberlastname" sets subscriberName.last.
							switch (realIdentifier)
							{
								case "name":
									_labRecord.patient.insurance.insuranceName = stringValue;
									break;
								case "subscriberfullname":
									_labRecord.patient.insurance.subscriberName.fullName = stringValue;
									break;
								case "subscribernameprefix":
									_labRecord.patient.insurance.subscriberName.prefix = stringValue;
									break;
								case "subscriberfirstname":
									_labRecord.patient.insurance.subscriberName.first = stringValue;
									break;
								case "subscribermiddlename":
									_labRecord.patient.insurance.subscriberName.middle = stringValue;
									break;
								case "subscribermiddleinit":
									_labRecord.patient.insurance.subscriberName.middleInitial = stringValue;
									break;
								case "subscriberlastname":
									_labRecord.patient.insurance.subscriberName.last = stringValue;
									break;
								case "subscribernamesuffix":
									_labRecord.patient.insurance.subscriberName.suffix = stringValue;
									break;
								case "policynumber":
									_labRecord.patient.insurance.policyNumber = stringValue;
									break;
								case "policyname":
									_labRecord.patient.insurance.policyName = stringValue;
									break;
								case "groupnumber":
									_labRecord.patient.insurance.groupNumber = stringValue;
									break;
								case "groupname":
									_labRecord.patient.insurance.groupName = stringValue;
									break;
								// Location fields write to insuranceLocation, which the
								// preparation step created for every remainder not claimed as a
								// plain or subscriber field.
								case "locationname":
									_labRecord.patient.insurance.insuranceLocation.locationName = stringValue;
									break;
								case "contactname":
									_labRecord.patient.insurance.insuranceLocation.locationContact = stringValue;
									break;
								case "phoneprefix":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.dialPrefix = stringValue;
									break;
								case "phoneareacode":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.areaCode = stringValue;
									break;
								case "phonenumber":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.localNumber = stringValue;
									break;
								case "phonewithareacode":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.phoneWithAreaCode = stringValue;
									break;
								case "phoneextension":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.extension = stringValue;
									break;
								case "phonenotes":
									_labRecord.patient.insurance.insuranceLocation.locationPhone.notes = stringValue;
									break;
								case "faxprefix":
									_labRecord.patient.insurance.insuranceLocation.locationFax.dialPrefix = stringValue;
									break;
								case "faxareacode":
									_labRecord.patient.insurance.insuranceLocation.locationFax.areaCode = stringValue;
									break;
								case "faxnumber":
									_labRecord.patient.insurance.insuranceLocation.locationFax.localNumber = stringValue;
									break;
								case "faxwithareacode":
									_labRecord.patient.insurance.insuranceLocation.locationFax.phoneWithAreaCode = stringValue;
									break;
								case "faxextension":
									_labRecord.patient.insurance.insuranceLocation.locationFax.extension = stringValue;
									break;
								case "faxnotes":
									_labRecord.patient.insurance.insuranceLocation.locationFax.notes = stringValue;
									break;
								case "email":
									_labRecord.patient.insurance.insuranceLocation.locationEmail = stringValue;
									break;
								case "address1":
									_labRecord.patient.insurance.insuranceLocation.address1 = stringValue;
									break;
								case "address2":
									_labRecord.patient.insurance.insuranceLocation.address2 = stringValue;
									break;
								case "address3":
									_labRecord.patient.insurance.insuranceLocation.address3 = stringValue;
									break;
								case "aptnumber":
									_labRecord.patient.insurance.insuranceLocation.unit = stringValue;
									break;
								case "city":
									_labRecord.patient.insurance.insuranceLocation.city = stringValue;
									break;
								case "countyname":
									_labRecord.patient.insurance.insuranceLocation.countyName = stringValue;
									break;
								case "countycode":
									_labRecord.patient.insurance.insuranceLocation.countyCode = stringValue;
									break;
								case "statename":
									_labRecord.patient.insurance.insuranceLocation.stateName = stringValue;
									break;
								case "stateabbr":
									_labRecord.patient.insurance.insuranceLocation.stateAbbr = stringValue;
									break;
								case "statecode":
									_labRecord.patient.insurance.insuranceLocation.stateCode = stringValue;
									break;
								case "zipcode":
									_labRecord.patient.insurance.insuranceLocation.zipcode = stringValue;
									break;
								case "zip4":
									_labRecord.patient.insurance.insuranceLocation.zip4 = stringValue;
									break;
								case "zipplus4":
									_labRecord.patient.insurance.insuranceLocation.zipPlus4 = stringValue;
									break;
								case "countryname":
									_labRecord.patient.insurance.insuranceLocation.countryName = stringValue;
									break;
								case "countryiso2":
									_labRecord.patient.insurance.insuranceLocation.countryISO2 = stringValue;
									break;
								case "countryiso3":
									_labRecord.patient.insurance.insuranceLocation.countryISO3 = stringValue;
									break;
							}
						}
						break;
					// Only job title and job description are written to the employment object.
					// Other remainders still create it.
					case "employment_":
						if (_labRecord.patient.employment == null)
							_labRecord.patient.employment = new employmentData();
						switch (realIdentifier)
						{
							case "jobtitle":
								_labRecord.patient.employment.jobTitle = stringValue;
								break;
							case "jobdescription":
								_labRecord.patient.employment.jobDescription = stringValue;
								break;
						}
						break;
					// Employer data shares the employment object with the employment and worksite
					// sections. Its "data" subsection goes to a generic list.
					case "employer_":
						if (_labRecord.patient.employment == null)
							_labRecord.patient.employment = new employmentData();
						if (identifierSecondaryPrefix == "employer_data_")
						{
							if (_labRecord.patient.employment.employerData == null)
								_labRecord.patient.employment.employerData = new List<formField>();
							_labRecord.patient.employment.employerData_insertUpdate(realIdentifier, stringValue);
						}
						else
						{
							dataDone = false;
							// Only the employer name is a plain property. Every other remainder
							// creates employerLocation before anything else is checked.
							if (realIdentifier == "name")
							{
								dataDone = true;
							}
							else
							{
								if (_labRecord.patient.employment.employerLocation == null)
									_labRecord.patient.employment.employerLocation = new location();
							}
							// This phone check runs without a dataDone guard. That works because
							// "name", the only remainder that skips the location, is not a phone
							// part, so employerLocation always exists when the phone object is
							// created.
							if (realIdentifier == "phoneprefix" || realIdentifier == "phoneareacode" || realIdentifier == "phonenumber" || realIdentifier == "phonewithareacode" || realIdentifier == "phoneextension" || realIdentifier == "phonenotes")
							{
								if (_labRecord.patient.employment.employerLocation.locationPhone == null)
									_labRecord.patient.employment.employerLocation.locationPhone = new phoneNumber();
								dataDone = true;
							}
							if (!dataDone)
							{
								// Fax parts get their own phoneNumber on the employer location.
								if (realIdentifier == "faxprefix" || realIdentifier == "faxareacode" || realIdentifier == "faxnumber" || realIdentifier == "faxwithareacode" || realIdentifier == "faxextension" || realIdentifier == "faxnotes")
								{
									if (_labRecord.patient.employment.employerLocation.locationFax == null)
										_labRecord.patient.employment.employerLocation.locationFax = new phoneNumber();
								}
							}
							// Assignments rely on the preparation above. For example,
							// "employer_faxnumber" writes to
							// employerLocation.locationFax.localNumber.
							switch (realIdentifier)
							{
								case "name":
									_labRecord.patient.employment.employerName = stringValue;
									break;
								case "locationname":
									_labRecord.patient.employment.employerLocation.locationName = stringValue;
									break;
								case "contactname":
									_labRecord.patient.employment.employerLocation.locationContact = stringValue;
									break;
								case "phoneprefix":
									_labRecord.patient.employment.employerLocation.locationPhone.dialPrefix = stringValue;
									break;
								case "phoneareacode":
									_labRecord.patient.employment.employerLocation.locationPhone.areaCode = stringValue;
									break;
								case "phonenumber":
									_labRecord.patient.employment.employerLocation.locationPhone.localNumber = stringValue;
									break;
								case "phonewithareacode":
									_labRecord.patient.employment.employerLocation.locationPhone.phoneWithAreaCode = stringValue;
									break;
								case "phoneextension":
									_labRecord.patient.employment.employerLocation.locationPhone.extension = stringValue;
									break;
								case "phonenotes":
									_labRecord.patient.employment.employerLocation.locationPhone.notes = stringValue;
									break;
								case "faxprefix":
									_labRecord.patient.employment.employerLocation.locationFax.dialPrefix = stringValue;
									break;
								case "faxareacode":
									_labRecord.patient.employment.employerLocation.locationFax.areaCode = stringValue;
									break;
								case "faxnumber":
									_labRecord.patient.employment.employerLocation.locationFax.localNumber = stringValue;
									break;
								case "faxwithareacode":
									_labRecord.patient.employment.employerLocation.locationFax.phoneWithAreaCode = stringValue;
									break;
								case "faxextension":
									_labRecord.patient.employment.employerLocation.locationFax.extension = stringValue;
									break;
								case "faxnotes":
									_labRecord.patient.employment.employerLocation.locationFax.notes = stringValue;
									break;
								case "email":
									_labRecord.patient.employment.employerLocation.locationEmail = stringValue;
									break;
								case "address1":
									_labRecord.patient.employment.employerLocation.address1 = stringValue;
									break;
								case "address2":
									_labRecord.patient.employment.employerLocation.address2 = stringValue;
									break;
								case "address3":
									_labRecord.patient.employment.employerLocation.address3 = stringValue;
									break;
								case "aptnumber":
									_labRecord.patient.employment.employerLocation.unit = stringValue;
									break;
								case "city":
									_labRecord.patient.employment.employerLocation.city = stringValue;
									break;
								case "countyname":
									_labRecord.patient.employment.employerLocation.countyName = stringValue;
									break;
								case "countycode":
									_labRecord.patient.employment.employerLocation.countyCode = stringValue;
									break;
								case "statename":
									_labRecord.patient.employment.employerLocation.stateName = stringValue;
									break;
								case "stateabbr":
									_labRecord.patient.employment.employerLocation.stateAbbr = stringValue;
									break;
								case "statecode":
									_labRecord.patient.employment.employerLocation.stateCode = stringValue;
									break;
								case "zipcode":
									_labRecord.patient.employment.employerLocation.zipcode = stringValue;
									break;
								case "zip4":
									_labRecord.patient.employment.employerLocation.zip4 = stringValue;
									break;
								case "zipplus4":
									_labRecord.patient.employment.employerLocation.zipPlus4 = stringValue;
									break;
								case "countryname":
									_labRecord.patient.employment.employerLocation.countryName = stringValue;
									break;
								case "countryiso2":
									_labRecord.patient.employment.employerLocation.countryISO2 = stringValue;
									break;
								case "countryiso3":
									_labRecord.patient.employment.employerLocation.countryISO3 = stringValue;
									break;
							}
						}
						break;
					// The worksite has no plain fields, so both the employment object and
					// worksiteLocation are created for every worksite identifier before the
					// remainder is looked at.
					case "worksite_":
						if (_labRecord.patient.employment == null)
							_labRecord.patient.employment = new employmentData();
						if (_labRecord.patient.employment.worksiteLocation == null)
							_labRecord.patient.employment.worksiteLocation = new location();
						dataDone = false;
						// Phone and fax objects are created only for their own parts, so an
						// address-only identifier leaves them null.
						if (realIdentifier == "phoneprefix" || realIdentifier == "phoneareacode" || realIdentifier == "phonenumber" || realIdentifier == "phonewithareacode" || realIdentifier == "phoneextension" || realIdentifier == "phonenotes")
						{
							if (_labRecord.patient.employment.worksiteLocation.locationPhone == null)
								_labRecord.patient.employment.worksiteLocation.locationPhone = new phoneNumber();
							dataDone = true;
						}
						if (!dataDone)
						{
							if (realIdentifier == "faxprefix" || realIdentifier == "faxareacode" || realIdentifier == "faxnumber" || realIdentifier == "faxwithareacode" || realIdentifier == "faxextension" || realIdentifier == "faxnotes")
							{
								if (_labRecord.patient.employment.worksiteLocation.locationFax == null)
									_labRecord.patient.employment.worksiteLocation.locationFax = new phoneNumber();
							}
						}
						// These cases mirror the employer location fields and write to
						// worksiteLocation instead.
						switch (realIdentifier)
						{
							case "locationname":
								_labRecord.patient.employment.worksiteLocation.locationName = stringValue;
								break;
							case "contactname":
								_labRecord.patient.employment.worksiteLocation.locationContact = stringValue;
								break;
							case "phoneprefix":
								_labRecord.patient.employment.worksiteLocation.locationPhone.dialPrefix = stringValue;
								break;
							case "phoneareacode":
								_labRecord.patient.employment.worksiteLocation.locationPhone.areaCode = stringValue;
								break;
							case "phonenumber":
								_labRecord.patient.employment.worksiteLocation.locationPhone.localNumber = stringValue;
								break;
							case "phonewithareacode":
								_labRecord.patient.employment.worksiteLocation.locationPhone.phoneWithAreaCode = stringValue;
								break;
							case "phoneextension":
								_labRecord.patient.employment.worksiteLocation.locationPhone.extension = stringValue;
								break;
							case "phonenotes":
								_labRecord.patient.employment.worksiteLocation.locationPhone.notes = stringValue;
								break;
							case "faxprefix":
								_labRecord.patient.employment.worksiteLocation.locationFax.dialPrefix = stringValue;
								break;
							case "faxareacode":
								_labRecord.patient.employment.worksiteLocation.locationFax.areaCode = stringValue;
								break;
							case "faxnumber":
								_labRecord.patient.employment.worksiteLocation.locationFax.localNumber = stringValue;
								break;
							case "faxwithareacode":
								_labRecord.patient.employment.worksiteLocation.locationFax.phoneWithAreaCode = stringValue;
								break;
							case "faxextension":
								_labRecord.patient.employment.worksiteLocation.locationFax.extension = stringValue;
								break;
							case "faxnotes":
								_labRecord.patient.employment.worksiteLocation.locationFax.notes = stringValue;
								break;
							case "email":
								_labRecord.patient.employment.worksiteLocation.locationEmail = stringValue;
								break;
							case "address1":
								_labRecord.patient.employment.worksiteLocation.address1 = stringValue;
								break;
							case "address2":
								_labRecord.patient.employment.worksiteLocation.address2 = stringValue;
								break;
							case "address3":
								_labRecord.patient.employment.worksiteLocation.address3 = stringValue;
								break;
							case "aptnumber":
								_labRecord.patient.employment.worksiteLocation.unit = stringValue;
								break;
							case "city":
								_labRecord.patient.employment.worksiteLocation.city = stringValue;
								break;
							case "countyname":
								_labRecord.patient.employment.worksiteLocation.countyName = stringValue;
								break;
							case "countycode":
								_labRecord.patient.employment.worksiteLocation.countyCode = stringValue;
								break;
							case "statename":
								_labRecord.patient.employment.worksiteLocation.stateName = stringValue;
								break;
							case "stateabbr":
								_labRecord.patient.employment.worksiteLocation.stateAbbr = stringValue;
								break;
							case "statecode":
								_labRecord.patient.employment.worksiteLocation.stateCode = stringValue;
								break;
							case "zipcode":
								_labRecord.patient.employment.worksiteLocation.zipcode = stringValue;
								break;
							case "zip4":
								_labRecord.patient.employment.worksiteLocation.zip4 = stringValue;
								break;
							case "zipplus4":
								_labRecord.patient.employment.worksiteLocation.zipPlus4 = stringValue;
								break;
							case "countryname":
								_labRecord.patient.employment.worksiteLocation.countryName = stringValue;
								break;
							case "countryiso2":
								_labRecord.patient.employment.worksiteLocation.countryISO2 = stringValue;
								break;
							case "countryiso3":
								_labRecord.patient.employment.worksiteLocation.countryISO3 = stringValue;
								break;
						}
						break;
					// testResult is assumed to exist and is never created here. The secondary
					// prefix either picks one of the four lists or, when empty or unrecognized,
					// falls to the plain test fields.
					case "testresult_":
						switch (identifierSecondaryPrefix)
						{
							// Each test-result list is created on demand and updated through its
							// helper with the raw string, the same way as in the date overload.
							case "testresult_collectiondata_":
								if (_labRecord.testResult.collectionData == null)
									_labRecord.testResult.collectionData = new List<formField>();
								_labRecord.testResult.collectionData_insertUpdate(realIdentifier, stringValue);
								break;
							case "testresult_specimendata_":
								if (_labRecord.testResult.specimenData == null)
									_labRecord.testResult.specimenData = new List<formField>();
								_labRecord.testResult.specimenData_insertUpdate(realIdentifier, stringValue);
								break;
							case "testresult_analysisdata_":
								if (_labRecord.testResult.analysisData == null)
									_labRecord.testResult.analysisData = new List<formField>();
								_labRecord.testResult.analysisData_insertUpdate(realIdentifier, stringValue);
								break;
							case "testresult_reportingdata_":
								if (_labRecord.testResult.reportingData == null)
									_labRecord.testResult.reportingData = new List<formField>();
								_labRecord.testResult.reportingData_insertUpdate(realIdentifier, stringValue);
								break;
							// Direct test fields are reached through two-part identifiers, for
							// example "testresult_resultvalue". A three-part identifier with an
							// unknown subsection also lands here, but only its last part is
							// matched.
							default:
								switch (realIdentifier)
								{
									case "specimencollectionid":
										_labRecord.testResult.specimenCollectionId = stringValue;
										break;
									case "bloodspecimentype":
										_labRecord.testResult.bloodSpecimenType = stringValue;
										break;
									case "specimenanalysisid":
										_labRecord.testResult.specimenAnalysisId = stringValue;
										break;
									// The detection flags and the result value are stored as
									// strings, exactly as received, with no numeric parsing.
									case "resultbelowdetection":
										_labRecord.testResult.resultBelowDetection = stringValue;
										break;
									case "resultabovedetection":
										_labRecord.testResult.resultAboveDetection = stringValue;
										break;
									case "resultvalue":
										_labRecord.testResult.resultValue = stringValue;
										break;
									case "resultunits":
										_labRecord.testResult.resultUnits = stringValue;
										break;
									case "specimenreportingid":
										_labRecord.testResult.specimenReportingId = stringValue;
										break;
								}
								break;
						}
						break;
					//RECORD SET / EXPORT

					case "recordset_":
						// These prefixes are recognized but write nothing, so identifiers using
						// them have no effect on the record.
						break;
					case "export_":
						break;

					//RECORD REPORTER

					case "reporter_":
						// Reporter identifiers are accepted and ignored, the same way as the
						// record set and export prefixes.
						break;

					//RECORD RECORDER

					case "recorder_":
						// Recorder identifiers are likewise accepted without changing the record.
						break;
					// Any other primary prefix, including those of one-part identifiers, is
					// ignored silently.
					default:
						break;
				}
			}
			catch (Exception _e)
			{
				// Failures such as a null identifier, an identifier with no parts, or a null
				// patient or testResult are logged with the exception and swallowed. Fields
				// already written before the failure keep their new values.
				logging.log_exception("recordData_extensions.setValue_byIdentifier() : Failure to update labRecord with string value.", _e);
			}
		}

	}
}
