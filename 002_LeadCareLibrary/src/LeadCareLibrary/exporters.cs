/*
 * Turns a record set into files in the export folder. JSON serialises the whole record set through
 * recordSet_JSONComplete. XML, xls, xlsx, delimited and fixed-width text all go through
 * getFlatFileRows, which flattens the set with flatFileRecordData into a header row plus one row
 * of strings per lab record, built from the session schema's fields sorted by outputPosition.
 * Every export method catches any exception, logs it with the record set's id and returns false.
 * The session's schema and settings must be loaded before any export is called.
 */
using models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using OfficeOpenXml;
using Newtonsoft.Json;

namespace DorveDor
{
	/// <summary>
	/// Writes a record set into the export folder (appInstance.allUsersExportPath) in the format its state's schema names.
	/// The columns are the session schema's fields in outputPosition order, headed by their outputName; the values come
	/// from the library's flat records (flatFileRecordData).
	/// </summary>
	public static class exporters
	{
		#region flat-file columns

		/// <summary>
		/// The column name of a schema field, as getFlatFile_outputNameValue gives it.
		/// </summary>
		public static void getFlatFile_outputName(labRecordField field, List<settingItem> settings, ref string outputName)
		{
			// The value is thrown away; empty field lists are enough since only the name is
			// wanted.
			string outputValue = string.Empty;
			getFlatFile_outputNameValue(field, settings, new List<formField>(), new List<formField>(), ref outputName, ref outputValue);
		}

		/// <summary>
		/// The column name and value of a schema field for one lab record: a setting field gives its setting, recordSet_, export_
		/// and reporter_ fields come from the record set's flat fields, all others from the lab record's; dates take their outputFormatString.
		/// </summary>
		public static void getFlatFile_outputNameValue(labRecordField field, List<settingItem> settings, List<formField> recordSetFields,
			List<formField> labRecordFields, ref string outputName, ref string outputValue)
		{
			outputName = field.outputName.ParseToString(true);
			outputValue = string.Empty;

			// A setting field takes its value from the settings by name, matched
			// case-insensitively; the first match wins, and a missing or blank setting leaves the
			// value empty.
			if (field.fieldType == fieldDataType.setting)
			{
				settingItem setting = settings.FirstOrDefault(x => x.name.ToLower() == field.settingName.ParseToString(true).ToLower());
				if (setting != null && !string.IsNullOrWhiteSpace(setting.value))
					outputValue = setting.value.UnescapeFromXMLStorage();
				// Setting fields return here, so their values are never date-formatted.
				return;
			}

			// The lowercased identifier chooses the source: "recordSet_id" becomes "recordset_id"
			// and is read from the record-set fields, while "patient_lastName" is read from the
			// lab record's.
			string identifier = field.fieldIdentifier.ToLower();
			if (identifier.StartsWith("recordset_") || identifier.StartsWith("export_") || identifier.StartsWith("reporter_"))
				outputValue = recordSetFields.getValue_byIdentifier(identifier);
			else
				outputValue = labRecordFields.getValue_byIdentifier(identifier);

			DateTime dateValue;
			// Reformats only datetime fields that have a format string and whose value parses with
			// the invariant culture; otherwise the flat text goes out unchanged. With "yyyyMMdd",
			// "2020-03-04T00:00:00" becomes "20200304".
			if (field.fieldType == fieldDataType.datetime && !string.IsNullOrWhiteSpace(field.outputFormatString)
				&& DateTime.TryParse(outputValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
				outputValue = dateValue.ToString(field.outputFormatString, CultureInfo.InvariantCulture);
		}

		#endregion flat-file columns

		#region exports

		public static bool export_toJSON(recordSet exportRecordSet, string fileName, bool indent)
		{
			try
			{
				// JSON takes no columns from the schema: the whole record set is serialised as
				// recordSet_JSONComplete builds it.
				string json = JsonConvert.SerializeObject(new recordSet_JSONComplete(exportRecordSet), indent ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
				// WriteAllText replaces any file of that name.
				File.WriteAllText(exportFilePath(fileName), json);
				return true;
			}
			catch (Exception ex)
			{
				logging.log_exception("exporters.export_toJSON() : Failure to export record set " + exportRecordSet.id + ".", ex);
				return false;
			}
		}

		public static bool export_toXML(recordSet exportRecordSet, string fileName, bool indent)
		{
			try
			{
				List<labRecordField> fields = getExportFields();
				flatFileRecordData.flatFileRecordSet flatFileRecordSet = new flatFileRecordData.flatFileRecordSet(exportRecordSet);
				// rows[0] is the header, so each record's element names come from it.
				List<List<string>> rows = getFlatFileRows(flatFileRecordSet, fields);

				using (XmlWriter writer = XmlWriter.Create(exportFilePath(fileName), new XmlWriterSettings { Indent = indent }))
				{
					writer.WriteStartElement("recordSet");
					// The record set's own flat fields come first, named by identifier, before any
					// labRecord element.
					foreach (formField field in flatFileRecordSet.fields)
						writeField(writer, field.identifier, field.value);

					// Starts at 1 to skip the header row; with no lab records the file holds only
					// the record-set fields.
					for (int row = 1; row < rows.Count; row++)
					{
						writer.WriteStartElement("labRecord");
						for (int column = 0; column < fields.Count; column++)
							writeField(writer, rows[0][column], rows[row][column]);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				return true;
			}
			catch (Exception ex)
			{
				logging.log_exception("exporters.export_toXML() : Failure to export record set " + exportRecordSet.id + ".", ex);
				return false;
			}
		}

		public static bool export_toExcel_xls(recordSet exportRecordSet, string fileName)
		{
			try
			{
				List<List<string>> rows = getFlatFileRows(new flatFileRecordData.flatFileRecordSet(exportRecordSet), getExportFields());

				// An xls sheet holds at most 65,536 rows, a header and 65,535 records; more throws
				// and the export returns false.
				HSSFWorkbook workbook = new HSSFWorkbook();
				ISheet sheet = workbook.CreateSheet("LabRecords");
				for (int row = 0; row < rows.Count; row++)
				{
					IRow sheetRow = sheet.CreateRow(row);
					// Every value is written as text, dates and numbers included, and an empty
					// value still gets a cell.
					for (int column = 0; column < rows[row].Count; column++)
						sheetRow.CreateCell(column).SetCellValue(rows[row][column]);
				}

				// FileMode.Create overwrites any earlier file.
				using (FileStream file = new FileStream(exportFilePath(fileName), FileMode.Create, FileAccess.Write))
				{
					workbook.Write(file);
				}
				return true;
			}
			catch (Exception ex)
			{
				logging.log_exception("exporters.export_toExcel_xls() : Failure to export record set " + exportRecordSet.id + ".", ex);
				return false;
			}
		}

		public static bool export_toExcel_xlsx(recordSet exportRecordSet, string fileName)
		{
			try
			{
				List<List<string>> rows = getFlatFileRows(new flatFileRecordData.flatFileRecordSet(exportRecordSet), getExportFields());

				using (ExcelPackage package = new ExcelPackage())
				{
					ExcelWorksheet sheet = package.Workbook.Worksheets.Add("LabRecords");
					// EPPlus cells count from 1, so table row 0, the header, goes to sheet row 1.
					for (int row = 0; row < rows.Count; row++)
						for (int column = 0; column < rows[row].Count; column++)
							sheet.Cells[row + 1, column + 1].Value = rows[row][column];

					package.SaveAs(new FileInfo(exportFilePath(fileName)));
				}
				return true;
			}
			catch (Exception ex)
			{
				logging.log_exception("exporters.export_toExcel_xlsx() : Failure to export record set " + exportRecordSet.id + ".", ex);
				return false;
			}
		}

		/// <summary>
		/// Delimited and fixed width share export_toText; only the fixedWidth flag differs.
		/// </summary>
		public static bool export_toDelimited(recordSet exportRecordSet, outputSettings exportFieldsSettings, string tryFileName, int useReturnCount)
		{
			return export_toText(exportRecordSet, exportFieldsSettings, tryFileName, useReturnCount, false);
		}

		public static bool export_toFixedWidth(recordSet exportRecordSet, outputSettings exportFieldsSettings, string tryFileName, int useReturnCount)
		{
			return export_toText(exportRecordSet, exportFieldsSettings, tryFileName, useReturnCount, true);
		}

		#endregion exports

		#region Private Methods

		private static string exportFilePath(string fileName)
		{
			// Path.Combine: a rooted fileName replaces the export folder, and a relative one with
			// folders needs those folders to exist.
			return Path.Combine(appInstance.appData.allUsersExportPath, fileName);
		}

		/// <summary>
		/// The session schema's fields in outputPosition order (a sorted copy: the schema's own list keeps its order).
		/// </summary>
		private static List<labRecordField> getExportFields()
		{
			// OrderBy is stable, so fields with equal outputPosition keep the order they have in
			// the schema's list.
			return sessionInstance.sessionData.recordSchema.fields.OrderBy(x => x.outputPosition).ToList();
		}

		/// <summary>
		/// A header row of output names, then a row of output values per lab record.
		/// </summary>
		private static List<List<string>> getFlatFileRows(flatFileRecordData.flatFileRecordSet flatFileRecordSet, List<labRecordField> fields)
		{
			List<settingItem> settings = sessionInstance.sessionData.settingsData.settings;
			string outputName = string.Empty, outputValue = string.Empty;

			// The header row is made first, so rows.Count is one more than the number of lab
			// records, and an empty set gives just the header.
			List<List<string>> rows = new List<List<string>> { new List<string>() };
			foreach (labRecordField field in fields)
			{
				getFlatFile_outputName(field, settings, ref outputName);
				rows[0].Add(outputName);
			}

			foreach (flatFileRecordData.flatFileLabRecord record in flatFileRecordSet.records)
			{
				List<string> row = new List<string>();
				foreach (labRecordField field in fields)
				{
					// outputName is recomputed here, but each row keeps only the value; names come
					// from the header.
					getFlatFile_outputNameValue(field, settings, flatFileRecordSet.fields, record.fields, ref outputName, ref outputValue);
					row.Add(outputValue);
				}
				rows.Add(row);
			}
			return rows;
		}

		private static void writeField(XmlWriter writer, string name, string value)
		{
			writer.WriteStartElement("field");
			writer.WriteAttributeString("name", name);
			writer.WriteString(value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Delimited or fixed-width text: a header row if useHeaderRow, then a row per lab record. Fixed width pads
		/// every value to its paddedOutputLength with no delimiter; delimited pads when padHeadersWithSpaces/padFieldsWithSpaces.
		/// useReturnCount is read as the number of rows written between flushes of the file to disk.
		/// </summary>
		private static bool export_toText(recordSet exportRecordSet, outputSettings exportFieldsSettings, string tryFileName, int useReturnCount, bool fixedWidth)
		{
			try
			{
				List<labRecordField> fields = getExportFields();
				List<List<string>> rows = getFlatFileRows(new flatFileRecordData.flatFileRecordSet(exportRecordSet), fields);
				// Fixed width joins values with nothing between, whatever delimiter the settings
				// name.
				string headerDelimiter = fixedWidth ? string.Empty : getDelimiter(exportFieldsSettings.headerDelimiter, exportFieldsSettings.customHeaderDelimiter);
				string fieldDelimiter = fixedWidth ? string.Empty : getDelimiter(exportFieldsSettings.fieldDelimiter, exportFieldsSettings.customFieldDelimiter);

				// false opens the file for overwriting, not appending.
				using (StreamWriter writer = new StreamWriter(exportFilePath(tryFileName), false))
				{
					// Row 0 is the header; starting at 1 leaves it out.
					for (int row = exportFieldsSettings.useHeaderRow ? 0 : 1; row < rows.Count; row++)
					{
						// Fixed width always pads; delimited pads the header by
						// padHeadersWithSpaces and record rows by padFieldsWithSpaces. A field
						// with no paddedOutputLength is left as it is, even in fixed width.
						bool pad = fixedWidth || (row == 0 ? exportFieldsSettings.padHeadersWithSpaces : exportFieldsSettings.padFieldsWithSpaces);
						List<string> values = rows[row].Select((x, column) =>
							pad && fields[column].paddedOutputLength.HasValue ? x.PadToLength(fields[column].paddedOutputLength.Value) : x).ToList();

						writer.Write(string.Join(row == 0 ? headerDelimiter : fieldDelimiter, values));
						// A row end follows every row, the last included, so the file ends with
						// one; the header gets headerRowDelimiter, the records rowDelimiter.
						writer.Write(getRowDelimiter(row == 0 ? exportFieldsSettings.headerRowDelimiter : exportFieldsSettings.rowDelimiter));
						// Row numbers count the header, so with 50 and a header, flushes follow
						// rows 0, 50, 100; without one the first follows row 50. A useReturnCount
						// of 0 throws DivideByZeroException, which ends as a failed export.
						// Whatever remains is flushed when the writer is disposed.
						if (row % useReturnCount == 0)
							writer.Flush();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				// Any failure, from building the rows to writing the file, gives false after
				// logging.
				logging.log_exception("exporters.export_toText() : Failure to export record set " + exportRecordSet.id + ".", ex);
				return false;
			}
		}

		/// <summary>
		/// Any value not listed, comma included, gives ","; custom uses the text given.
		/// </summary>
		private static string getDelimiter(fieldDelimiter delimiter, string customDelimiter)
		{
			switch (delimiter)
			{
				case fieldDelimiter.pipe: return "|";
				case fieldDelimiter.tab: return "\t";
				case fieldDelimiter.colon: return ":";
				case fieldDelimiter.semicolon: return ";";
				case fieldDelimiter.custom: return customDelimiter.ParseToString();
				default: return ",";
			}
		}

		/// <summary>
		/// Anything other than CR or LF gives CR LF.
		/// </summary>
		private static string getRowDelimiter(rowDelimiter delimiter)
		{
			switch (delimiter)
			{
				case rowDelimiter.CR: return "\r";
				case rowDelimiter.LF: return "\n";
				default: return "\r\n";
			}
		}

		#endregion Private Methods
	}
}
