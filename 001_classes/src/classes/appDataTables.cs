using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace DorveDor
{
    /// <summary>
    /// SINGLETON PATTERN
    /// </summary>
    public sealed class appDataTables : INotifyPropertyChanged
    {
        // singleton storage variable
        private static volatile appDataTables _singleton;
        // singleton storage variable - threadsafe
        private static readonly object _lockObj = new object();

        // data storage variable
        private DataTable _appUsersDataTable = null;
        private DataTable _physFacDataTable = null;
        private DataTable _labRecordsDataTable = null;

        /// <summary>
        /// The constructor is private, so dataTables is the only way to get an instance.
        /// </summary>
        private appDataTables() { }
        // returns instance of this object (for singleton)
        public static appDataTables dataTables
        {
            get
            {
                // The outer check avoids taking the lock once the instance exists. The inner check
                // stops a second thread that waited on the lock from creating another instance.
                if (_singleton == null)
                {
                    lock (_lockObj)
                    {
                        if (_singleton == null)
                            _singleton = new appDataTables();
                    }
                }
                return _singleton;
            }
        }

        // DATA TABLE //
        public DataTable appUsersDataTable
        {
            get
            {
                // The table is built lazily and rebuilt whenever it is null or has no columns.
                // That includes the empty fallback from the catch and any column-less table passed
                // to the setter.
                if (_appUsersDataTable == null || _appUsersDataTable.Columns.Count == 0)
                {
                    // construct the DataTable
                    DataTable dataTable = new DataTable("Users");
                    try
                    {
                        // define new object/variable types to be used in storage of data into the columns
                        Type stringType = System.Type.GetType("System.String");
                        Type doubleType = System.Type.GetType("System.Double");
                        Type dateType = System.Type.GetType("System.DateTime");
                        // define a new data object to be used for data storage
                        DataColumn dataColumn;


                        // instantiate a new data object
                        dataColumn = new DataColumn("id", stringType);
                        // Every row must carry an id. The same applies to the name columns below.
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Full Name", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Last Name", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        dataTable.Columns.Add(dataColumn);
                        // instantiate a new data object
                        dataColumn = new DataColumn("First Name", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);


                        // Any exception while reading the session schema here ends in the catch
                        // below with an empty Users table.
                        models.schemaFieldIdentifiersCollection recordFieldIDs = sessionInstance.sessionData.recordSchema.fieldIdentifiers;
                        bool hasTitle = false;
                        bool hasData = false;
                        bool hasPhone = false;
                        bool hasExt = false;
                        bool hasFax = false;
                        bool hasFaxExt = false;
                        bool hasEmail = false;
                        // size counts the optional reporter columns the schema offers, and Title
                        // counts as one of them. Below, Title is added unless size is at least 2
                        // and none of them is Title. For example, phone plus email without
                        // reporter_title gives size 2 and no Title column. Phone alone gives size
                        // 1, so Title is added anyway. Title plus phone gives size 2, and Title is
                        // kept.
                        int size = 0;

                        if (recordFieldIDs.has_reporter_fieldIDs)
                        {
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_title"))
                            {
                                hasTitle = true;
                                size++;
                            }

                            // All reporter data fields together add only one to size, however many
                            // columns they later produce.
                            if (recordFieldIDs.has_reporter_data_fieldIDs)
                            {
                                hasData = true;
                                size++;
                            }
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_phonewithareacode"))
                            {
                                hasPhone = true;
                                size++;
                            }
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_phoneextension"))
                            {
                                hasExt = true;
                                size++;
                            }
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_faxwithareacode"))
                            {
                                hasFax = true;
                                size++;
                            }
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_faxextension"))
                            {
                                hasFaxExt = true;
                                size++;
                            }
                            if (recordFieldIDs.reporter_fieldIDs.Contains("reporter_email"))
                            {
                                hasEmail = true;
                                size++;
                            }
                        }


                        // do not add 'Title' column if all the following is true - specifically, show Title column anyway if there are no extra columns
                        if (!(size >= 2 && !hasTitle))
                        {
                            // instantiate a new data object
                            dataColumn = new DataColumn("Title", stringType);
                            // When the Title column is present, every row must supply a Title
                            // value.
                            dataColumn.AllowDBNull = false;
                            dataColumn.Caption = dataColumn.ColumnName;
                            // add the column to the datatable
                            dataTable.Columns.Add(dataColumn);
                        }

                        if (recordFieldIDs.has_reporter_fieldIDs)
                        {
                            string userFieldDisplayName = String.Empty;

                            // instantiate a new data object
                            models.fieldDataType datatype;
                            models.labRecordField fieldID;
                            if (hasData)
                            {
                                foreach (string fieldIdent in recordFieldIDs.reporter_data_fieldIDs)
                                {
                                    // The identifier is lower-cased but fieldIdent is not, so
                                    // entries in reporter_data_fieldIDs only match if they are
                                    // already lower case. Identifiers with no matching field are
                                    // skipped and get no column.
                                    fieldID = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fieldIdent);
                                    if (fieldID == null)
                                        continue;
                                    userFieldDisplayName = fieldID.displayName;
                                    datatype = fieldID.fieldType;

                                    // instantiate a new data object
                                    dataColumn = new DataColumn(userFieldDisplayName);
                                    // The column is named by the field's display name. If that
                                    // matches a column already added, such as "Email" or "Title",
                                    // Columns.Add throws and the whole Users table falls back to
                                    // the empty one in the catch.
                                    dataColumn.Caption = dataColumn.ColumnName;
                                    switch (datatype)
                                    {
                                        case models.fieldDataType.numeric:
                                            dataColumn.DataType = doubleType;
                                            dataColumn.AllowDBNull = true;
                                            break;
                                        case models.fieldDataType.datetime:
                                            dataColumn.DataType = dateType;
                                            dataColumn.AllowDBNull = true;
                                            break;
                                        // Text and other types keep DataColumn's default
                                        // AllowDBNull, which is true.
                                        default:
                                            dataColumn.DataType = stringType;
                                            break;
                                    }
                                    dataTable.Columns.Add(dataColumn);
                                }
                            }

                            if (hasPhone)
                            {
                                // instantiate a new data object
                                dataColumn = new DataColumn("Phone Number", doubleType);
                                dataColumn.AllowDBNull = true;
                                dataColumn.Caption = dataColumn.ColumnName;
                                // add the column to the datatable
                                dataTable.Columns.Add(dataColumn);
                            }
                            if (hasExt)
                            {
                                // instantiate a new data object
                                dataColumn = new DataColumn("Ext.", stringType);
                                dataColumn.AllowDBNull = false;
                                dataColumn.Caption = dataColumn.ColumnName;
                                // add the column to the datatable
                                dataTable.Columns.Add(dataColumn);
                            }
                            if (hasFax)
                            {
                                // instantiate a new data object
                                dataColumn = new DataColumn("Fax Number", doubleType);
                                dataColumn.AllowDBNull = true;
                                dataColumn.Caption = dataColumn.ColumnName;
                                // add the column to the datatable
                                dataTable.Columns.Add(dataColumn);
                            }
                            if (hasFaxExt)
                            {
                                // instantiate a new data object
                                dataColumn = new DataColumn("Fax Ext.", stringType);
                                dataColumn.AllowDBNull = false;
                                dataColumn.Caption = dataColumn.ColumnName;
                                // add the column to the datatable
                                dataTable.Columns.Add(dataColumn);
                            }
                            if (hasEmail)
                            {
                                // instantiate a new data object
                                dataColumn = new DataColumn("Email", stringType);
                                dataColumn.AllowDBNull = true;
                                dataColumn.Caption = dataColumn.ColumnName;
                                // add the column to the datatable
                                dataTable.Columns.Add(dataColumn);
                            }
                        }


                        // finally, assign the data table to be returned from this completed function
                        _appUsersDataTable = dataTable;
                    }
                    catch (Exception ex)
                    {
                        // Columns added so far live only in the local table and are dropped. The
                        // replacement has no columns, so the next get sees Columns.Count == 0 and
                        // tries to build again.
                        logging.log_exception("appDataTables.appUsersDataTable : Cannot create DataTable object.", ex);
                        _appUsersDataTable = new DataTable("Users");
                    }
                }
                return _appUsersDataTable;
            }
            // Assigning null or a table without columns does not stick, because the next get
            // builds a fresh schema.
            set { _appUsersDataTable = value; }
        }

        public DataTable physFacDataTable
        {
            get
            {
                // Same lazy-build rule as the Users table. Every column here rejects DBNull, so
                // each row has to supply all of them, and an empty string is accepted.
                if (_physFacDataTable == null || _physFacDataTable.Columns.Count == 0)
                {
                    // construct the DataTable
                    DataTable dataTable = new DataTable("PhysiciansFacilities");
                    try
                    {
                        // define new object/variable types to be used in storage of data into the columns
                        Type stringType = System.Type.GetType("System.String");
                        // define a new data object to be used for data storage
                        DataColumn dataColumn;


                        // instantiate a new data object
                        dataColumn = new DataColumn("id", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("physFacType", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Resource Type", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("PhysicianContact", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Facility", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Phone Number", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Address 1", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("Address 2", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("City", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("State", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // finally, assign the data table to be returned from this completed function
                        _physFacDataTable = dataTable;
                    }
                    catch (Exception ex)
                    {
                        logging.log_exception("appDataTables.physFacDataTable : Cannot create DataTable object.", ex);
                        _physFacDataTable = new DataTable("PhysiciansFacilities");
                    }
                }
                return _physFacDataTable;
            }
            set { _physFacDataTable = value; }
        }


        public DataTable labRecordsDataTable
        {
            get
            {
                // Same lazy-build rule as the Users table. The columns after id and isComplete
                // depend on the session schema and settings, so a rebuild can yield a different
                // layout.
                if (_labRecordsDataTable == null || _labRecordsDataTable.Columns.Count == 0)
                {
                    // construct the DataTable
                    DataTable dataTable = new DataTable("LabRecords");
                    try
                    {
                        // define new object/variable types to be used in storage of data into the columns
                        Type stringType = System.Type.GetType("System.String");
                        Type boolType = System.Type.GetType("System.Boolean");
                        Type dateType = System.Type.GetType("System.DateTime");
                        models.labRecordSchema schema = sessionInstance.sessionData.recordSchema;
                        // define a new data object to be used for data storage
                        DataColumn dataColumn;
                        List<models.settingItem> lstAppSettings = sessionInstance.sessionData.settingsData.settings;

                        // instantiate a new data object
                        dataColumn = new DataColumn("id", stringType);
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);

                        // instantiate a new data object
                        dataColumn = new DataColumn("isComplete", boolType);
                        // isComplete rejects DBNull, so new rows need an explicit true or false.
                        dataColumn.AllowDBNull = false;
                        dataColumn.Caption = dataColumn.ColumnName;
                        // add the column to the datatable
                        dataTable.Columns.Add(dataColumn);


                        string outputFieldID = String.Empty;
                        List<models.labRecordField> fields = schema.fields;
                        // Perform the sort on the list
                        fields.Sort((x, y) => x.outputPosition.CompareTo(y.outputPosition));
                        foreach (models.labRecordField fieldDef in fields)
                        {
                            // outputFieldID is passed by ref and reused across iterations. Its
                            // value after the call becomes the column name.
                            exporters.getFlatFile_outputName(fieldDef, lstAppSettings, ref outputFieldID);
                            // Stripping these characters can make two names equal, for example
                            // "A/B" and "AB" both become "AB". Columns.Add then throws
                            // DuplicateNameException and the catch below leaves an empty table.
                            outputFieldID = outputFieldID.Replace("/", "");
                            outputFieldID = outputFieldID.Replace("#", "");
                            outputFieldID = outputFieldID.Replace("'", "");

                            // instantiate a new data object
                            dataColumn = new DataColumn(outputFieldID);
                            dataColumn.Caption = dataColumn.ColumnName;
                            dataColumn.AllowDBNull = false;
                            // Numeric fields are stored as strings here, unlike the Users table
                            // where they become doubles. Only datetime columns accept DBNull;
                            // every other field column requires a value in each row.
                            switch (fieldDef.fieldType)
                            {
                                case models.fieldDataType.text:
                                case models.fieldDataType.numeric:
                                case models.fieldDataType.list:
                                    dataColumn.DataType = stringType;
                                    break;
                                case models.fieldDataType.datetime:
                                    dataColumn.DataType = dateType;
                                    dataColumn.AllowDBNull = true;
                                    break;
                                default:
                                    dataColumn.DataType = stringType;
                                    break;
                            }

                            // add the column to the datatable
                            dataTable.Columns.Add(dataColumn);
                        }


                        // finally, assign the data table to be returned from this completed function
                        _labRecordsDataTable = dataTable;
                    }
                    catch (Exception ex)
                    {
                        logging.log_exception("appDataTables.labRecordsDataTable : Cannot create DataTable object.", ex);
                        _labRecordsDataTable = new DataTable("LabRecords");
                    }
                }
                return _labRecordsDataTable;
            }
            set { _labRecordsDataTable = value; }
        }

        // Create the OnPropertyChanged event handler:
        public void notifyAppUsersDataChanged()
        {
            // These public methods raise PropertyChanged. Nothing in this class raises it when a
            // table is rebuilt or set, so callers must invoke them after changing data.
            NotifyAppUsersDataChanged();
        }
        public void notifyPhysiciansFacilitiesDataChanged()
        {
            NotifyPhysiciansFacilitiesDataChanged();
        }
        public void notifyLabRecordsDataChanged()
        {
            NotifyLabRecordsDataChanged();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyAppUsersDataChanged()
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // "dg_appUsers" is not a property of this class. Listeners must compare against
                // this exact string.
                handler(this, new PropertyChangedEventArgs("dg_appUsers"));
            }
        }

        private void NotifyPhysiciansFacilitiesDataChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // "dg_physFac" is a fixed string that listeners must match, not a property name
                // here.
                handler(this, new PropertyChangedEventArgs("dg_physFac"));
            }
        }
        private void NotifyLabRecordsDataChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // "dg_labRecords" is a fixed string that listeners must match, not a property name
                // here.
                handler(this, new PropertyChangedEventArgs("dg_labRecords"));
            }
        }
    }
}
