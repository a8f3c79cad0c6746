/*
 * Fills three shared DataTables held by appDataTables.dataTables (app users, physicians and
 * facilities, and lab records) from the current sessionInstance.sessionData, and attaches their
 * default views to WPF DataGrids. Each populate method clears its table, then builds one row per
 * source item using column names that must already exist in that table. It logs rather than
 * rethrows any exception, so a failure keeps the rows added before it. Each Bind extension method
 * calls its populate method first and then sets the grid's DataContext. Two counting methods
 * repeat the lab-record completeness test without touching a table, and one of them also collects
 * the incomplete labRecord objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;

using System.Globalization;

namespace DorveDor
	{
	/// <summary>
	/// Static helpers and DataGrid extension methods; all state they read or write lives in
	/// appDataTables.dataTables and sessionInstance.sessionData.
	/// </summary>
	public static class dataBinding
		{
		/// <summary>
		/// Rebuilds the users table from sessionData.usersData.appUsers. Name columns are always
		/// written. The Title, phone, fax and email columns are written only when the table has
		/// them. The phone, fax, email and reporter-data columns are written only when the schema
		/// reports reporter field identifiers.
		/// </summary>
		public static void populateAppUsers()
			{
			try
				{
				DataTable usersDataTable = appDataTables.dataTables.appUsersDataTable;
				// Clearing first makes repeated calls replace the rows rather than append to them.
				usersDataTable.Clear();

				DataRow usersDataRow;
				string tmp_string = string.Empty;
				foreach (models.appUser _appUser in sessionInstance.sessionData.usersData.appUsers)
					{
					usersDataRow = usersDataTable.NewRow();
					usersDataRow["id"] = _appUser.id;

					// An empty stored full name falls back to one assembled from the name parts.
					tmp_string = _appUser.person.name.fullName.ParseToString(true);
					if (string.IsNullOrWhiteSpace(tmp_string))
						tmp_string = _appUser.person.name.getFullNameFromParts();
					usersDataRow["Full Name"] = tmp_string;

					usersDataRow["Last Name"] = _appUser.person.name.last.ParseToString(true);
					usersDataRow["First Name"] = _appUser.person.name.first.ParseToString(true);

					if (usersDataTable.Columns.Contains("Title"))
						usersDataRow["Title"] = _appUser.person.title.ParseToString(true);

					models.schemaFieldIdentifiersCollection fieldIDs = sessionInstance.sessionData.recordSchema.fieldIdentifiers;
					// These flags come from the schema, not the user, so everything inside this
					// block applies to every user or to none.
					if (fieldIDs.has_reporter_fieldIDs)
						{
						Double number;
						if (fieldIDs.has_reporter_data_fieldIDs)
							{
							string reporter_data_outputName = string.Empty;

							foreach (string _fieldIdent in fieldIDs.reporter_data_fieldIDs)
								{
								// Looks up the schema field whose lowercased identifier equals the
								// listed identifier, and skips identifiers with no matching field.
								// The field's display name is the column written to, so it must
								// exist as a column in the users table.
								models.labRecordField labRecordField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == _fieldIdent);
								if (labRecordField != null)
									{
									reporter_data_outputName = labRecordField.displayName;

									models.fieldDataType fieldType = labRecordField.fieldType;
									// User data is keyed without the reporter_data_ prefix, so an
									// identifier reporter_data_x reads the user's value stored
									// under x.
									string tmp = _appUser.userData_get(_fieldIdent.Replace("reporter_data_", ""));
									DateTime outputDateTime;

									switch (fieldType)
										{
										case models.fieldDataType.numeric:
											// For numeric fields, a value that parses to 0 is
											// stored as DBNull, so a real zero and a missing value
											// look the same in the grid.
											number = tmp.Parse<Double>(0);
											if (number == 0)
												usersDataRow[reporter_data_outputName] = DBNull.Value;
											else
												usersDataRow[reporter_data_outputName] = number;
											break;
										case models.fieldDataType.datetime:
											string outputFormatString = labRecordField.outputFormatString.ParseToString(true);

											// Without an output format, a datetime field is left
											// unset for this row.
											if (string.IsNullOrWhiteSpace(outputFormatString))
												break;

											// Parsing is exact and culture-invariant. With format
											// MM/dd/yyyy, the text 03/07/2021 becomes a DateTime,
											// but 3/7/2021 fails and the cell becomes DBNull.
											if (DateTime.TryParseExact(tmp, outputFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDateTime))
												usersDataRow[reporter_data_outputName] = outputDateTime;
											else
												usersDataRow[reporter_data_outputName] = DBNull.Value;
											break;

										// Any other field type is copied as the raw string.
										default:
											usersDataRow[reporter_data_outputName] = tmp;
											break;
										}
									}
								}
							}

						if (usersDataTable.Columns.Contains("Phone Number"))
							{
							// Phone and fax numbers are stored as numbers, and a value that parses
							// to 0 leaves the cell DBNull.
							number = _appUser.person.phone.phoneWithAreaCode.Parse<Double>(0);
							if (number == 0)
								usersDataRow["Phone Number"] = DBNull.Value;
							else

								usersDataRow["Phone Number"] = number;
							}

						if (usersDataTable.Columns.Contains("Ext."))
							usersDataRow["Ext."] = _appUser.person.phone.extension.ParseToString(true);

						if (usersDataTable.Columns.Contains("Fax Number"))
							{
							number = _appUser.person.fax.phoneWithAreaCode.Parse<Double>(0);
							if (number == 0)
								usersDataRow["Fax Number"] = DBNull.Value;
							else
								usersDataRow["Fax Number"] = number;
							}

						if (usersDataTable.Columns.Contains("Fax Ext."))
							usersDataRow["Fax Ext."] = _appUser.person.fax.extension.ParseToString(true);

						if (usersDataTable.Columns.Contains("Email"))
							usersDataRow["Email"] = _appUser.person.email.ParseToString(true);
						}

					// The row is added only after every column is set, so an exception mid-row
					// drops this user and every later one.
					usersDataTable.Rows.Add(usersDataRow);
					}

				}
			catch (Exception ex)
				{
				// Failures are logged and swallowed, so BindAppUsers still binds whatever rows
				// were added.
				logging.log_exception("dataBinding.populateAppUsers() : Cannot parse recordSet object.", ex);
				}
			}

		/// <summary>
		/// Extension method for a DataGrid: it repopulates the table and then binds its default
		/// view, so the grid shows the freshly rebuilt rows.
		/// </summary>
		public static void BindAppUsers(this DataGrid dataGrid)
			{
			populateAppUsers();
			dataGrid.DataContext = appDataTables.dataTables.appUsersDataTable.DefaultView;
			}

		/// <summary>
		/// Builds one row per physician or facility from
		/// sessionData.facilityData.physiciansFacilities. Only resources whose type is enabled in
		/// the schema's physicianFacilitySettings are included, except reporting facilities, which
		/// are included regardless of settings.
		/// </summary>
		public static void populatePhysiciansFacilities()
			{
			try
				{
				DataTable physFacDataTable = appDataTables.dataTables.physFacDataTable;
				physFacDataTable.Clear();

				DataRow physFacRow;
				string resource_type = string.Empty, resource_type_label = string.Empty;

				string _resourceName = string.Empty, facilityName = string.Empty;
				string _phone = string.Empty, phone = string.Empty;
				string address1 = string.Empty, address2 = string.Empty, _city = string.Empty, _state = string.Empty;

				bool resource_included_in_displayTable = false;

				models.physicianFacilitySettings physiciansFacilitiesSettings = sessionInstance.sessionData.recordSchema.physicianFacilitySettings;

				foreach (models.physicianFacility _physFac in sessionInstance.sessionData.facilityData.physiciansFacilities)
					{
					// Reset for each item, so a resource matching no enabled type gets no row.
					resource_included_in_displayTable = false;

					// The type checks run in sequence, and a later match overwrites an earlier
					// one. An item flagged as both care physician and analysis facility, with both
					// enabled, ends up as analysisFacility, and any reporting facility ends up as
					// reportingFacility.
					if (_physFac.isCarePhysician == true && physiciansFacilitiesSettings.carePhysician_data)
						{
						resource_included_in_displayTable = true;

						resource_type = "carePhysician";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.carePhysician_singularName;
						// A blank configured label falls back to a fixed default label for its
						// type.
						if (string.IsNullOrWhiteSpace(resource_type_label))
							resource_type_label = "Physician";
						}

					if (_physFac.isOtherPhysician == true && physiciansFacilitiesSettings.otherPhysician_data)
						{
						resource_included_in_displayTable = true;

						resource_type = "otherPhysician";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.otherPhysician_singularName;
						if (string.IsNullOrWhiteSpace(resource_type_label))
							resource_type_label = "Other Phys.";
						}

					if (_physFac.isCollectionFacility == true && physiciansFacilitiesSettings.collectionFacility_data)
						{
						resource_included_in_displayTable = true;

						resource_type = "collectionFacility";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.collectionFacility_singularName;
						if (string.IsNullOrWhiteSpace(resource_type_label))
							resource_type_label = "Collection";
						}

					if (_physFac.isAnalysisFacility == true && physiciansFacilitiesSettings.analysisFacility_data)
						{
						resource_included_in_displayTable = true;

						resource_type = "analysisFacility";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.analysisFacility_singularName;
						if (string.IsNullOrWhiteSpace(resource_type_label))
							resource_type_label = "Analysis";
						}

					if (_physFac.isOtherFacility == true && physiciansFacilitiesSettings.otherFacility_data)
						{
						resource_included_in_displayTable = true;

						resource_type = "otherFacility";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.otherFacility_singularName;
						if (string.IsNullOrWhiteSpace(resource_type_label))
							resource_type_label = "Other Facil.";
						}

					if (_physFac.isReportingFacility == true)
						{
						resource_included_in_displayTable = true;

						resource_type = "reportingFacility";
						resource_type_label = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.reportingFacility_singularName;
						// The label This Reporting Facility is also replaced with Reporter.
						if (string.IsNullOrWhiteSpace(resource_type_label) || resource_type_label == "This Reporting Facility")
							resource_type_label = "Reporter";
						}

					if (resource_included_in_displayTable)
						{
						physFacRow = physFacDataTable.NewRow();
						physFacRow["id"] = _physFac.id;
						// physFacType holds the internal type key, while Resource Type holds the
						// display label.
						physFacRow["physFacType"] = resource_type;
						physFacRow["Resource Type"] = resource_type_label;

						////Name ///////////////////////////////////////////////////////////////
						_resourceName = string.Empty;
						_phone = string.Empty;
						facilityName = string.Empty;

						// Fills the three ref strings from the resource; they are reset just
						// before the call so values from the previous item cannot carry over.
						_physFac.getNameIdentifiers(ref _resourceName, ref facilityName, ref _phone);
						// For physicians the name is preferred, with the phone value as fallback;
						// for facilities the order is reversed.
						if (resource_type == "carePhysician" || resource_type == "otherPhysician")
							{
							if (!string.IsNullOrWhiteSpace(_resourceName))
								physFacRow["PhysicianContact"] = _resourceName;
							else
								physFacRow["PhysicianContact"] = _phone;
							}
						else
							{
							if (!string.IsNullOrWhiteSpace(_phone))
								physFacRow["PhysicianContact"] = _phone;
							else
								physFacRow["PhysicianContact"] = _resourceName;
							}

						physFacRow["Facility"] = facilityName;

						////Phone NUMBER ///////////////////////////////////////////////////////
						phone = string.Empty;
						_phone = string.Empty;
						// Uses the same preference rule as the contact column: physicians try the
						// first phone value first, facilities the second.
						_physFac.getPhoneValues(ref phone, ref _phone);
						if (resource_type == "carePhysician" || resource_type == "otherPhysician")
							{
							if (!string.IsNullOrWhiteSpace(phone))
								physFacRow["Phone Number"] = phone;
							else
								physFacRow["Phone Number"] = _phone;
							}
						else
							{
							if (!string.IsNullOrWhiteSpace(_phone))
								physFacRow["Phone Number"] = _phone;
							else
								physFacRow["Phone Number"] = phone;
							}

						address1 = string.Empty;
						address2 = string.Empty;
						_city = string.Empty;
						_state = string.Empty;

						// Resources without a facility get empty address columns.
						if (_physFac.facility != null)
							{
							address1 = _physFac.facility.address1.ParseToString(true);
							address2 = _physFac.facility.address2.ParseToString(true);
							_city = _physFac.facility.city.ParseToString(true);
							_state = _physFac.facility.stateAbbr.ParseToString(true);
							}

						physFacRow["Address 1"] = address1;
						physFacRow["Address 2"] = address2;
						physFacRow["City"] = _city;
						physFacRow["State"] = _state;

						physFacDataTable.Rows.Add(physFacRow);
						}
					}
				}
			catch (Exception ex)
				{
				logging.log_exception("dataBinding.populatePhysiciansFacilities() : Cannot parse recordSet object.", ex);
				}
			}

		public static void BindPhysiciansFacilities(this DataGrid dataGrid)
			{
			populatePhysiciansFacilities();
			dataGrid.DataContext = appDataTables.dataTables.physFacDataTable.DefaultView;
			}

		/// <summary>
		/// Rebuilds the lab records table from sessionData.activeRecordSet; if there is no record
		/// set or it has no records, the method only clears the table. Each schema field writes one
		/// column per record. The row's isComplete column starts true and is set false when any
		/// field that disallows empties is missing or has an unparseable date.
		/// </summary>
		public static void populateLabRecords()
			{
			try
				{
				models.flatFileRecordData.flatFileRecordSet flatFileRecordSet = null;

				DataTable labRecordsDataTable = appDataTables.dataTables.labRecordsDataTable;
				labRecordsDataTable.Clear();

				models.labRecordSchema recordSchema = sessionInstance.sessionData.recordSchema;
				List<models.settingItem> settings = sessionInstance.sessionData.settingsData.settings;

				if (sessionInstance.sessionData.activeRecordSet != null)
					{
					if (sessionInstance.sessionData.activeRecordSet.records != null)
						{
						if (sessionInstance.sessionData.activeRecordSet.records.Count > 0)
							{
							// The flat-file form supplies the field lists that
							// getFlatFile_outputNameValue reads to produce each schema field's
							// column name and text value.
							flatFileRecordSet = new models.flatFileRecordData.flatFileRecordSet(sessionInstance.sessionData.activeRecordSet);

							string outputName = string.Empty, outputValue = string.Empty, formatValue = string.Empty;
							DateTime outputDateTime;
							bool isComplete;

							foreach (models.flatFileRecordData.flatFileLabRecord record in flatFileRecordSet.records)
								{
								System.Data.DataRow labRecordRow;
								labRecordRow = labRecordsDataTable.NewRow();
								// The first flat-file field's value is used as the row id; a
								// record with no fields throws, which ends population through the
								// catch below.
								labRecordRow["id"] = record.fields[0].value;
								labRecordRow["isComplete"] = true;

								foreach (models.labRecordField field in recordSchema.fields)
									{
									// In this loop the flag is true when the current field is
									// missing or invalid; it is weighed against allowEmpty at the
									// end of the loop.
									isComplete = false;

									exporters.getFlatFile_outputNameValue
										(field, settings, flatFileRecordSet.fields, record.fields, ref outputName, ref outputValue);

									// This is here for backwards compatibility. Column names with slases cause bug.
									outputName = outputName.Replace("/", "");
									// The stripped name must match an existing column, since
									// indexing a DataRow with an unknown column name throws.
									outputName = outputName.Replace("#", "");
									outputName = outputName.Replace("'", "");


									if (field.fieldType == models.fieldDataType.datetime)
										{
										formatValue = field.outputFormatString.ParseToString(true);

										// A datetime field with no format string writes nothing
										// and never counts as missing.
										if (!string.IsNullOrWhiteSpace(formatValue))
											{
											if (DateTime.TryParseExact(outputValue, formatValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDateTime))
												labRecordRow[outputName] = outputDateTime;
											else
												{
												// An empty or unparseable date is stored as DBNull
												// and counts as missing.
												labRecordRow[outputName] = DBNull.Value;
												isComplete = true;
												}
											}
										}
									else
										{
										// Non-date values are written as text even when empty.
										labRecordRow[outputName] = outputValue;

										if (string.IsNullOrWhiteSpace(outputValue))
											{
											// An empty result value is accepted when the record
											// marks the result as below or above the detection
											// limit.
											if (field.fieldIdentifier.ToLower() == "testresult_resultvalue")
												{
												string belowDetection = record.getValue_byIdentifier("testResult_resultBelowDetection");
												string aboveDetection = record.getValue_byIdentifier("testResult_resultAboveDetection");
												bool bd, ad;

												// Each detection flag is compared with the
												// configured true and false marker settings, with
												// boolean parsing as the last resort. If the
												// below-detection value equals the
												// belowdetectiontrue setting, bd is true and the
												// empty result is accepted. If neither flag matches
												// a true marker nor parses to true, both stay false
												// and the field counts as missing.
												if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectiontrue"))
													{
													bd = true;
													ad = false;
													}
												else if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectiontrue"))
													{
													ad = true;
													bd = false;
													}
												else
													{
													if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectionfalse"))
														bd = false;
													else
														bd = belowDetection.Parse<bool>(false);

													if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectionfalse"))
														ad = false;
													else
														ad = aboveDetection.Parse<bool>(false);
													}

												if (!bd && !ad)
													isComplete = true;
												}
											else
												isComplete = true;
											}
										}

									// Fields that allow empties never affect the row flag. Unlike
									// the counting methods, this loop does not stop early, so
									// every column gets filled.
									if (!field.allowEmpty && isComplete)
										labRecordRow["isComplete"] = false;
									}

								labRecordsDataTable.Rows.Add(labRecordRow);
								}
							}
						}
					}
				}
			catch (Exception ex)
				{
				logging.log_exception("dataBinding.populateLabRecords() : Cannot parse recordSet object.", ex);
				}
			}

		/// <summary>
		/// Sets the shared lab records table reference to null; populateLabRecords and
		/// BindLabRecords read this same reference afterwards.
		/// </summary>
		public static void reinitializeLabRecordsTable()
			{
			appDataTables.dataTables.labRecordsDataTable = null;
			}

		/// <summary>
		/// Repopulates and then binds the lab records view, in the same order as the other Bind
		/// methods.
		/// </summary>
		public static void BindLabRecords(this DataGrid dataGrid)
			{
			populateLabRecords();
			dataGrid.DataContext = appDataTables.dataTables.labRecordsDataTable.DefaultView;
			}

		/// <summary>
		/// Counts complete and incomplete records in the active record set using the same field
		/// tests as populateLabRecords, without writing any table. Both counts are zeroed first, so
		/// they stay 0 when there is no active record set or when something fails before the loop;
		/// a failure mid-loop keeps the partial counts.
		/// </summary>
		public static void labRecords_getRecordsCounts(ref int completeCount, ref int incompleteCount)
			{
			completeCount = 0;
			incompleteCount = 0;

			if (sessionInstance.sessionData.activeRecordSet != null)
				{
				try
					{
					models.flatFileRecordData.flatFileRecordSet flatFileRecordSet = null;

					models.labRecordSchema recordSchema = sessionInstance.sessionData.recordSchema;
					List<models.settingItem> settings = sessionInstance.sessionData.settingsData.settings;

					flatFileRecordSet = new models.flatFileRecordData.flatFileRecordSet(sessionInstance.sessionData.activeRecordSet);

					string outputName = string.Empty, outputValue = string.Empty, formatValue = string.Empty;
					DateTime outputDateTime;

					foreach (models.flatFileRecordData.flatFileLabRecord record in flatFileRecordSet.records)
						{
						bool recordIsComplete = true;

						foreach (models.labRecordField field in recordSchema.fields)
							{
							// Here the flag means the field is missing or holds an unparseable
							// date, the same test populateLabRecords applies.
							bool isIncomplete = false;

							exporters.getFlatFile_outputNameValue
								(field, settings, flatFileRecordSet.fields, record.fields, ref outputName, ref outputValue);

							if (field.fieldType == models.fieldDataType.datetime)
								{
								formatValue = field.outputFormatString.ParseToString(true);

								if (!string.IsNullOrWhiteSpace(formatValue))
									{
									if (!DateTime.TryParseExact(outputValue, formatValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDateTime))
										isIncomplete = true;
									}
								}
							else
								{
								if (string.IsNullOrWhiteSpace(outputValue))
									{
									if (field.fieldIdentifier.ToLower() == "testresult_resultvalue")
										{
										string belowDetection = record.getValue_byIdentifier("testResult_resultBelowDetection");
										string aboveDetection = record.getValue_byIdentifier("testResult_resultAboveDetection");
										bool bd, ad;

										if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectiontrue"))
											{
											bd = true;
											ad = false;
											}
										else if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectiontrue"))
											{
											ad = true;
											bd = false;
											}
										else
											{
											if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectionfalse"))
												bd = false;
											else
												bd = belowDetection.Parse<bool>(false);

											if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectionfalse"))
												ad = false;
											else
												ad = aboveDetection.Parse<bool>(false);
											}

										if (!bd && !ad)
											isIncomplete = true;
										}
									else
										isIncomplete = true;
									}
								}

							// One failing required field decides the whole record, so its
							// remaining fields are skipped.
							if (!field.allowEmpty && isIncomplete)
								{
								recordIsComplete = false;
								break;
								}
							}

						if (recordIsComplete)
							completeCount++;
						else
							incompleteCount++;
						}
					}
				catch (Exception ex)
					{
					logging.log_exception("dataBinding.labRecords_getRecordsCounts() : Cannot parse recordSet object.", ex);
					}
				}
			}

		/// <summary>
		/// Counts records the same way as labRecords_getRecordsCounts and also lists the original
		/// labRecord objects that failed. The caller's list is always replaced with a new one, even
		/// when there is no active record set.
		/// </summary>
		public static void labRecords_getRecordsCounts_withIncompleteRecords(
				ref int completeCount, ref int incompleteCount, ref List<models.labRecord> incompleteRecords)
			{
			incompleteRecords = new List<models.labRecord>();

			completeCount = 0;
			incompleteCount = 0;

			if (sessionInstance.sessionData.activeRecordSet != null)
				{
				try
					{
					models.flatFileRecordData.flatFileRecordSet flatFileRecordSet = null;

					models.labRecordSchema recordSchema = sessionInstance.sessionData.recordSchema;
					List<models.settingItem> settings = sessionInstance.sessionData.settingsData.settings;

					flatFileRecordSet = new models.flatFileRecordData.flatFileRecordSet(sessionInstance.sessionData.activeRecordSet);

					string outputName = string.Empty, outputValue = string.Empty, formatValue = string.Empty, incomplete_id = string.Empty;
					DateTime outputDateTime;

					foreach (models.flatFileRecordData.flatFileLabRecord record in flatFileRecordSet.records)
						{
						bool recordIsComplete = true;

						foreach (models.labRecordField field in recordSchema.fields)
							{
							bool isIncomplete = false;

							exporters.getFlatFile_outputNameValue
								(field, settings, flatFileRecordSet.fields, record.fields, ref outputName, ref outputValue);

							if (field.fieldType == models.fieldDataType.datetime)
								{
								formatValue = field.outputFormatString.ParseToString(true);

								if (!string.IsNullOrWhiteSpace(formatValue))
									{
									if (!DateTime.TryParseExact(outputValue, formatValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDateTime))
										isIncomplete = true;
									}
								}
							else
								{
								if (string.IsNullOrWhiteSpace(outputValue))
									{
									if (field.fieldIdentifier.ToLower() == "testresult_resultvalue")
										{
										string belowDetection = record.getValue_byIdentifier("testResult_resultBelowDetection");
										string aboveDetection = record.getValue_byIdentifier("testResult_resultAboveDetection");
										bool bd, ad;

										if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectiontrue"))
											{
											bd = true;
											ad = false;
											}
										else if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectiontrue"))
											{
											ad = true;
											bd = false;
											}
										else
											{
											if (belowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectionfalse"))
												bd = false;
											else
												bd = belowDetection.Parse<bool>(false);

											if (aboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectionfalse"))
												ad = false;
											else
												ad = aboveDetection.Parse<bool>(false);
											}

										if (!bd && !ad)
											isIncomplete = true;
										}
									else
										isIncomplete = true;
									}
								}

							if (!field.allowEmpty && isIncomplete)
								{
								recordIsComplete = false;
								break;
								}
							}

						if (recordIsComplete)
							completeCount++;
						else
							{
							incompleteCount++;

							// The record's labRecord_id field links back to its source record. If
							// that field or a matching id is absent, the record is counted but not
							// listed, so incompleteCount can exceed incompleteRecords.Count.
							models.formField idField = record.fields.FirstOrDefault(x => x.identifier == "labRecord_id");
							if (idField != null)
								{
								incomplete_id = idField.value;
								models.labRecord labRecord = sessionInstance.sessionData.activeRecordSet.records.FirstOrDefault(x => x.id == incomplete_id);
								if (labRecord != null)
									{
									incompleteRecords.Add(labRecord);
									}
								}
							}
						}
					}
				catch (Exception ex)
					{
					// Logged and swallowed, so the counts and the list keep whatever was gathered
					// before the failure.
					logging.log_exception("dataBinding.labRecords_getRecordsCounts_withIncompleteRecords() : Cannot parse recordSet object.", ex);
					}
				}
			}
		}
	}
