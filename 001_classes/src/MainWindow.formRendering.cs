/*
 * Builds the data-entry controls for the lab record form and for the physician, facility and app
 * user forms from the session's record schema, placing them into column grids and registering them
 * with the form's control lists and validation handlers. For a lab record, renderLabRecordField is
 * called once per schema field. It reads the field identifier's prefix and suffix to pick a shared
 * picker, a radio-button result group, an address lookup, a list or date control, or a plain text
 * box. A set of caller-owned ref flags makes sure each shared control is built only once per form.
 * The physician/facility and app user renderers clear their column grids and then lay out sections
 * in a fixed order through row-adding helpers, threading one pending-row flag through every call.
 */
namespace DorveDor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.IO.Compression;
    using static DorveDor.modelBinding;
    using models;
    using DorveDor;

    /// <summary>
    /// <para>Programming logic for the MainWindow class of the Lead Care Report application.</para>
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// <para>Renders individual lab record field control(s) on the lab record data form (labRec_grid_formFields_1, labRec_grid_formFields_2).</para>
        /// </summary>
        /// <param name="schemaField">Schema field (data element) description to use for lab record rendering.</param>
        /// <param name="setAsFocusControl">Whether to set the lab record field control as the (initial) focus control of labRecordForm.</param>
        /// <param name="labResult_rendered">Tracking flag to ensure only one lab result radio button group is rendered on the labRecForm.</param>
        /// <param name="carePhys_rendered">Tracking flag to ensure only one care physician displayer is rendered on the labRecForm.</param>
        /// <param name="otherPhys_rendered">Tracking flag to ensure only one other physician displayer is rendered on the labRecForm.</param>
        /// <param name="collectionFac_rendered">Tracking flag to ensure only one collection facility displayer is rendered on the labRecForm.</param>
        /// <param name="analysisFac_rendered">Tracking flag to ensure only one analysis facility displayer is rendered on the labRecForm.</param>
        /// <param name="otherFac_rendered">Tracking flag to ensure only one other facility displayer is rendered on the labRecForm.</param>
        /// <remarks>
        /// <para>This method relies on the fieldIdentifier for specific labRecordFields to identify special classes of fields that need to be represented
        /// by particular controls or control groups on the assessment form. Several fields create a group of radio buttons, and others are 'displayers' for
        /// multipart data entities (physician, facilities) that are managed using buttons that display and hide 'pickers' that allow the user to select from a
        /// list of saved entries or create a new one. Reporting fields also require input rules which are not generically recognizable - any field dependent
        /// on the lab result (or having no fieldIdentifier) besides the lab result fields will need these rules added in the labRecordForm_connectFormData() method.</para>
        /// </remarks>
        public void renderLabRecordField(labRecordField schemaField, ref bool setAsFocusControl, ref bool labResult_rendered,
            ref bool carePhys_rendered, ref bool otherPhys_rendered, ref bool collectionFac_rendered, ref bool analysisFac_rendered, ref bool otherFac_rendered)
        {
            // Which of the three lab record column grids receives this field's control; the rest
            // of the method adds controls only to this grid.
            Grid fieldsGrid;
            // Only 2 and 3 get their own column here; every other value, including 1, lands in the
            // first column through the default case.
            int targetColumn = schemaField.displayColumn.Parse<int>(1);
            switch (targetColumn)
            {
                case 2:
                    fieldsGrid = DynamicFields.get_FieldsGrid(labRec_grid_formFields_2, 0, 0); // col 0 or 1, row ignored
                    break;
                case 3:
                    fieldsGrid = DynamicFields.get_FieldsGrid(labRec_grid_formFields_3, 0, 0);
                    break;
                default:
                    fieldsGrid = DynamicFields.get_FieldsGrid(labRec_grid_formFields_1, 0, 0);
                    break;
            }

            // The identifier is lowercased once here, so every comparison below is written against
            // lowercase literals and must stay lowercase.
            string fieldID = schemaField.fieldIdentifier.ToLower().ParseToString(true);
            char[] splitChars = { '_' };
            // RemoveEmptyEntries drops the empty parts that doubled or trailing underscores would
            // produce. The identifier must still contain at least one non-underscore character,
            // because the first part is read unconditionally on the next line.
            string[] fieldIDParts = fieldID.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
            // The first part plus an underscore is the section prefix, such as "patient_", used
            // below to route fields to the physician/facility pickers or to skip whole sections.
            string fieldIDPrefix = fieldIDParts[0] + "_";
            string idPrefix = string.Empty;
            string fieldName = string.Empty;
            string fieldNameLabel = string.Empty;

            // With three or more parts the first two parts form the prefix. For example,
            // "carephysician_ident_npi" gives idPrefix "carephysician_ident_" and fieldName "npi",
            // while "patient_city" takes the else branch and gives fieldNameLabel "patient_" and
            // fieldName "city".
            if (fieldIDParts.Length > 2)
            {
                idPrefix = fieldIDPrefix + fieldIDParts[1] + "_";
                fieldNameLabel = idPrefix;
                // Replace removes every occurrence of the prefix, not only the leading one, so
                // fieldName is the identifier minus all copies of that prefix text.
                fieldName = fieldID.Replace(idPrefix, "");
            }
            else
            {
                // fieldNameLabel keeps the section prefix so the address branch can build sibling
                // identifiers such as "patient_countycode" from it.
                fieldNameLabel = fieldIDPrefix;
                fieldName = fieldID.Replace(fieldIDPrefix, "");
            }

            // Exclude 'lab record' prefixes from displaying here:
            if (fieldIDPrefix == "recordset_" || fieldIDPrefix == "export_" || fieldIDPrefix == "reporter_" 
                || fieldIDPrefix == "recorder_" || fieldIDPrefix == "reportingfacility_"
                || fieldID == "patient_ageinmonths" || fieldID == "patient_ageinyears")
                return;

            // Set to true only by switch defaults that match nothing; when true, the control built
            // in that branch is not registered with the form.
            bool is_missingRenderInstructions = false;

            // labRecordFields with idPrefix are physician/facility rendering instructions:
            if (fieldIDPrefix == "carephysician_" || fieldIDPrefix == "otherphysician_"
                || fieldIDPrefix == "collectionfacility_" || fieldIDPrefix == "analysisfacility_"
                || fieldIDPrefix == "otherfacility_")
            { 
                // Every field with one of these five prefixes ends in this block, but at most one
                // picker per prefix is built. The first field of that prefix creates it, and later
                // fields of the same prefix leave fieldsPicker null and return without adding
                // anything.
                is_missingRenderInstructions = false;
                ComboBox fieldsPicker = null;
                string pfType_name = string.Empty;
                bool pfType_required = false;

                // Each case follows the same steps: take the schema's singular display name or a
                // built-in fallback, look up whether the entity's "_id" identifier is required,
                // build the picker, then set the matching ref flag so later fields of that prefix
                // are skipped.
                switch (fieldIDPrefix)
                {
                    case "carephysician_":
                        // The flag is owned by the caller and must start false for each new form
                        // render, or no care physician picker will appear.
                        if (!carePhys_rendered)
                        {
                            pfType_name = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.carePhysician_singularName;
                            // A blank or whitespace name from the schema settings falls back to a
                            // fixed label, so the picker always has caption text.
                            if (string.IsNullOrWhiteSpace(pfType_name))
                                pfType_name = "Physician";
                            // Whether the picker is required comes from the presence of
                            // "carephysician_id" in the lab record required list, not from the
                            // allowEmpty setting of the field that triggered rendering.
                            pfType_required = sessionInstance.sessionData.recordSchema.fieldIdentifiers.labRecord_required_fieldIDs.Contains("carephysician_id");
                            // The hint comes from whichever carephysician_ field happens to be
                            // rendered first, since later fields of this prefix never reach this
                            // call.
                            fieldsPicker = DynamicFields.add_physicianFacility_ComboBoxField(fieldsGrid, physicianFacilityType.CarePhysician, 0, pfType_name,
                                schemaField.displayHint, pfType_required, null, 100, 182);
                            carePhys_rendered = true;
                        }
                        break;
                    case "otherphysician_":
                        if (!otherPhys_rendered)
                        {
                            // Same steps as the care physician case, with the other-physician
                            // settings name and the "otherphysician_id" requirement.
                            pfType_name = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.otherPhysician_singularName;
                            if (string.IsNullOrWhiteSpace(pfType_name))
                                pfType_name = "Other Physician";
                            pfType_required = sessionInstance.sessionData.recordSchema.fieldIdentifiers.labRecord_required_fieldIDs.Contains("otherphysician_id");
                            fieldsPicker = DynamicFields.add_physicianFacility_ComboBoxField(fieldsGrid, physicianFacilityType.OtherPhysician, 0, pfType_name,
                                schemaField.displayHint, pfType_required, null, 100, 182);
                            otherPhys_rendered = true;
                        }
                        break;
                    case "collectionfacility_":
                        if (!collectionFac_rendered)
                        {
                            // Same steps as the care physician case, with the collection facility
                            // settings name and the "collectionfacility_id" requirement.
                            pfType_name = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.collectionFacility_singularName;
                            if (string.IsNullOrWhiteSpace(pfType_name))
                                pfType_name = "Collection Facility";
                            pfType_required = sessionInstance.sessionData.recordSchema.fieldIdentifiers.labRecord_required_fieldIDs.Contains("collectionfacility_id");
                            fieldsPicker = DynamicFields.add_physicianFacility_ComboBoxField(fieldsGrid, physicianFacilityType.CollectionFacility, 0, pfType_name,
                                schemaField.displayHint, pfType_required, null, 100, 182);
                            collectionFac_rendered = true;
                        }
                        break;
                    case "analysisfacility_":
                        if (!analysisFac_rendered)
                        {
                            // Same steps as the care physician case, with the analysis facility
                            // settings name and the "analysisfacility_id" requirement.
                            pfType_name = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.analysisFacility_singularName;
                            if (string.IsNullOrWhiteSpace(pfType_name))
                                pfType_name = "Analysis Facility";
                            pfType_required = sessionInstance.sessionData.recordSchema.fieldIdentifiers.labRecord_required_fieldIDs.Contains("analysisfacility_id");
                            fieldsPicker = DynamicFields.add_physicianFacility_ComboBoxField(fieldsGrid, physicianFacilityType.AnalysisFacility, 0, pfType_name,
                                schemaField.displayHint, pfType_required, null, 100, 182);
                            analysisFac_rendered = true;
                        }
                        break;
                    case "otherfacility_":
                        if (!otherFac_rendered)
                        {
                            // Same steps as the care physician case, with the other facility
                            // settings name and the "otherfacility_id" requirement.
                            pfType_name = sessionInstance.sessionData.recordSchema.physicianFacilitySettings.otherFacility_singularName;
                            if (string.IsNullOrWhiteSpace(pfType_name))
                                pfType_name = "Other Facility";
                            pfType_required = sessionInstance.sessionData.recordSchema.fieldIdentifiers.labRecord_required_fieldIDs.Contains("otherfacility_id");
                            fieldsPicker = DynamicFields.add_physicianFacility_ComboBoxField(fieldsGrid, physicianFacilityType.OtherFacility, 0, pfType_name,
                                schemaField.displayHint, pfType_required, null, 100, 182);
                            otherFac_rendered = true;
                        }
                        break;
                    default:
                        is_missingRenderInstructions = true;
                        break;
                }

                // fieldsPicker is null whenever the flag for this prefix was already set, so the
                // handler wiring and registration below run once per picker.
                if (!is_missingRenderInstructions && fieldsPicker != null)
                {
                    // Add a validation handler here
                    fieldsPicker.AddHandler(System.Windows.Controls.TextBox.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                    // Add a physician/facility selection change handler here:
                    fieldsPicker.SelectionChanged += new SelectionChangedEventHandler(physicianFacility_ComboBox_SelectionChanged);

                    // Registering the combo box in comboBox_Controls is what links it with the
                    // other lab record form controls held in that list.
                    labRecordForm.comboBox_Controls.Add(fieldsPicker);
                    // This method never clears setAsFocusControl. While the caller keeps it true,
                    // each registered control replaces the previous focusControl, so the last one
                    // rendered wins.
                    if (setAsFocusControl)
                        labRecordForm.focusControl = fieldsPicker;
                }
                return;
            }

            // labRecordFields assigned to the Lab Results group column render as a radio button group:
            string fieldLabel = string.Empty;
            string fieldHint = string.Empty;
            // Any of the three result identifiers triggers one shared radio-button group, so the
            // schema can list them in any order and the group is still built once.
            if (fieldID == "testresult_resultbelowdetection" || fieldID == "testresult_resultvalue" || fieldID == "testresult_resultabovedetection")
            {
                // labResult_rendered is caller-owned. Once set, the other two result identifiers
                // return immediately without adding controls.
                if (!labResult_rendered)
                {
                    fieldLabel = "Test Result";
                    fieldHint = string.Empty;
                    // The label and hint always come from the testresult_resultvalue field,
                    // whichever of the three identifiers triggered rendering. If that field is
                    // absent, "Test Result" and an empty hint are used.
                    labRecordField fieldResultValue = session.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == "testresult_resultvalue");
                    if (fieldResultValue != null)
                    {
                        fieldLabel = fieldResultValue.displayName;
                        fieldHint = fieldResultValue.displayHint;
                    }
                    
                    // Add the Below Detection Limit, Test Result (blood lead level), and Above Detection Limit radio and textbox controls:
                    List<Control> resultRadioBtnControls = DynamicFields.add_BelowDetectionHandling_LabResultFields(fieldsGrid,
                        "testResult_", fieldLabel, fieldHint, 100);

                    // The returned list mixes text boxes and radio buttons; each control is sorted
                    // by type and name into the lab record form's slots and handler wiring.
                    foreach (Control resultRadioBtnControl in resultRadioBtnControls)
                    {
                        // The text box names are compared in lowercase because the group was built
                        // with the mixed-case "testResult_" prefix.
                        if (resultRadioBtnControl is TextBox)
                        {
                            TextBox textBox = (TextBox)resultRadioBtnControl;
                            // The below- and above-detection text boxes are stored only as form
                            // properties. They get no handlers here and are not added to
                            // textBox_Controls.
                            if (textBox.Name.ToLower() == "testresult_belowdetectionvalue")
                            {
                                labRecordForm.belowDetectionValue_textBox = textBox;
                            }
                            else if (textBox.Name.ToLower() == "testresult_abovedetectionvalue")
                            {
                                labRecordForm.aboveDetectionValue_textBox = textBox;
                            }
                            else if (textBox.Name.ToLower() == "testresult_resultvalue")
                            {
                                // Only the main result value box is validated on focus loss and
                                // text change, and only it can become the focus control.
                                textBox.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                                textBox.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                                if (setAsFocusControl)
                                    labRecordForm.focusControl = textBox;
                                labRecordForm.textBox_Controls.Add(textBox);
                            }
                        }
                        // This is a separate if rather than an else, but a control cannot be both
                        // a TextBox and a RadioButton, so each control is handled by at most one
                        // branch.
                        if (resultRadioBtnControl is RadioButton)
                        {
                            RadioButton radioBtn = (RadioButton)resultRadioBtnControl;
                            // Each radio button validates the result on Checked, so switching
                            // between below-detection, value and above-detection re-runs
                            // validation.
                            radioBtn.Checked += new RoutedEventHandler(validateResultValueRadioBtn_OnChecked);
                            labRecordForm.radioButton_Controls.Add(radioBtn);
                        }
                    }
                    // The flag is set only after all controls are wired, and it is set even if the
                    // returned list was empty.
                    labResult_rendered = true;
                }
                // Returning here keeps the result fields out of the generic text box rendering
                // below, whichever branch ran.
                return;
            }

            // Label for all other multi-field groups:
            fieldLabel = schemaField.displayName.ParseToString(true);
            // The display name is preferred; a blank one falls back to the output name, so a label
            // is found whenever either is set.
            if (string.IsNullOrWhiteSpace(fieldLabel))
                fieldLabel = schemaField.outputName.ParseToString(true);

            fieldHint = schemaField.displayHint.ParseToString(true);
            // Required is simply the inverse of allowEmpty, and it is passed to every control
            // builder below.
            bool fieldRequired = true;
            if (schemaField.allowEmpty)
                fieldRequired = false;

            // Render address info:
            if (fieldName == "city" || fieldName == "countyname" || fieldName == "countycode" 
                || fieldName == "statename" || fieldName == "stateabbr" || fieldName == "statecode" 
                || fieldName == "countryname" || fieldName == "countryiso2" || fieldName == "countryiso3" 
                || fieldName == "zipcode" || fieldName == "zipplus4") 
            {
                // The address branch is entered by suffix alone, so any section prefix (patient,
                // guardian and so on) with a city, county, state, country or postcode suffix is
                // rendered here.
                ComboBox addrComboBox = null;

                // Name and code variants of the same place share one case and one control, so a
                // schema listing both county name and county code gets a combo box for each, both
                // identified by the "countycode" identifier.
                switch (fieldName)
                {
                    case "city":
                        // Without a city list for the active region there is nothing to pick from,
                        // so a free text box with the field's own validation is built instead of a
                        // combo box.
                        if (session.activeRegion.cities.Count == 0)
                        {
                            TextBox textBoxField = DynamicFields.add_TextBoxField(fieldsGrid, fieldID, 0, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                            // && binds tighter than ||, so focus-loss validation is attached when
                            // the field is required or any one numeric or length limit is set and
                            // positive. For example, allowEmpty true with minimumLength 3 attaches
                            // it, while a minimumNumericValue of 0 or less does not count.
                            if (!schemaField.allowEmpty || schemaField.minimumLength.HasValue && schemaField.minimumLength.Parse<int>(0) > 0
                                || !string.IsNullOrWhiteSpace(schemaField.prohibitedStrings) || schemaField.minimumNumericValue.HasValue
                                && schemaField.minimumNumericValue.Parse<double>(0) > 0 || schemaField.maximumNumericValue.HasValue
                                && schemaField.maximumNumericValue.Parse<double>(0) > 0 || schemaField.minimumDecimalPlaces.HasValue
                                && schemaField.minimumDecimalPlaces.Parse<int>(0) > 0 || schemaField.maximumDecimalPlaces.HasValue
                                && schemaField.maximumDecimalPlaces.Parse<int>(0) > 0)
                            {
                                textBoxField.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                            }
                            // Live per-keystroke validation is added only for fields with input
                            // rules, separate from the focus-loss check above.
                            if (schemaField.hasInputRules)
                            {
                                textBoxField.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                            }
                            // This text box is registered here because addrComboBox stays null on
                            // this path and the shared combo box registration below is skipped.
                            labRecordForm.textBox_Controls.Add(textBoxField);
                            if (setAsFocusControl)
                                labRecordForm.focusControl = textBoxField;
                        }
                        else
                        {
                            // The combo box built here is wired and registered after the switch,
                            // together with the other address combo boxes.
                            addrComboBox = DynamicFields.add_geoCity_ComboBoxField(fieldsGrid, fieldID, true, 0, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                        }
                        break;
                    // Both county suffixes build a control with the "countycode" identifier under
                    // the same section prefix, for example "patient_countycode" for
                    // "patient_countyname".
                    case "countyname":
                    case "countycode":
                        addrComboBox = DynamicFields.add_geoSubRegion_ComboBoxField(fieldsGrid, fieldNameLabel + "countycode", true,
                            DynamicFields.geoListValueType.codeValue, 0, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                        break;
                    case "statename":
                    case "stateabbr":
                    case "statecode":
                        // State name, abbreviation and code all map to one control identified by
                        // "stateabbr" under the field's section prefix.
                        addrComboBox = DynamicFields.add_geoRegion_ComboBoxField(fieldsGrid, fieldNameLabel + "stateabbr", false,
                            DynamicFields.geoListValueType.geoName, DynamicFields.geoListValueType.abbrev, 182, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                        break;
                    case "countryname":
                    case "countryiso2":
                    case "countryiso3":
                        // Country name and both ISO code forms map to one control identified by
                        // "countryiso2" under the field's section prefix.
                        addrComboBox = DynamicFields.add_geoCountry_ComboBoxField(fieldsGrid, fieldNameLabel + "countryiso2", false,
                            DynamicFields.geoListValueType.abbrev, 182, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                        break;
                    case "zipcode":
                    case "zipplus4":
                        // A ZIP code or ZIP+4 field becomes free text when the active region has
                        // no postcode list, following the same validation rules as the city text
                        // box.
                        if (session.activeRegion.postcodes.Count == 0)
                        {
                            // Unlike the other builders in this method, this call passes 100
                            // rather than 0 as its fourth argument.
                            TextBox textBoxField = DynamicFields.add_TextBoxField(fieldsGrid, fieldID, 100, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                            if (!schemaField.allowEmpty || schemaField.minimumLength.HasValue && schemaField.minimumLength.Parse<int>(0) > 0
                            || !string.IsNullOrWhiteSpace(schemaField.prohibitedStrings) || schemaField.minimumNumericValue.HasValue
                            && schemaField.minimumNumericValue.Parse<double>(0) > 0 || schemaField.maximumNumericValue.HasValue
                            && schemaField.maximumNumericValue.Parse<double>(0) > 0 || schemaField.minimumDecimalPlaces.HasValue
                            && schemaField.minimumDecimalPlaces.Parse<int>(0) > 0 || schemaField.maximumDecimalPlaces.HasValue
                            && schemaField.maximumDecimalPlaces.Parse<int>(0) > 0)
                            {
                                textBoxField.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                            }
                            if (schemaField.hasInputRules)
                            {
                                textBoxField.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                            }
                            labRecordForm.textBox_Controls.Add(textBoxField);
                            if (setAsFocusControl)
                                labRecordForm.focusControl = textBoxField;
                        }
                        else
                        {
                            // With a postcode list present, the lookup combo box keeps the field's
                            // own identifier, unlike the county, state and country cases that
                            // rename it.
                            addrComboBox = DynamicFields.add_geoPostalCode_ComboBoxField(fieldsGrid, fieldID, true, 100, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                        }
                        break;
                    default:
                        addrComboBox = null;
                        is_missingRenderInstructions = true;
                        break;
                }

                // Only combo boxes reach this block; the text-box fallbacks for city and postcode
                // already registered themselves inside the switch.
                if (!is_missingRenderInstructions && addrComboBox != null)
                {
                    // The same required-or-positive-limit test as the text boxes decides whether
                    // focus-loss validation is attached to the combo box.
                    if (!schemaField.allowEmpty || schemaField.minimumLength.HasValue && schemaField.minimumLength.Parse<int>(0) > 0
                        || !string.IsNullOrWhiteSpace(schemaField.prohibitedStrings) || schemaField.minimumNumericValue.HasValue
                        && schemaField.minimumNumericValue.Parse<double>(0) > 0 || schemaField.maximumNumericValue.HasValue
                        && schemaField.maximumNumericValue.Parse<double>(0) > 0 || schemaField.minimumDecimalPlaces.HasValue
                        && schemaField.minimumDecimalPlaces.Parse<int>(0) > 0 || schemaField.maximumDecimalPlaces.HasValue
                        && schemaField.maximumDecimalPlaces.Parse<int>(0) > 0)
                    {
                        addrComboBox.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                    }
                    // Add a validation handler here:
                    addrComboBox.AddHandler(System.Windows.Controls.TextBox.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));

                    // Every address combo box registered here gets the text-changed validation
                    // handler above, whether or not the field has input rules.
                    labRecordForm.comboBox_Controls.Add(addrComboBox);
                    if (setAsFocusControl)
                        labRecordForm.focusControl = addrComboBox;
                }
                // The address branch ends here, so address suffixes never fall through to the
                // data-type switch below.
                return;
            }

            // All remaining fields are rendered by schema data type: list becomes a lookup combo
            // box, datetime a date picker, and anything else a text box.
            fieldDataType formFieldType = schemaField.fieldType;
            switch (formFieldType)
            { 
                case fieldDataType.list: // lookup combo box:
                    ComboBox listComboBox = null;
                    is_missingRenderInstructions = false;
                    // The list name selects which item list fills the combo box.
                    string schemaItemList = schemaField.listName.ParseToString(true);
                    // A list field without a list name renders nothing and registers nothing, so
                    // it is absent from the form.
                    if (!string.IsNullOrWhiteSpace(schemaItemList))
                    {
                        // This list builder call takes one fewer argument than the other combo box
                        // builders in this method.
                        listComboBox = DynamicFields.add_itemList_ComboBoxField(fieldsGrid, fieldID, schemaItemList, 0, fieldLabel, fieldHint, fieldRequired, 100, 182);
                        // The same required-or-positive-limit test used for text boxes decides
                        // whether focus-loss validation is attached.
                        if (!schemaField.allowEmpty || schemaField.minimumLength.HasValue && schemaField.minimumLength.Parse<int>(0) > 0
                            || !string.IsNullOrWhiteSpace(schemaField.prohibitedStrings) || schemaField.minimumNumericValue.HasValue
                            && schemaField.minimumNumericValue.Parse<double>(0) > 0 || schemaField.maximumNumericValue.HasValue
                            && schemaField.maximumNumericValue.Parse<double>(0) > 0 || schemaField.minimumDecimalPlaces.HasValue
                            && schemaField.minimumDecimalPlaces.Parse<int>(0) > 0 || schemaField.maximumDecimalPlaces.HasValue
                            && schemaField.maximumDecimalPlaces.Parse<int>(0) > 0)
                        {
                            listComboBox.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                        }
                        // Add a validation handler here:
                        listComboBox.AddHandler(System.Windows.Controls.TextBox.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));

                        labRecordForm.comboBox_Controls.Add(listComboBox);
                        if (setAsFocusControl)
                            labRecordForm.focusControl = listComboBox;
                    }
                    break;
                case fieldDataType.datetime:
                    // Date pickers ignore the length and numeric limits. Focus-loss validation
                    // depends only on allowEmpty.
                    DatePicker datePickerField = DynamicFields.add_DatePickerField(fieldsGrid, fieldID, 0, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                    if (!schemaField.allowEmpty)
                    {
                        datePickerField.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                    }
                    // Every date picker gets this key handler, whether or not the field is
                    // required.
                    datePickerField.PreviewKeyDown += new KeyEventHandler(datePicker_OpenCalendarOnEnter);
                    // Only these five lab and patient dates get the selected-date validation
                    // handler; other date fields are checked only on focus loss when required.
                    if (fieldID == "testresult_reportingdate" || fieldID == "testresult_analysisdate" || fieldID == "testresult_collectiondate"
                        || fieldID == "patient_dateofbirth" || fieldID == "patient_followupdate")
                    { 
                        datePickerField.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(validateLabTestDatePicker_OnSelectedDateChanged);
                    }
                    // Date pickers go into their own datePicker_Controls list, separate from text
                    // boxes and combo boxes.
                    labRecordForm.datePicker_Controls.Add(datePickerField);
                    if (setAsFocusControl)
                        labRecordForm.focusControl = datePickerField;
                    break;
                default:
                    // Any data type other than list or datetime, including numeric types, is
                    // entered through a plain text box and relies on the handlers below for
                    // checks.
                    TextBox stringTextBox = DynamicFields.add_TextBoxField(fieldsGrid, fieldID, 0, fieldLabel, fieldHint, fieldRequired, null, 100, 182);
                    // Focus-loss validation is attached when the field is required or any length,
                    // prohibited-string, numeric or decimal-place limit is set and positive.
                    if (!schemaField.allowEmpty || schemaField.minimumLength.HasValue && schemaField.minimumLength.Parse<int>(0) > 0
                        || !string.IsNullOrWhiteSpace(schemaField.prohibitedStrings) || schemaField.minimumNumericValue.HasValue
                        && schemaField.minimumNumericValue.Parse<double>(0) > 0 || schemaField.maximumNumericValue.HasValue
                        && schemaField.maximumNumericValue.Parse<double>(0) > 0 || schemaField.minimumDecimalPlaces.HasValue
                        && schemaField.minimumDecimalPlaces.Parse<int>(0) > 0 || schemaField.maximumDecimalPlaces.HasValue
                        && schemaField.maximumDecimalPlaces.Parse<int>(0) > 0)
                    {
                        stringTextBox.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                    }
                    // Per-keystroke validation runs only when the schema marks the field as having
                    // input rules.
                    if (schemaField.hasInputRules)
                    {
                        stringTextBox.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                    }
                    // Adding the box to textBox_Controls is how it becomes one of the lab record
                    // form's text box controls.
                    labRecordForm.textBox_Controls.Add(stringTextBox);
                    if (setAsFocusControl)
                        labRecordForm.focusControl = stringTextBox;
                    break;
            }
        }

        /// <summary>
        /// <para>Renders the care physician, other physician, collection facility and analysis facility form (i.e. 'datalists', not staff/user records).</para>
        /// </summary>
        /// <param name="physFacType">Physician-Facility type to render by its physicianFacilityType enumeration member.</param>
        public void renderPhysFacForm(physicianFacilityType physFacType)
        { 
            // Each entity type owns its own three column grids and bound form, and this overload
            // only chooses them and hands off to the grid-based overload.
            Grid layoutCol_1, layoutCol_2, layoutCol_3;
            physicianFacility_boundForm boundForm;

            // The reporting facility has no case of its own; it and any unlisted enumeration value
            // fall to the default.
            switch (physFacType)
            { 
                case physicianFacilityType.CarePhysician:
                    layoutCol_1 = carePhys_grid_formFields_1;
                    layoutCol_2 = carePhys_grid_formFields_2;
                    layoutCol_3 = carePhys_grid_formFields_3;
                    boundForm = carePhysForm;
                    break;
                case physicianFacilityType.OtherPhysician:
                    layoutCol_1 = otherPhys_grid_formFields_1;
                    layoutCol_2 = otherPhys_grid_formFields_2;
                    layoutCol_3 = otherPhys_grid_formFields_3;
                    boundForm = otherPhysForm;
                    break;
                case physicianFacilityType.CollectionFacility:
                    layoutCol_1 = collectionFac_grid_formFields_1;
                    layoutCol_2 = collectionFac_grid_formFields_2;
                    layoutCol_3 = collectionFac_grid_formFields_3;
                    boundForm = collectionFacForm;
                    break;
                case physicianFacilityType.AnalysisFacility:
                    layoutCol_1 = analysisFac_grid_formFields_1;
                    layoutCol_2 = analysisFac_grid_formFields_2;
                    layoutCol_3 = analysisFac_grid_formFields_3;
                    boundForm = analysisFacForm;
                    break;
                case physicianFacilityType.OtherFacility:
                    layoutCol_1 = otherFac_grid_formFields_1;
                    layoutCol_2 = otherFac_grid_formFields_2;
                    layoutCol_3 = otherFac_grid_formFields_3;
                    boundForm = otherFacForm;
                    break;
                default:
                    layoutCol_1 = reportingFac_grid_formFields_1;
                    layoutCol_2 = reportingFac_grid_formFields_2;
                    layoutCol_3 = reportingFac_grid_formFields_3;
                    boundForm = reportingFacForm;
                    break;
            }

            // All three columns are emptied of children and row and column definitions before
            // rebuilding, so repeated renders do not stack duplicate fields.
            layoutCol_1.Children.Clear();
            layoutCol_1.RowDefinitions.Clear();
            layoutCol_1.ColumnDefinitions.Clear();
            layoutCol_2.Children.Clear();
            layoutCol_2.RowDefinitions.Clear();
            layoutCol_2.ColumnDefinitions.Clear();
            layoutCol_3.Children.Clear();
            layoutCol_3.RowDefinitions.Clear();
            layoutCol_3.ColumnDefinitions.Clear();

            // The fields grids are obtained from the cleared columns, and the layout overload
            // receives these rather than the outer column grids.
            Grid fieldsGrid_1 = DynamicFields.get_FieldsGrid(layoutCol_1, 0, 0);
            Grid fieldsGrid_2 = DynamicFields.get_FieldsGrid(layoutCol_2, 0, 0);
            Grid fieldsGrid_3 = DynamicFields.get_FieldsGrid(layoutCol_3, 0, 0);

            // The bound form passed here decides which field identifiers are rendered, through its
            // modelType and flat-file prefix.
            renderPhysFacForm(fieldsGrid_1, fieldsGrid_2, fieldsGrid_3, boundForm);
        }

        /// <summary>
        /// <para>Renders the care physician, other physician, collection facility and analysis facility form (i.e. 'datalists', not staff/user records) from an explicit
        /// arrangement of grid column view elements.</para>
        /// </summary>
        /// <param name="layoutCol_1">View element (Grid) to contain DynamicFields in Column 0 of the UI.</param>
        /// <param name="layoutCol_2">View element (Grid) to contain DynamicFields in Column 1 of the UI.</param>
        /// <param name="layoutCol_3">View element (Grid) to contain DynamicFields in Column 2 of the UI.</param>
        /// <param name="boundForm">Currently selected care physician (boundForm) for lab record assignment.</param>
        public void renderPhysFacForm(Grid layoutCol_1, Grid layoutCol_2, Grid layoutCol_3, physicianFacility_boundForm boundForm)
        {
            // Any exception during rendering is caught and logged below. Rows added before the
            // failure stay on screen, so the form can be left partly rendered.
            try
            {
                // modelType picks which group of schema identifier lists to use; an unrecognised
                // type returns before anything is added.
                ModelType modelType = boundForm.modelType;
                // The lowercase prefix is joined to fixed suffixes such as "email" or "ident_npi"
                // to test membership in the lowercase identifier lists.
                string matchPrefix = boundForm.flatFileFormPrefix.ToLower();
                List<labRecordField> fields = session.recordSchema.fields;
                schemaFieldIdentifiersCollection idCollection = session.recordSchema.fieldIdentifiers;
                // These two flags decide whether the identifier and custom data sections are
                // rendered at all.
                bool has_data_fields = false, has_ident_fields = false; // conditions for further column rendering may depend on these values
                List<string> modelID_fieldIDs, dataGroup_fieldIDs, required_fieldIDs;
                // Each case copies the same four flags and three identifier lists from the schema
                // for one entity type; only the list names differ.
                switch (modelType)
                { 
                    case ModelType.carePhysician:
                        bool has_pfModel_fields = idCollection.has_carePhysician_fieldIDs;
                        has_data_fields = idCollection.has_carePhysician_data_fieldIDs;
                        has_ident_fields = idCollection.has_carePhysician_ident_fieldIDs;
                        bool has_requiredModel_fields = idCollection.has_carePhysician_required_fieldIDs;
                        modelID_fieldIDs = idCollection.carePhysician_fieldIDs;
                        dataGroup_fieldIDs = idCollection.carePhysician_data_fieldIDs;
                        required_fieldIDs = idCollection.carePhysician_required_fieldIDs;
                        break;
                    case ModelType.otherPhysician:
                        has_pfModel_fields = idCollection.has_otherPhysician_fieldIDs;
                        has_data_fields = idCollection.has_otherPhysician_data_fieldIDs;
                        has_ident_fields = idCollection.has_otherPhysician_ident_fieldIDs;
                        has_requiredModel_fields = idCollection.has_otherPhysician_required_fieldIDs;
                        modelID_fieldIDs = idCollection.otherPhysician_fieldIDs;
                        dataGroup_fieldIDs = idCollection.otherPhysician_data_fieldIDs;
                        required_fieldIDs = idCollection.otherPhysician_required_fieldIDs;
                        break;
                    case ModelType.collectionFacility:
                        has_pfModel_fields = idCollection.has_collectionFacility_fieldIDs;
                        has_data_fields = idCollection.has_collectionFacility_data_fieldIDs;
                        has_ident_fields = idCollection.has_collectionFacility_ident_fieldIDs;
                        has_requiredModel_fields = idCollection.has_collectionFacility_required_fieldIDs;
                        modelID_fieldIDs = idCollection.collectionFacility_fieldIDs;
                        dataGroup_fieldIDs = idCollection.collectionFacility_data_fieldIDs;
                        required_fieldIDs = idCollection.collectionFacility_required_fieldIDs;
                        break;
                    case ModelType.analysisFacility:
                        has_pfModel_fields = idCollection.has_analysisFacility_fieldIDs;
                        has_data_fields = idCollection.has_analysisFacility_data_fieldIDs;
                        has_ident_fields = idCollection.has_analysisFacility_ident_fieldIDs;
                        has_requiredModel_fields = idCollection.has_analysisFacility_required_fieldIDs;
                        modelID_fieldIDs = idCollection.analysisFacility_fieldIDs;
                        dataGroup_fieldIDs = idCollection.analysisFacility_data_fieldIDs;
                        required_fieldIDs = idCollection.analysisFacility_required_fieldIDs;
                        break;
                    case ModelType.otherFacility:
                        has_pfModel_fields = idCollection.has_otherFacility_fieldIDs;
                        has_data_fields = idCollection.has_otherFacility_data_fieldIDs;
                        has_ident_fields = idCollection.has_otherFacility_ident_fieldIDs;
                        has_requiredModel_fields = idCollection.has_otherFacility_required_fieldIDs;
                        modelID_fieldIDs = idCollection.otherFacility_fieldIDs;
                        dataGroup_fieldIDs = idCollection.otherFacility_data_fieldIDs;
                        required_fieldIDs = idCollection.otherFacility_required_fieldIDs;
                        break;
                    case ModelType.reportingFacility:
                        has_pfModel_fields = idCollection.has_reportingFacility_fieldIDs;
                        has_data_fields = idCollection.has_reportingFacility_data_fieldIDs;
                        has_ident_fields = idCollection.has_reportingFacility_ident_fieldIDs;
                        has_requiredModel_fields = idCollection.has_reportingFacility_required_fieldIDs;
                        modelID_fieldIDs = idCollection.reportingFacility_fieldIDs;
                        dataGroup_fieldIDs = idCollection.reportingFacility_data_fieldIDs;
                        required_fieldIDs = idCollection.reportingFacility_required_fieldIDs;
                        break;
                    default:
                        // Returning here skips all layout for an unrecognised model type, leaving
                        // the target grids as they are.
                        return; // not a recognized physician or facility form type.
                }

                // This flag is passed by reference through every helper call in turn, so each call
                // sees the value left by the one before it. Changing the call order changes the
                // layout.
                bool is_columnRowEndPending = false; 
                // colRows_used receives each helper's row count, while the three numbered counters
                // track the first, second and third columns' heights, which decide placement of
                // later sections.
                int colRows_used = 0, colRows_used_0 = 0, colRows_used_1 = 0, colRows_used_2 = 0, sectionRows_used = 0;

                // Render 'Model' Section Fields from Flat File Format
                add_namePartFields_toGridColumn(fields, boundForm, modelID_fieldIDs, required_fieldIDs,
                    layoutCol_1, matchPrefix, "Physician", ref is_columnRowEndPending, ref colRows_used);
                // The name-part rows are credited to the first column, where the helper placed
                // them.
                colRows_used_0 += colRows_used;

                // Each single field is rendered only if its identifier is in the model's
                // identifier list, and each one adds one row to its column's counter.
                if (modelID_fieldIDs.Contains(matchPrefix + "email")) // email address
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                        layoutCol_1, matchPrefix + "email", "Email", 0, ref is_columnRowEndPending);
                    // One row is counted per single-field call, because each call renders exactly
                    // one field.
                    colRows_used_0 += 1;
                }

                add_phoneFaxFields_toGridColumn(fields, boundForm, modelID_fieldIDs, required_fieldIDs,
                    layoutCol_1, matchPrefix + "person", ref is_columnRowEndPending, ref colRows_used);
                // Person phone and fax rows, built from the "person" prefix, also sit in the first
                // column.
                colRows_used_0 += colRows_used;

                // Facility name, contact and email go into the second column, each counted as one
                // row there.
                if (modelID_fieldIDs.Contains(matchPrefix + "facilityname")) // facility name
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                        layoutCol_2, matchPrefix + "facilityname", "Facility Name", 0, ref is_columnRowEndPending);
                    colRows_used_1 += 1;
                }

                if (modelID_fieldIDs.Contains(matchPrefix + "facilitycontact")) // contact name
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                        layoutCol_2, matchPrefix + "facilitycontact", "Contact", 0, ref is_columnRowEndPending);
                    colRows_used_1 += 1;
                }

                if (modelID_fieldIDs.Contains(matchPrefix + "facilityemail")) // contact email address
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                        layoutCol_2, matchPrefix + "facilityemail", "Email", 0, ref is_columnRowEndPending);
                    colRows_used_1 += 1;
                }

                // Render 'Facility Phone/Fax' Section Fields from Flat File Format
                add_phoneFaxFields_toGridColumn(fields, boundForm, modelID_fieldIDs, required_fieldIDs,
                    layoutCol_2, matchPrefix + "location", ref is_columnRowEndPending, ref colRows_used);
                // Facility phone and fax rows, built from the "location" prefix, also count toward
                // the second column.
                colRows_used_1 += colRows_used;

                // Render 'Facility Address' Section Fields from Flat File Format
                Grid addrLayoutCol = layoutCol_3;
                // The address block normally takes the third column. When nothing was put in the
                // second column, it moves there so no empty column is left between.
                if(colRows_used_1 == 0) // start the address block in the 2nd column if it is still empty
                    addrLayoutCol = layoutCol_2;
                // The address helper receives the bare prefix, while the phone/fax helpers above
                // received "person" and "location" extensions of it.
                add_addressFields_toGridColumn(fields, boundForm, modelID_fieldIDs, required_fieldIDs,
                    addrLayoutCol, matchPrefix, ref is_columnRowEndPending, ref colRows_used);
                // The row count is credited to whichever column was chosen above. The same zero
                // test is used, because the second counter has not changed in between.
                if (colRows_used_1 == 0)
                    colRows_used_1 += colRows_used;
                else
                    colRows_used_2 += colRows_used;

                // Render 'Physician/Facility Identifier' Section Fields from Flat File Format:
                if (has_ident_fields)
                {
                    // Determine which column to start the ID section in depending on the yet untouched section heights of each facility column upstream:
                    addrLayoutCol = layoutCol_3;
                    // The third column is the default. The first column is chosen only when the
                    // second is shorter than the third and the first is shorter than the second.
                    // For example, heights 4, 2, 6 select the second column, and 1, 5, 3 select
                    // the third.
                    if ((colRows_used_1 < colRows_used_2))
                    {
                        if (colRows_used_0 < colRows_used_1)
                            addrLayoutCol = layoutCol_1;
                        else
                            addrLayoutCol = layoutCol_2;
                    }

                    // Layout identifier fields:
                    if (modelID_fieldIDs.Contains(matchPrefix + "ident_licensenumber")) // identifier type "LICENSENUMBER"
                    {
                        // Each identifier type is rendered only if its suffix appears in the
                        // model's identifier list, and each adds one row to the section count.
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, matchPrefix + "ident_licensenumber", "Lic. Number", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    }
                    if (modelID_fieldIDs.Contains(matchPrefix + "ident_providerid")) // identifier type "PROVIDERID"
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, matchPrefix + "ident_providerid", "Provider ID", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    }
                    if (modelID_fieldIDs.Contains(matchPrefix + "ident_stateid")) // identifier type "STATEID"
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, matchPrefix + "ident_stateid", "State ID", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    }
                    if (modelID_fieldIDs.Contains(matchPrefix + "ident_clia")) // identifier type "CLIA"
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, matchPrefix + "ident_clia", "CLIA Number", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    }
                    if (modelID_fieldIDs.Contains(matchPrefix + "ident_npi")) // identifier type "NPI"
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, matchPrefix + "ident_npi", "NPI Number", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    }

                    // Determine which column to continue from and apply column heights
                    if (colRows_used_1 < colRows_used_2)
                    {
                        // This repeats the placement test from above on unchanged counters, so the
                        // section's rows are credited to the same column the fields were placed
                        // in. The two tests must be kept identical.
                        if (colRows_used_0 < colRows_used_1)
                            colRows_used_0 += sectionRows_used;
                        else
                            colRows_used_1 += sectionRows_used;
                    }
                    else
                        colRows_used_2 += sectionRows_used;
                }

                // Render 'Custom Data' Section Fields from Flat File Format
                if (has_data_fields)
                {
                    // The counter is reset so the data section's height does not include the
                    // identifier rows already credited above.
                    sectionRows_used = 0;

                    // Determine which column to start the data section in depending on the yet untouched section heights of each facility column upstream:
                    addrLayoutCol = layoutCol_3;
                    // The same three-way column choice as the identifier section, now applied to
                    // the heights after the identifier rows were added.
                    if ((colRows_used_1 < colRows_used_2))
                    {
                        if (colRows_used_0 < colRows_used_1)
                            addrLayoutCol = layoutCol_1;
                        else
                            addrLayoutCol = layoutCol_2;
                    }

                    // Layout data fields:
                    foreach (string dataGroup_fieldID in dataGroup_fieldIDs)
                    {
                        // Every custom data identifier is rendered in list order, with no
                        // membership test against modelID_fieldIDs, and each adds one row.
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, boundForm, required_fieldIDs,
                            addrLayoutCol, dataGroup_fieldID, "[No Name]", 0, ref is_columnRowEndPending);
                        sectionRows_used++;
                    } 

                    // Determine which column to continue from and apply column heights
                    if (colRows_used_1 < colRows_used_2)
                    {
                        // The same test as the placement above, so the data rows are credited to
                        // the column that received them.
                        if (colRows_used_0 < colRows_used_1)
                            colRows_used_0 += sectionRows_used;
                        else
                            colRows_used_1 += sectionRows_used;
                    }
                    else
                        colRows_used_2 += sectionRows_used;
                }
            }
            catch (Exception e)
            {
                // The exception is logged rather than rethrown, so the caller continues with
                // whatever part of the form was rendered.
                logging.log_exception("MainWindow.renderPhysFacForm() : Failure to render form from schema fields list.", e);
            }
        }

        /// <summary>
        /// <para>Renders the assessor (user) data form.</para>
        /// </summary>
        public void renderAppUserForm()
        {
            // A failure anywhere in the layout is logged below and not rethrown, leaving the
            // fields already added in place.
            try
            {
                // The three app user columns are emptied of children and row and column
                // definitions so each render starts from empty grids.
                appUser_grid_formFields_1.Children.Clear();
                appUser_grid_formFields_1.RowDefinitions.Clear();
                appUser_grid_formFields_1.ColumnDefinitions.Clear();
                appUser_grid_formFields_2.Children.Clear();
                appUser_grid_formFields_2.RowDefinitions.Clear();
                appUser_grid_formFields_2.ColumnDefinitions.Clear();
                appUser_grid_formFields_3.Children.Clear();
                appUser_grid_formFields_3.RowDefinitions.Clear();
                appUser_grid_formFields_3.ColumnDefinitions.Clear();

                // The grid names do not match what ends up in them: the second grid receives
                // phone/fax rows, and the third receives custom data.
                Grid name_phone = DynamicFields.get_FieldsGrid(appUser_grid_formFields_1, 0, 0);
                Grid email_address = DynamicFields.get_FieldsGrid(appUser_grid_formFields_2, 0, 0);
                Grid data = DynamicFields.get_FieldsGrid(appUser_grid_formFields_3, 0, 0);

                // The app user identifier lists come from the same schema identifier collection
                // used by the physician and facility forms.
                schemaFieldIdentifiersCollection idCollection = session.recordSchema.fieldIdentifiers;

                List<labRecordField> fields = session.recordSchema.fields;
                bool has_dataFields = idCollection.has_appUser_data_fieldIDs;
                List<string> modelID_fieldIDs = idCollection.appUser_fieldIDs;
                List<string> dataGroup_fieldIDs = idCollection.appUser_data_fieldIDs;
                List<string> required_fieldIDs = idCollection.appUser_required_fieldIDs;
                // The fixed "appuser_" prefix is passed to the name and phone/fax helpers for
                // identifier matching.
                string matchPrefix = "appuser_";

                // Despite its name, this flag is set only from the phone/fax row count below and
                // decides where custom data goes.
                bool has_name_fields = false;
                // As in the physician/facility layout, the pending-row flag is threaded through
                // every helper call in order.
                bool is_columnRowEndPending = false;
                int colRows_used = 0;

                // Render 'Name'/'Contact' Section Fields from Flat File Format
                add_namePartFields_toGridColumn(fields, appUserForm, modelID_fieldIDs, required_fieldIDs,
                    name_phone, matchPrefix, "User Name", ref is_columnRowEndPending, ref colRows_used);

                // Title
                add_textBoxDateTimeOrComboBox_toGridColumn(fields, appUserForm, required_fieldIDs,
                    name_phone, "appuser_title", "Title", 0, ref is_columnRowEndPending);

                // Render 'Phone/Fax' Section Fields from Flat File Format
                colRows_used = 0; // reset from name fields block above
                // Phone and fax rows go into the second grid, after the name and title rows in the
                // first.
                add_phoneFaxFields_toGridColumn(fields, appUserForm, modelID_fieldIDs, required_fieldIDs,
                    email_address, matchPrefix, ref is_columnRowEndPending, ref colRows_used);
                // Any phone or fax row means the second grid is in use, so custom data keeps the
                // third grid.
                if (colRows_used > 0)
                    has_name_fields = true;

                // Render 'Custom Data' Section Fields in the 3rd Column, or in the 2nd Column if no phone/fax fields are rendered:
                if (has_dataFields)
                {
                    // The custom data section moves to the second grid when no phone/fax rows were
                    // added, so no empty column is left before it.
                    Grid dataColGrid = data;
                    if (!has_name_fields)
                        dataColGrid = email_address;

                    // Each custom data identifier is rendered in list order without a membership
                    // test, like the physician/facility data section.
                    foreach (string dataGroup_fieldID in dataGroup_fieldIDs)
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(fields, appUserForm, required_fieldIDs,
                            dataColGrid, dataGroup_fieldID, "[No Name]", 0, ref is_columnRowEndPending);
                    }
                }
            }
            catch (Exception e)
            {
                // The method name in the log message identifies which form failed to render.
                logging.log_exception("MainWindow.renderAppUserForm() : Failure to render form from schema fields list.", e);
            }
        }
    }
}
