/*
 * xUnit tests that export one shared two-record set in every format and read the files back,
 * checking column names, order, date formats, padding and delimiters against fixed expectations.
 * The class is in the "session" collection, so it shares a sessionFixture and does not run
 * alongside other tests of that collection. Each test's constructor selects a region through the
 * fixture and reverses the schema's field list. The first constructor also builds the static
 * record set and its care physician, which every test then reuses. Further tests cover the flat
 * lab record fields, file-name cleaning and a failing export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DorveDor;
using models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using OfficeOpenXml;
using Xunit;

namespace LeadCareLibrary.Tests
{
    [Collection("session")]
    public class exportTests
    {
        /// <summary>
        /// The columns of the schema that useRegion("") selects, in outputPosition order, as every
        /// whole-row assertion expects them. doeRow is the first record under those columns, with
        /// dates as month/day/year and empty strings for the four physician and facility columns it
        /// has no value for.
        /// </summary>
        private static readonly string[] usHeader = { "PAT_LAST", "PAT_FIRST", "PAT_DOB", "PAT_SEX", "PAT_ADDR", "PAT_CITY", "PAT_COUNTY", "PAT_ZIP", "COLL_DATE", "RESULT_BDL", "RESULT", "RESULT_ADL", "PHYSICIAN", "OTHER_PHYS", "COLL_FAC", "ANLYS_FAC", "OTHER_FAC", "SOURCE" };
        private static readonly string[] doeRow = { "Doe", "Jane", "03/04/2020", "F", "1 Main St", "Dover", "Kent", "19901", "11/02/2026", "N", "5.1", "N", "Dr. Ann Lee", "", "", "", "", "LAB" };
        /// <summary>
        /// Static, so the set and its physician are built once and shared by every test, though
        /// xUnit makes a new instance of the class for each test.
        /// </summary>
        private static recordSet exportSet;
        private static physicianFacility physician;

        private readonly sessionFixture fixture;
        private sessionInstance session => sessionInstance.sessionData;

        public exportTests(sessionFixture fixture)
        {
            this.fixture = fixture;
            // Each test starts on this region; delimited_usesTheSchemaDelimitersAndRowEnds
            // switches to "DE" itself.
            fixture.useRegion("");
            // the program sorts the schema's own list by display order (appUser.cs): exports must still follow outputPosition
            session.recordSchema.fields.Reverse();
            // Only the first instance builds the set, so the physician is added to the session's
            // facility list just once.
            if (exportSet == null)
                exportSet = makeRecordSet();
        }

        private recordSet makeRecordSet()
        {
            // The record holds only the physician's id; the export's PHYSICIAN value "Dr. Ann Lee"
            // has to be found from that id, so the physician is put in the session's list.
            physician = new physicianFacility(new List<physicianFacilityType> { physicianFacilityType.CarePhysician });
            physician.setValue_byIdentifier("carePhysician_fullName", "Dr. Ann Lee");
            session.facilityData.physiciansFacilities.Add(physician);

            recordSet set = new recordSet(session.userId) { friendlyName = "Export set" };
            // Two records that differ only in names, so the assertions check Doe's whole row and
            // just a name from Roe's.
            foreach (string[] name in new[] { new[] { "Doe", "Jane" }, new[] { "Roe", "Rick" } })
            {
                labRecord record = new labRecord(session.userId);
                record.setValue_byIdentifier("patient_lastName", name[0]);
                record.setValue_byIdentifier("patient_firstName", name[1]);
                // Dates go in as DateTime; the column's format decides their text: "03/04/2020"
                // here and "20200304" under DE.
                record.setValue_byIdentifier("patient_dateOfBirth", new DateTime(2020, 3, 4));
                record.setValue_byIdentifier("patient_gender", "F");
                record.setValue_byIdentifier("patient_address1", "1 Main St");
                record.setValue_byIdentifier("patient_city", "Dover");
                record.setValue_byIdentifier("patient_countyName", "Kent");
                record.setValue_byIdentifier("patient_zipcode", "19901");
                record.setValue_byIdentifier("testResult_collectionDate", new DateTime(2026, 11, 2));
                record.setValue_byIdentifier("testResult_resultBelowDetection", "N");
                record.setValue_byIdentifier("testResult_resultValue", "5.1");
                record.setValue_byIdentifier("testResult_resultAboveDetection", "N");
                record.carePhysicianId = physician.id;
                set.records.Add(record);
            }
            return set;
        }

        private static string exported(string fileName)
        {
            return Path.Combine(appInstance.appData.allUsersExportPath, fileName);
        }

        [Fact]
        public void everyPhysicianFacilityKind_isOfferedByTheUsSchema_savedReadBack_andNamedInTheExport()
        {
            // The schema must first offer fields and data for all five kinds, so a failure here
            // points at the schema, not the export.
            schemaFieldIdentifiersCollection ids = session.recordSchema.fieldIdentifiers;
            Assert.True(ids.has_carePhysician_fieldIDs && ids.has_otherPhysician_fieldIDs && ids.has_collectionFacility_fieldIDs
                && ids.has_analysisFacility_fieldIDs && ids.has_otherFacility_fieldIDs);
            physicianFacilitySettings kindsOffered = session.recordSchema.physicianFacilitySettings;
            Assert.True(kindsOffered.otherPhysician_data && kindsOffered.collectionFacility_data && kindsOffered.analysisFacility_data && kindsOffered.otherFacility_data);

            string[][] kinds = {
                new[] { "carePhysician_", "fullName", "Dr. Cara Care" }, new[] { "otherPhysician_", "fullName", "Dr. Otto Other" },
                new[] { "collectionFacility_", "facilityName", "Draw Station" }, new[] { "analysisFacility_", "facilityName", "Lead Lab" },
                new[] { "otherFacility_", "facilityName", "Well Clinic" } };
            physicianFacilityType[] types = { physicianFacilityType.CarePhysician, physicianFacilityType.OtherPhysician,
                physicianFacilityType.CollectionFacility, physicianFacilityType.AnalysisFacility, physicianFacilityType.OtherFacility };
            labRecord record = new labRecord(session.userId);
            // Each kind gets a physician or facility with one name field, registered in the
            // session list. The record links it through the kind's id identifier, such as
            // "analysisFacility_" + "id".
            for (int i = 0; i < kinds.Length; i++)
            {
                physicianFacility physFac = new physicianFacility(new List<physicianFacilityType> { types[i] });
                physFac.setValue_byIdentifier(kinds[i][0] + kinds[i][1], kinds[i][2]);
                session.facilityData.physiciansFacilities.Add(physFac);
                record.setValue_byIdentifier(kinds[i][0] + "id", physFac.id);
            }
            // Saving, clearing and loading makes the export read names from what came back from
            // file, so each kind's flags and names must survive that round trip.
            Assert.True(session.facilityData.save());
            session.facilityData.physiciansFacilities.Clear();
            Assert.True(session.facilityData.load());

            recordSet set = new recordSet(session.userId);
            set.records.Add(record);
            Assert.True(exporters.export_toExcel_xlsx(set, "kinds.xlsx"));
            using (ExcelPackage package = new ExcelPackage(new FileInfo(exported("kinds.xlsx"))))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets["LabRecords"];
                // Columns 13 to 17 (counted from 1) are PHYSICIAN, OTHER_PHYS, COLL_FAC, ANLYS_FAC
                // and OTHER_FAC, and row 2 is the record under the header, so each kind's name
                // must land in its own column in that order.
                Assert.Equal(kinds.Select(x => x[2]), Enumerable.Range(13, 5).Select(x => sheet.Cells[2, x].Text));
            }
        }

        [Fact]
        public void excelXls_hasTheHeaderAndARowPerLabRecord_inOutputPositionOrder()
        {
            Assert.True(exporters.export_toExcel_xls(exportSet, "set.xls"));

            using (FileStream file = File.OpenRead(exported("set.xls")))
            {
                var sheet = new HSSFWorkbook(file).GetSheetAt(0);
                // Cells lists all 18 because the exporter creates a cell even for an empty value,
                // so the empty physician and facility columns compare as "".
                Assert.Equal(usHeader, sheet.GetRow(0).Cells.Select(x => x.StringCellValue));
                Assert.Equal(doeRow, sheet.GetRow(1).Cells.Select(x => x.StringCellValue));
                Assert.Equal("Roe", sheet.GetRow(2).GetCell(0).StringCellValue);
                // LastRowNum counts from 0: 2 means a header plus two records.
                Assert.Equal(2, sheet.LastRowNum);
            }
        }

        [Fact]
        public void excelXlsx_hasTheHeaderAndARowPerLabRecord_inOutputPositionOrder()
        {
            Assert.True(exporters.export_toExcel_xlsx(exportSet, "set.xlsx"));

            using (ExcelPackage package = new ExcelPackage(new FileInfo(exported("set.xlsx"))))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets["LabRecords"];
                // EPPlus counts from 1, so row 1 is the header and column 1 is PAT_LAST.
                Assert.Equal(usHeader, Enumerable.Range(1, usHeader.Length).Select(x => sheet.Cells[1, x].Text));
                Assert.Equal(doeRow, Enumerable.Range(1, usHeader.Length).Select(x => sheet.Cells[2, x].Text));
                Assert.Equal("Rick", sheet.Cells[3, 2].Text);
                // The sheet ends at row 3: the header and two records, with nothing after.
                Assert.Equal(3, sheet.Dimension.End.Row);
            }
        }

        [Fact]
        public void delimited_usesTheSchemaDelimitersAndRowEnds()
        {
            // The DE schema brings its own columns, date format and text settings, which are
            // passed straight in.
            fixture.useRegion("DE");
            Assert.True(exporters.export_toDelimited(exportRecordSet: exportSet, exportFieldsSettings: session.recordSchema.outputTextSettings,
                tryFileName: "set.txt", useReturnCount: 50));

            // DE's settings end each row with CR LF; because a row end follows the last row too,
            // splitting leaves an empty fourth piece.
            string[] lines = File.ReadAllText(exported("set.txt")).Split("\r\n");
            Assert.Equal("LNAME|FNAME|DOB|SEX|ADDRESS|CITY|COUNTY|ZIP|SAMPLE_DATE|BDL|PB_RESULT|ADL|PHYSICIAN|SOURCE", lines[0]);
            // 20200304 and 20261102 are the DE date format applied to the same DateTimes; SOURCE
            // reads DE-LAB here where the first region gives LAB.
            Assert.Equal("Doe|Jane|20200304|F|1 Main St|Dover|Kent|19901|20261102|N|5.1|N|Dr. Ann Lee|DE-LAB", lines[1]);
            Assert.StartsWith("Roe|Rick|", lines[2]);
            Assert.Equal("", lines[3]);

            // These settings exercise every option: the header joined by "~", padded and ended by
            // LF; the rows joined by ";", unpadded and ended by CR.
            outputSettings custom = new outputSettings
            {
                useHeaderRow = true, headerDelimiter = fieldDelimiter.custom, customHeaderDelimiter = "~", padHeadersWithSpaces = true, headerRowDelimiter = rowDelimiter.LF,
                fieldDelimiter = fieldDelimiter.semicolon, padFieldsWithSpaces = false, rowDelimiter = rowDelimiter.CR
            };
            Assert.True(exporters.export_toDelimited(exportSet, custom, "set.csv", 1));

            string text = File.ReadAllText(exported("set.csv"));
            // With padding, "LNAME" fills 20 characters, "FNAME" 15 and "DOB" 10, each followed by
            // "~".
            Assert.StartsWith("LNAME               ~FNAME          ~DOB       ~", text);
            // The LF ending the header comes straight before the first record.
            Assert.Contains("\nDoe;Jane;20200304;F;", text);
            Assert.EndsWith(";DE-LAB\r", text);
            // Only the two record rows end with CR; the header's LF adds none. A useReturnCount of
            // 1 flushes after every row.
            Assert.Equal(2, text.Count(x => x == '\r'));
        }

        [Fact]
        public void fixedWidth_padsEveryValueToItsLength_withoutDelimiters()
        {
            // The comma is ignored for fixed width, and without a header row the file holds only
            // the two records.
            outputSettings settings = new outputSettings { useHeaderRow = false, fieldDelimiter = fieldDelimiter.comma, rowDelimiter = rowDelimiter.LF };
            Assert.True(exporters.export_toFixedWidth(exportSet, settings, "set.fixed.txt", 50));

            string[] lines = File.ReadAllText(exported("set.fixed.txt")).Split('\n');
            // Two LF-ended rows split into three pieces, the last one empty.
            Assert.Equal(3, lines.Length);
            // Each value is padded to its column length with nothing between: for example, last
            // name 20, first name 15, date 10, sex 1, address 30 and result 4 ("5.1 "). The
            // physician takes 30, followed by four empty 30-character columns and SOURCE at 6.
            Assert.Equal("Doe                 Jane           03/04/2020F1 Main St                     Dover               Kent                19901"
                + "11/02/2026N5.1  NDr. Ann Lee                   " + new string(' ', 4 * 30) + "LAB   ", lines[0]);
            // Both rows have the same length because every column has a fixed width.
            Assert.Equal(lines[0].Length, lines[1].Length);
        }

        [Fact]
        public void xml_holdsTheRecordSetFieldsAndAnElementPerLabRecord()
        {
            Assert.True(exporters.export_toXML(exportSet, "set.xml", true));

            XElement root = XElement.Load(exported("set.xml"));
            // Record-set fields come first as field elements named by flat identifier, for example
            // recordSet_id holding the set's id.
            Assert.Equal(exportSet.id, root.Elements("field").Single(x => (string)x.Attribute("name") == "recordSet_id").Value);
            XElement[] records = root.Elements("labRecord").ToArray();
            Assert.Equal(2, records.Length);
            // Each labRecord element names its fields by the header's output names, in the same
            // order as the spreadsheets.
            Assert.Equal(usHeader, records[0].Elements("field").Select(x => (string)x.Attribute("name")));
            Assert.Equal(doeRow, records[0].Elements("field").Select(x => x.Value));
        }

        [Fact]
        public void json_holdsTheWholeRecordSet_andLeavesTheSessionUsersAndFacilitiesAsTheyWere()
        {
            // Serialised before and after, to show that exporting JSON changes no session users or
            // facilities.
            string usersBefore = JsonConvert.SerializeObject(session.usersData);
            string facilitiesBefore = JsonConvert.SerializeObject(session.facilityData);

            Assert.True(exporters.export_toJSON(exportSet, "set.json", true));

            JObject read = JObject.Parse(File.ReadAllText(exported("set.json")));
            Assert.Equal(exportSet.id, (string)read["id"]);
            Assert.Equal("Doe", (string)read["records"][0]["patient"]["name"]["last"]);
            Assert.Equal("Dr. Ann Lee", (string)read["records"][0]["carePhysician"]["person"]["name"]["fullName"]);
            // In the file the nested physician's isCarePhysician is null, yet the session's
            // physician still has it true, so the JSON form drops the flag without changing the
            // physician itself.
            Assert.Equal(JTokenType.Null, read["records"][0]["carePhysician"]["isCarePhysician"].Type);

            Assert.Equal(usersBefore, JsonConvert.SerializeObject(session.usersData));
            Assert.Equal(facilitiesBefore, JsonConvert.SerializeObject(session.facilityData));
            Assert.True(physician.isCarePhysician);
        }

        [Fact]
        public void aLabRecordsFlatFile_namesOnlyItsOwnRecorder_thePatientsCompletedAge_andUtcDatesInLocalTime()
        {
            // A recorder id that no session user has, so the flat record gives no recorder_
            // fields.
            labRecord record = new labRecord("removed-user");
            // Born five years ago tomorrow: the fifth birthday is still a day away, so the
            // completed age is 4 years and 59 months.
            record.setValue_byIdentifier("patient_dateOfBirth", DateTime.Today.AddYears(-5).AddDays(1));

            List<formField> fields = new flatFileRecordData.flatFileLabRecord(record).fields;
            Assert.DoesNotContain(fields, x => x.identifier.StartsWith("recorder_"));
            Assert.Equal("4", fields.getValue_byIdentifier("patient_ageInYears"));
            Assert.Equal("59", fields.getValue_byIdentifier("patient_ageInMonths"));

            // 16:30 UTC must come out as local time; the expected 12:30 holds only where local
            // time in July is four hours behind UTC.
            record.testResult.collectionDate = new DateTime(2026, 7, 1, 16, 30, 0, DateTimeKind.Utc);
            fields = new flatFileRecordData.flatFileLabRecord(record).fields;
            Assert.Equal("2026-07-01T12:30:00", fields.getValue_byIdentifier("testResult_collectionDate"));
        }

        [Fact]
        public void anExportFileName_keepsItsRealExtension_andIsCutToItsLength()
        {
            // The space becomes an underscore, while the inner dot and the .xlsx extension stay.
            Assert.Equal("lead.results_Nov.xlsx", "lead.results Nov.xlsx".ToValidFileSystemName(60));
            // A longer name is cut to the limit given, 60 here.
            Assert.Equal(new string('a', 60), new string('a', 70).ToValidFileSystemName(60));
            // A trailing dot with nothing after it is kept as it is.
            Assert.Equal("results.", "results.".ToValidFileSystemName(60));
        }

        [Fact]
        public void aFailedExport_returnsFalse()
        {
            // This folder does not exist under the export path, so writing throws inside
            // export_toExcel_xls, which logs the error and returns false.
            Assert.False(exporters.export_toExcel_xls(exportSet, Path.Combine("no-such-folder", "set.xls")));
        }
    }
}
