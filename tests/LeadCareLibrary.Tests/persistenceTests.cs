/*
 * Exercises the library's file persistence and regional rules against the one sessionInstance
 * started by sessionFixture, which every test reaches through the session property. All tests in
 * the "session" collection share that singleton and its temporary data folder, so a value one test
 * changes is what the next test sees. For that reason most tests that check regional values first
 * pick a region with useRegion, and several put back what they changed, such as saved lists, the
 * DE region and session storage. The jobs region covers first start, saving and reading from
 * backup, record sets and geodata. The rules region covers unknown regions, entity unescaping,
 * broken files, input rules and id uniqueness.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveDor;
using models;
using Xunit;

namespace LeadCareLibrary.Tests
{
    /// <summary>
    /// Membership in the "session" collection hands this class the shared sessionFixture through
    /// its constructor. xUnit runs the tests of one collection one after another, and the shared
    /// singleton state depends on that.
    /// </summary>
    [Collection("session")]
    public class persistenceTests
    {
        private readonly sessionFixture fixture;
        /// <summary>
        /// The property reads the static sessionData on every use, so each assertion sees the
        /// current singleton rather than a copy taken at construction.
        /// </summary>
        private sessionInstance session => sessionInstance.sessionData;

        public persistenceTests(sessionFixture fixture)
        {
            this.fixture = fixture;
        }

        #region jobs

        [Fact]
        public void firstStart_writesInstallationAndDefaultUser_andLoadsTheRegionData()
        {
            // The fixture's first touch of sessionData wrote these files. The installation data is
            // expected both in AppData and in its backup subfolder.
            Assert.True(File.Exists(fixture.appDataFile("installationData.json")));
            Assert.True(File.Exists(fixture.appDataFile("installationData.json", backup: true)));
            Assert.False(string.IsNullOrWhiteSpace(appInstance.appData.labId));

            // Passing false reads the main file rather than the backup copy, as load(false) and
            // load(true) show further down.
            appUserList users = fileIO.readApplicationUsers_fromFile(false);
            Assert.Contains(users.appUsers, x => x.id == "system" && x.person.name.fullName == "LeadCare User");

            // An empty abbreviation leaves the session on US country-level data, which gives 3.3
            // and the PAT_LAST schema.
            fixture.useRegion("");
            Assert.Equal("3.3", session.settingsData.getSetting("BelowDetectionValue"));
            Assert.Contains(session.listData.lists, x => x.listName == "gender");
            Assert.Equal("PAT_LAST", session.recordSchema.fields[0].outputName);
            Assert.Contains("patient_lastname", session.recordSchema.fieldIdentifiers.schema_fieldIDs);
            Assert.True(session.recordSchema.fieldIdentifiers.has_carePhysician_fieldIDs);
        }

        [Fact]
        public void usersAndPhysiciansFacilities_areSavedAndReadBack_fromTheBackupWhenTheFileIsGone()
        {
            // The user is added to the live session list and saved with writer id "system".
            // writtenBy is checked against that id after the read.
            appUser user = new appUser("system", new personName { first = "Ada", last = "Byron", fullName = "Ada Byron" });
            session.usersData.appUsers.Add(user);
            Assert.True(session.usersData.save("system"));

            physicianFacility physician = new physicianFacility(new List<physicianFacilityType> { physicianFacilityType.CarePhysician });
            physician.setValue_byIdentifier("carePhysician_fullName", "Dr. Grace Hopper");
            physician.setValue_byIdentifier("carePhysician_title", "MD");
            session.facilityData.physiciansFacilities.Add(physician);
            Assert.True(session.facilityData.save());

            // Removing both main files leaves only the backup copies, so the reads below can
            // succeed only if save wrote the backups too.
            File.Delete(fixture.appDataFile("appUsers.json"));
            File.Delete(fixture.appDataFile("physiciansFacilities.json"));

            appUserList users = new appUserList();
            // Without the main file, load(false) fails; load(true) then takes the backup.
            Assert.False(users.load(false));
            Assert.True(users.load(true));
            Assert.Equal("Ada Byron", users.appUsers.Single(x => x.id == user.id).person.name.fullName);
            Assert.Equal("system", users.writtenBy);

            physicianFacilityList facilities = new physicianFacilityList();
            Assert.True(facilities.load(true));
            physicianFacility read = facilities.physiciansFacilities.Single(x => x.id == physician.id);
            Assert.Equal("Dr. Grace Hopper", read.person.name.fullName);
            Assert.Equal("MD", read.person.title);
            Assert.True(read.isCarePhysician);

            // Saving again restores the main files, so later tests and the running session find
            // them.
            Assert.True(session.usersData.save("system"));
            Assert.True(session.facilityData.save());
        }

        [Fact]
        public void recordSet_isSavedListedAndReadBack()
        {
            recordSet set = new recordSet(session.userId);
            set.friendlyName = "Spring clinic";
            for (int i = 0; i < 2; i++)
            {
                labRecord record = new labRecord("system");
                // Identifiers such as "patient_lastName" land in nested properties, which the
                // read-back checks below (patient.name.last and so on) confirm.
                record.setValue_byIdentifier("patient_lastName", "Patient" + i);
                // Days 4 and 5 give record 1 the date 2020-03-05 and the value "4.1", the values
                // asserted after the read.
                record.setValue_byIdentifier("patient_dateOfBirth", new DateTime(2020, 3, 4 + i));
                record.setValue_byIdentifier("testResult_resultValue", "4." + i);
                set.records.Add(record);
            }
            Assert.True(set.save());

            Assert.Equal(set.fileName, session.getAvailableRecordSetFiles().First());

            // A header read returns the set's id and friendly name but no records.
            recordSet header = fileIO.readRecordSetHeader_fromFile(set.fileName, false);
            Assert.Equal(set.id, header.id);
            Assert.Equal("Spring clinic", header.friendlyName);
            Assert.Empty(header.records);
            Assert.Contains(session.getAvailableRecordSetHeaders(10), x => x.id == set.id);

            // reading keeps the ids of the file and runs no id-generating constructor (the record set's waits for the next second)
            session.setSessionRecordSetData(set.fileName);
            recordSet read = session.activeRecordSet;
            Assert.Equal(set.id, read.id);
            // Both the record ids and their order must match the saved set.
            Assert.Equal(set.records.Select(x => x.id), read.records.Select(x => x.id));
            Assert.Equal("Patient1", read.records[1].patient.name.last);
            Assert.Equal(new DateTime(2020, 3, 5), read.records[1].patient.dateOfBirth);
            Assert.Equal("4.1", read.records[1].testResult.resultValue);
        }

        [Fact]
        public void regionValuesWinOverCountryValues_andTheCountrySchemaServesAStateWithoutItsOwn()
        {
            fixture.useRegion("DE");
            Assert.Equal("DE", session.regionAbbrev);
            // DE overrides the country values, giving 3.5 instead of 3.3.
            Assert.Equal("3.5", session.settingsData.getSetting("BelowDetectionValue"));
            Assert.Equal("65", session.settingsData.getSetting("AboveDetectionValue"));
            // Single shows that the region's gender list replaces the country's list of the same
            // name rather than being added beside it.
            Assert.Single(session.listData.lists, x => x.listName == "gender");
            Assert.Contains(session.listData.lists.Single(x => x.listName == "gender").items, x => x.value == "X");
            Assert.Equal("LNAME", session.recordSchema.fields[0].outputName);
            Assert.Equal(outputFormat.Delimited, session.recordSchema.outputFormat);
            Assert.Equal(fieldDelimiter.pipe, session.recordSchema.outputTextSettings.fieldDelimiter);

            // IL has no schema or settings of its own here, so the US values come back: 3.3,
            // PAT_LAST and Excel output.
            fixture.useRegion("IL");
            Assert.Equal("IL", session.regionAbbrev);
            Assert.Equal("3.3", session.settingsData.getSetting("BelowDetectionValue"));
            Assert.Equal("PAT_LAST", session.recordSchema.fields[0].outputName);
            Assert.Equal(outputFormat.Excel, session.recordSchema.outputFormat);
        }

        [Fact]
        public void geoData_givesRegionsCountiesAndCities_forTheStateWithData_andNoneForAStateWithout()
        {
            geoCountry us = session.allCountries.getCountry("US");
            us.loadRegions(true, false);
            Assert.Equal(56, us.regions.Count);
            Assert.Equal("10", us.regions.Single(x => x.abbrev == "DE").regionCode);

            // DE has counties with cities and postcodes, while IL further down yields none.
            geoRegion de = us.loadRegion("DE", true, true);
            Assert.Equal(new[] { "Kent", "New Castle", "Sussex" }, de.subregions.Select(x => x.name));
            Assert.Equal("10", de.subregions[0].regionCode);
            Assert.Equal(new[] { "Dover", "Smyrna" }, de.subregions[0].cities.Select(x => x.name));
            Assert.Contains("19801", de.postcodes);

            // scope is passed by ref and overwritten by each read. Here it goes from NoCities to
            // CitiesBySubRegion for DE, then back to NoCities for IL.
            geoCityScope scope = geoCityScope.NoCities;
            fileIO.readCitiesPostCodes_fromFile("US", "USA", "DE", ref scope);
            Assert.Equal(geoCityScope.CitiesBySubRegion, scope);

            geoRegion il = us.loadRegion("IL", true, true);
            Assert.Equal("Illinois", il.name);
            Assert.Empty(il.subregions);
            Assert.Empty(il.cities);
            fileIO.readCitiesPostCodes_fromFile("US", "USA", "IL", ref scope);
            Assert.Equal(geoCityScope.NoCities, scope);

            // a country whose cities are kept at the country level
            File.WriteAllText(Path.Combine(appInstance.appData.dataRootPath, "geodata", "XX_cities.json"),
                "[{\"name\":\"Zell\",\"postcodes\":[\"200\"]},{\"name\":\"Aue\",\"postcodes\":[\"100\",\"101\"]}]");
            geoCountry xx = new geoCountry("XX", "XXX", "Country");
            xx.loadCitiesPostalCodes();
            Assert.Equal(new[] { "Aue", "Zell" }, xx.cities.Select(x => x.name));
            Assert.Equal(new[] { "100", "101", "200" }, xx.postcodes);
        }

        #endregion jobs

        #region rules

        [Fact]
        public void geoData_followsTheCountryAsked_andForgetsTheRegionForAnUnknownOne()
        {
            // Starting from DE makes it visible when an unknown region drops the previous one.
            fixture.useRegion("DE");
            // ZZ is not a known US region, so regionAbbrev becomes empty and the active region is
            // no longer DE.
            session.setSessionGeoData("US", "ZZ");
            Assert.Equal(string.Empty, session.regionAbbrev);
            Assert.NotEqual("DE", session.activeRegion.abbrev);

            // An empty region together with another country switches the active country.
            session.setSessionGeoData("CA", string.Empty);
            Assert.Equal("CA", session.countryISO2);
            Assert.Equal("CA", session.activeCountry.ISO2);
            // This puts the session back on US/DE for the tests that follow.
            fixture.useRegion("DE");
        }

        [Fact]
        public void schemaIdentifiers_listEachRequiredGroupAndUserFieldOnce()
        {
            schemaFieldIdentifiersCollection ids = new schemaFieldIdentifiersCollection();
            ids.populate(new List<labRecordField>
            {
                new labRecordField { fieldIdentifier = "carePhysician_fullName", allowEmpty = false },
                new labRecordField { fieldIdentifier = "reporter_fullName", allowEmpty = true },
                new labRecordField { fieldIdentifier = "recorder_fullName", allowEmpty = true },
            });
            // Assert.Single with a value requires exactly one matching entry. The required care
            // physician field shows up once as "carephysician_id", and the reporter and recorder
            // fields together give a single "appuser_fullname".
            Assert.Single(ids.labRecord_required_fieldIDs, "carephysician_id");
            Assert.Single(ids.appUser_fieldIDs, "appuser_fullname");
        }

        [Fact]
        public void settings_unescapeEachStoredEntityOnce()
        {
            settingsData settings = new settingsData("US", "DE");
            // The stored value is escaped twice around apos. One unescape pass turns
            // "A&amp;apos;B" into "A&apos;B", and the expected result shows no second pass runs.
            settings.addOrUpdateSetting("LabName", "A&amp;apos;B &amp; C&lt;");
            Assert.Equal("A&apos;B & C<", settings.getSetting("LabName"));
        }

        [Fact]
        public void missingOrUnreadableFiles_giveEmptyObjects()
        {
            // A file holding invalid JSON must give an empty record set, with empty id and
            // fileName, instead of throwing.
            File.WriteAllText(fixture.recordsFile("broken.dat"), "{ not json");
            recordSet broken = fileIO.readRecordSet_fromFile("broken.dat", false);
            Assert.Equal(string.Empty, broken.id);
            Assert.Equal(string.Empty, broken.fileName);
            Assert.Empty(broken.records);
            File.Delete(fixture.recordsFile("broken.dat"));

            Assert.Equal(string.Empty, fileIO.readRecordSet_fromFile("missing.dat", true).id);
            // Missing schema and settings data yield empty collections, not null.
            Assert.Empty(fileIO.readLabRecordSchema_fromFile("CA", "CAN", null).fields);
            Assert.Empty(fileIO.readSettingsData_fromFile("CA", "CAN", "ON"));
        }

        [Fact]
        public void sessionStorage_keepsTheActiveRecordSetAndSettings_forTheNextStart()
        {
            session.sessionStorageData.addOrUpdateSetting("BelowDetectionValue", "2.5");
            session.recordSetFileName = "next.dat";
            // The new sessionStorage instance created below reads "next.dat" and 2.5 from the
            // file. That shows updateSessionStorageObject persisted these values.
            session.updateSessionStorageObject();

            sessionStorage stored = new sessionStorage();
            Assert.True(stored.load(false));
            Assert.Equal("next.dat", stored.recordSetFileName);
            Assert.Equal("2.5", stored.getSetting("BelowDetectionValue"));

            // Reloading regional data applies the stored session settings over the regional ones,
            // so 2.5 wins.
            session.loadRegionalData();
            Assert.Equal("2.5", session.settingsData.getSetting("BelowDetectionValue"));

            // Clearing, saving and reloading returns settings and the record set file name to
            // their regional defaults for later tests.
            session.sessionStorageData.sessionSettings.Clear();
            session.recordSetFileName = string.Empty;
            session.updateSessionStorageObject();
            session.sessionStorageData.save();
            session.loadRegionalData();
        }

        [Fact]
        public void prohibitedStrings_areAnInputRule_fromTheFirstRead()
        {
            // Setting only the pipe-separated string is enough: hasInputRules is true and the list
            // splits on "|".
            labRecordField field = new labRecordField { prohibitedStrings = "N/A|unknown" };
            Assert.True(field.hasInputRules);
            Assert.Equal(new[] { "N/A", "unknown" }, field.prohibitedStringsList);
        }

        [Fact]
        public void localTimesRoundTripThroughTimeStamps_andIdsStayUnique()
        {
            DateTime local = new DateTime(2026, 7, 1, 12, 30, 15, DateTimeKind.Local);
            Assert.Equal(local, utilities.timeStampToDateTime(utilities.dateTimeToTimeStamp(local)));

            List<string> ids = new List<string>();
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // Ids are collected for one second, and a repeated id would shrink the Distinct count
            // below the full count.
            while (watch.ElapsedMilliseconds < 1000)
                ids.Add(appInstance.getLongId_uniqueToMillisecond());
            // More than two ids proves the loop ran long enough to compare anything.
            Assert.True(ids.Count > 2);
            Assert.Equal(ids.Count, ids.Distinct().Count());

            // a short id counts UTC seconds, so that a local clock turned back repeats none
            Assert.InRange(utilities.base36ToTimeStamp(appInstance.getShortId_uniqueToSecond()) - utilities.dateTimeToTimeStamp(DateTime.Now, 2015), 0, 2);
            System.Collections.Concurrent.ConcurrentBag<string> concurrent = new System.Collections.Concurrent.ConcurrentBag<string>();
            // Each thread takes 200 long ids and one short id, so the two threads add 402 ids in
            // total. All of them must differ even when calls from both threads fall in the same
            // millisecond or second.
            System.Threading.ThreadStart takeIds = () =>
            {
                for (int i = 0; i < 200; i++)
                    concurrent.Add(appInstance.getLongId_uniqueToMillisecond());
                concurrent.Add(appInstance.getShortId_uniqueToSecond());
            };
            System.Threading.Thread[] threads = { new System.Threading.Thread(takeIds), new System.Threading.Thread(takeIds) };
            foreach (System.Threading.Thread thread in threads)
                thread.Start();
            foreach (System.Threading.Thread thread in threads)
                thread.Join();
            Assert.Equal(concurrent.Count, concurrent.Distinct().Count());
        }

        #endregion rules
    }
}
