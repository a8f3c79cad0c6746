/*
 * Binds WPF form controls to lab records, physician and facility records, and application users,
 * using flat lists of identifier and value pairs. An abstract base holds the control lists, a
 * baseline field list taken from the model, and a working list filled from the controls. A
 * subclass's populateAsNew or populateForm rebuilds the baseline from a new or stored model, then
 * calls the base helpers, which set control values, rebuild the working list and clear borders.
 * trySave_formState then validates controls and flags changes. trySave_model writes control values
 * into the model, saves its session collection and refreshes the main-window grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using models;

namespace DorveDor
{
    /// <summary>
    /// Container for the enums and bound-form classes. It keeps no state of its own: all shared
    /// data is read from sessionInstance.sessionData and from the application's main window.
    /// </summary>
    public static class modelBinding
    {
        #region Locally Used Enumerations

        /// <summary>
        /// Which kind of record a bound form edits. The value selects the schema field-ID lists in
        /// trySave_formState and the parent panel searched in getBorder_byChildControlIdentifier.
        /// For physician and facility forms it also selects the role flag, title text block,
        /// buttons and sub-tab.
        /// </summary>
        public enum ModelType
        {
            labRecord = 1,
            carePhysician = 2,
            otherPhysician = 3,
            collectionFacility = 4,
            analysisFacility = 5,
            reportingFacility = 6,
            otherFacility = 7,
            /// <summary>
            /// appUser forms do not use their own appuser_ identifiers for schema defaults. They
            /// look them up under recorder_ and then reporter_ identifiers; see
            /// populate_formStateObjects_asNew.
            /// </summary>
            appUser = 8
        }

        /// <summary>
        /// New means the model is not yet in its session collection, so trySave_model adds it
        /// before saving. Edit means it was found by id. The resetForm overloads use this to choose
        /// between clearing the form and reloading the model.
        /// </summary>
        public enum FormEntryMode
        {
            New = 1,
            Edit = 2
        }

        #endregion

        #region Bound Model Forms

        /// <summary>
        /// Base class for all bound forms. A subclass must create the five control lists and set
        /// _initialized_formStorageList before the populate helpers run. The caller must fill the
        /// control lists and set focusControl before populateAsNew or populateForm, because both
        /// end by focusing that control.
        /// </summary>
        public abstract class modelBoundForm
        {
            /// <summary>
            /// Baseline values taken from the model when it is loaded or created.
            /// populate_formStateObjects_fromModel reads control values from it. trySave_formState
            /// compares current control values against it to decide isChanged.
            /// </summary>
            protected List<formField> _initialized_formStorageList;
            /// <summary>
            /// Working copy of field values. Each populate helper recreates it, and
            /// trySave_formState updates it in place. The subclasses' display-name methods read
            /// from this list, so titles follow the last recorded form state rather than the saved
            /// model.
            /// </summary>
            protected List<formField> _flatFile_formStorageList;

            public DependencyObject parentElement { get; set; }
            /// <summary>
            /// Fixed by each subclass constructor. The base methods branch on it for the appUser
            /// default lookups, the lab detection handling, the choice of required-field list and
            /// the border search.
            /// </summary>
            public ModelType modelType { get; set; }
            /// <summary>
            /// Labels for the record kind, used to build window titles. In the code here they are
            /// set only by the physician/facility constructor that takes a ModelType.
            /// </summary>
            public string modelNameSingular { get; set; }
            public string modelNamePlural { get; set; }

            /// <summary>
            /// Set to New by populateAsNew and to Edit by populateForm. The lab form also switches
            /// to Edit after its first successful save; the other forms reach Edit by reloading
            /// after a save.
            /// </summary>
            public FormEntryMode dataEntryMode { get; set; }
            /// <summary>
            /// Written only by trySave_formState. It is true when any text box, date picker or
            /// combo value differs from its baseline entry, and false when none do.
            /// </summary>
            public bool isChanged { get; set; }
            /// <summary>
            /// Written only by trySave_formState. It is true when at least one control failed
            /// validation, either because a required field was empty or because the main window
            /// rejected a provided value.
            /// </summary>
            public bool hasIncompleteRequiredFields { get; set; }

            /// <summary>
            /// Control given keyboard focus at the end of populateAsNew and populateForm. It must
            /// be set before either runs, because they call Focus on it without a null check.
            /// </summary>
            public System.Windows.Controls.Control focusControl { get; set; }
            /// <summary>
            /// These lists are filled by the caller. Each control's Name, lowercased, is the field
            /// identifier matched against the schema and the field lists. Control names must
            /// therefore equal the schema identifiers apart from case.
            /// </summary>
            public List<TextBox> textBox_Controls { get; set; }
            public List<DatePicker> datePicker_Controls { get; set; }
            public List<ComboBox> comboBox_Controls { get; set; }
            public List<RadioButton> radioButton_Controls { get; set; }
            /// <summary>
            /// Borders that show validation state, each named after its control plus _brdr.
            /// getBorder_byChildControlIdentifier adds any border it finds by searching the window
            /// tree, so later lookups are served from this list.
            /// </summary>
            public List<Border> border_Controls { get; set; }

            #region methods implemented in each Bound Form object type, differ based upon object type

            /// <summary>
            /// Loads the model with this id from its session collection and binds it in Edit mode.
            /// Each subclass falls back to populateAsNew when no model has that id.
            /// </summary>
            public abstract void populateForm(string modelId);
            public abstract void populateAsNew();
            public abstract void resetForm();
            public abstract string getCurrentModel_NameOrIdentifier();
            public abstract string getCurrentModel_Id();
            /// <summary>
            /// Copies control values into the model and saves the whole collection it belongs to.
            /// Returns false when saving fails or an exception is caught and logged.
            /// </summary>
            public abstract bool trySave_model();
            public abstract bool delete_model();

            #endregion

            #region public methods that allow us to retriev Form (GUI) controls based on their unique HTML "ID"

            /// <summary>
            /// Case-insensitive match on the control Name that returns the first match, or null
            /// when there is none. The other three lookups below work the same way over their own
            /// lists. A null identifier throws on ToLower.
            /// </summary>
            public TextBox getTextBox_Control_byIdentifier(string identifier)
            {
                TextBox foundControl = textBox_Controls
                    .Find(x => x.Name.ToLower() == identifier.ToLower());

                return foundControl;
            }

            public DatePicker getDatePicker_Control_byIdentifier(string identifier)
            {
                DatePicker foundControl = datePicker_Controls
                    .Find(x => x.Name.ToLower() == identifier.ToLower());

                return foundControl;
            }

            public ComboBox getComboBox_Control_byIdentifier(string identifier)
            {
                ComboBox foundControl = comboBox_Controls
                    .Find(x => x.Name.ToLower() == identifier.ToLower());

                return foundControl;
            }

            public RadioButton getRadioButton_Control_byIdentifier(string identifier)
            {
                // Used by the lab-record code to read and set the below-detection, above-detection
                // and detected radio buttons, for example testresult_resultdetected_true.
                RadioButton foundControl = radioButton_Controls
                    .Find(x => x.Name.ToLower() == identifier.ToLower());

                return foundControl;
            }

            #endregion

            #region Protected methods to sync model data to GUI form controls, and Private helper methods

            /// <summary>
            /// Colours the border around a control: transparent when the value passed, otherwise
            /// the br_Med_RedPipe brush from the main window's resources. It does nothing when no
            /// border named identifier plus _brdr can be found. The modelType argument, not the
            /// property, chooses which window panel is searched.
            /// </summary>
            public void setRequiredField_Border_byChildControlIdentifier(ModelType modelType, string identifier, bool controlIsValidated)
            {
                Border foundBorder = getBorder_byChildControlIdentifier(modelType, identifier);

                if (foundBorder != null)
                {
                    if (controlIsValidated)
                    {
                        foundBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    }
                    else
                    {
                        // The brush is looked up on every failed field rather than kept in a
                        // field. FindResource throws when the key is not in any resource
                        // dictionary the main window can reach.
                        System.Windows.Media.Brush brdr = (System.Windows.Media.Brush)((MainWindow)System.Windows.Application.Current.MainWindow).FindResource("br_Med_RedPipe");
                        foundBorder.BorderBrush = brdr;
                    }
                }
            }

            /// <summary>
            /// Resets text boxes, date pickers and ordinary combos for a new record and records
            /// each starting value. Defaults come from the schema entry whose fieldIdentifier
            /// matches the control name. Each value is appended to the baseline list, which the
            /// subclass has just rebuilt from its fresh model, and added to a new working list.
            /// Every border is cleared. Geo combos are skipped here and handled by
            /// populate_geoData_formStateObjects_asNew, which must run afterwards.
            /// </summary>
            public void populate_formStateObjects_asNew()
            {
                _flatFile_formStorageList = new System.Collections.Generic.List<formField>();

                // The schema field list is shared by all model types. Its identifiers are
                // lowercased before each comparison, so their case in the schema does not matter.
                List<labRecordField> flatFileFormFieldConfig = sessionInstance.sessionData.recordSchema.fields;

                string fieldIdentifier = string.Empty;

                labRecordField configItem;
                formField formFieldItem;

                string selectedValue = string.Empty;

                string listName = string.Empty;
                string _value = string.Empty;

                // Any exception is logged and stops the remaining controls from being filled, for
                // example a combo naming a list that does not exist. Controls processed before the
                // failure keep their new values.
                try
                {
                    // freetext form controls...
                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        fieldIdentifier = txb.Name.ToLower();

                        // Cleared first so that a control with no schema default ends up empty
                        // instead of keeping the previous record's text.
                        txb.Text = string.Empty;

                        // check for default values
                        if (this.modelType == ModelType.appUser)
                        {
                            // appUser control names start with appuser_, but their defaults live
                            // under recorder_ identifiers, falling back to reporter_. For example,
                            // appuser_phone is looked up as recorder_phone and then as
                            // reporter_phone. The replacement is only applied to the lowercased
                            // control name.
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "recorder_"));

                            if (configItem == null)
                            {
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "reporter_"));
                            }
                        }
                        else
                        {
                            // Other model types use the lowercased control name unchanged. Control
                            // names must therefore equal the schema identifier apart from case to
                            // pick up a default.
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);
                        }

                        if (configItem != null)
                        {
                            // A whitespace-only default counts as no default and leaves the text
                            // box empty.
                            if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                            {
                                txb.Text = configItem.defaultValue;
                            }
                        }

                        // The stored value is the text box contents after the default has been
                        // applied. The baseline for change detection therefore already includes
                        // the default, and an untouched default does not mark the form as changed.
                        formFieldItem = new formField(fieldIdentifier, txb.Text);

                        _initialized_formStorageList.Add(formFieldItem);
                        _flatFile_formStorageList.Add(formFieldItem);

                        // Every field starts unmarked. Required-field and validity checks happen
                        // only when trySave_formState runs.
                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);
                    }

                    // calendar based form controls...
                    DateTime dt;
                    bool _sessionDefault;
                    bool _applyDefault;

                    // Date pickers follow the same lookup as text boxes. A default can be an
                    // explicit date or, when no explicit default exists, a flag asking for today's
                    // date.
                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        fieldIdentifier = dp.Name.ToLower();

                        // _value is reset for each picker because the variable is shared by all
                        // three loops.
                        dp.Text = string.Empty;
                        _value = string.Empty;

                        // check for default values
                        if (modelType == ModelType.appUser)
                        {
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "recorder_"));

                            if (configItem == null)
                            {
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "reporter_"));
                            }
                        }
                        else
                        {
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);
                        }

                        if (configItem != null)
                        {
                            // there could be a true default value, or the schema could indicate that we should default to the curent date...
                            if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                            {
                                // An explicit default always wins. When it does not parse as a
                                // date, _value stays empty. The current-date option is only
                                // considered when defaultValue is blank, never as a fallback for
                                // an unparsable date.
                                if (DateTime.TryParse(configItem.defaultValue, out dt))
                                {
                                    // Dates are held as the string produced by ToJSONString. The
                                    // same string goes into the picker's Text and into the
                                    // baseline entry.
                                    _value = dt.ToJSONString();
                                }
                            }
                            else
                            {
                                // Only a value of exactly true applies today's date. Any other
                                // value leaves the picker empty.
                                _sessionDefault = (configItem.defaultToCurrentDate == true);

                                _applyDefault = _sessionDefault;

                                if (_applyDefault)
                                {
                                    // Uses local time from DateTime.Now, so the date reflects the
                                    // machine's clock at the moment the form is cleared.
                                    _value = DateTime.Now.ToJSONString();
                                }
                            }
                        }

                        // Setting Text makes the DatePicker parse the string into its selected
                        // date. An empty string clears the selection.
                        dp.Text = _value;

                        formFieldItem = new formField(fieldIdentifier, _value);

                        _initialized_formStorageList.Add(formFieldItem);
                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);
                    }

                    // combo-box (select drop-down) or editable combo-box form controls...
                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        // Reset first so that one combo's default cannot carry over into the next
                        // combo.
                        _value = string.Empty;
                        fieldIdentifier = cbx.Name.ToLower();

                        // other silent combo box fields that aren't geo-details 
                        if (!fieldIdentifier.EndsWith("_countycode")
                            && !fieldIdentifier.EndsWith("_stateabbr")
                            && !fieldIdentifier.EndsWith("_countryiso2"))
                        {
                            // check for default values
                            if (this.modelType == ModelType.appUser)
                            {
                                // Same recorder_ then reporter_ fallback as for the text boxes.
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "recorder_"));

                                if (configItem == null)
                                {
                                    configItem = flatFileFormFieldConfig
                                        .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "reporter_"));
                                }
                            }
                            else
                            {
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);
                            }

                            if (configItem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                {
                                    _value = configItem.defaultValue;
                                }
                                else
                                {
                                    // Without an explicit default, the combo's default comes from
                                    // the named session list: the item flagged isDefault. When
                                    // several items are flagged, the loop keeps going and the last
                                    // flagged item wins.
                                    listName = configItem.listName;

                                    if (!string.IsNullOrWhiteSpace(listName))
                                    {
                                        // Find returns null when no session list has this name,
                                        // and reading items from it then throws. The outer catch
                                        // logs the exception, and the controls after this one are
                                        // not reset.
                                        foreach (listItem item in sessionInstance.sessionData.listData.lists.Find(x => x.listName.ToLower() == listName.ToLower()).items)
                                        {
                                            if (item.isDefault == true)
                                            {
                                                _value = item.value;
                                            }
                                        }
                                    }
                                }
                            }

                            // Blank or whitespace-only results are normalised to an empty string
                            // before they are bound and stored.
                            if (string.IsNullOrWhiteSpace(_value))
                            {
                                _value = string.Empty;
                            }

                            // Editable combos show the value as text. Non-editable combos select
                            // the item whose value equals it; a value that matches no item leaves
                            // nothing selected.
                            if (cbx.IsEditable)
                            {
                                cbx.Text = _value;
                            }
                            else
                            {
                                cbx.SelectedValue = _value;
                            }

                            formFieldItem = new formField(fieldIdentifier, _value);

                            _initialized_formStorageList.Add(formFieldItem);
                            _flatFile_formStorageList.Add(formFieldItem);

                            setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    logging.log_exception("modelBoundForm.populate_formStateObjects_asNew(" + modelType.ToString() + ") : Error parsing form values.", e);
                }
            }

            /// <summary>
            /// Fills county, state and country combos for a new record. Each kind can take its
            /// default from more than one schema entry: a code or abbreviation entry, otherwise a
            /// name entry, and for state and country a third code entry. Whichever value is found
            /// is used to look up the matching session geography record, which supplies the other
            /// values. Editable combos show the name, non-editable ones select by code or
            /// abbreviation, and the code or abbreviation is stored. There is no try/catch here, so
            /// exceptions reach the caller.
            /// </summary>
            public void populate_geoData_formStateObjects_asNew()
            {
                List<labRecordField> flatFileFormFieldConfig = sessionInstance.sessionData.recordSchema.fields;

                string fieldIdentifier = string.Empty;
                string defaultValue = string.Empty;
                string defaultAbbrValue = string.Empty;
                string defaultCodeValue = string.Empty;

                labRecordField configItem;
                geoSubRegion subRegion;
                geoRegion region;
                geoCountry country;

                formField formFieldItem;
                foreach (ComboBox cbx in this.comboBox_Controls)
                {
                    // All three defaults are reset for each combo, because the county, state and
                    // country branches share these variables.
                    defaultValue = string.Empty;
                    defaultCodeValue = string.Empty;
                    defaultAbbrValue = string.Empty;

                    fieldIdentifier = cbx.Name.ToLower();

                    // County combos store the subregion code. Names are looked up only among the
                    // active region's subregions, not across all regions.
                    if (fieldIdentifier.EndsWith("_countycode"))
                    {
                        #region County Code Geo Data

                        if (this.modelType == ModelType.appUser)
                        {
                            // For appUser forms the lookup key is fixed to appuser_countycode.
                            // This rewritten identifier is also the one stored in both lists and
                            // used to find the border.
                            fieldIdentifier = "appuser_countycode";
                        }

                        configItem = flatFileFormFieldConfig
                            .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);

                        if (configItem != null)
                        {
                            // When the _countycode entry exists but its default is blank, nothing
                            // more is tried. The _countyname entry is only consulted when the
                            // schema has no _countycode entry at all.
                            if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                            {
                                defaultCodeValue = configItem.defaultValue;

                                List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                // The Count check only skips the search when the list is empty.
                                // The code comparison is case-insensitive.
                                if (subRegions.Count > 0)
                                {
                                    subRegion = subRegions
                                        .Find(x => x.subregionCode.ToLower() == defaultCodeValue.ToLower());

                                    if (subRegion != null)
                                    {
                                        defaultValue = subRegion.name;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Name fallback: an identifier ending in _countycode becomes one
                            // ending in _countyname, and that default is a display name. The name
                            // is used to look up the code. If no subregion has that name, editable
                            // combos still show the name, but the stored code stays empty.
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("countycode", "countyname"));

                            if (configItem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                {
                                    defaultValue = configItem.defaultValue;

                                    List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                    if (subRegions.Count > 0)
                                    {
                                        subRegion = subRegions
                                            .Find(x => x.name.ToLower() == defaultValue.ToLower());

                                        if (subRegion != null)
                                        {
                                            defaultCodeValue = subRegion.subregionCode;
                                        }
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrWhiteSpace(defaultValue))
                        {
                            defaultValue = string.Empty;
                        }

                        // Editable county combos show the county name. Non-editable ones select by
                        // code, so their item values must be subregion codes.
                        if (cbx.IsEditable)
                        {
                            cbx.Text = defaultValue;
                        }
                        else
                        {
                            cbx.SelectedValue = defaultCodeValue;
                        }

                        // The stored value is the code, not the name. When only a name default was
                        // found and no subregion matched, the stored value is empty.
                        formFieldItem = new formField(fieldIdentifier, defaultCodeValue);

                        _initialized_formStorageList.Add(formFieldItem);
                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);

                        #endregion
                    }

                    // These are separate ifs rather than else-ifs. An identifier can end with only
                    // one of the three suffixes, so at most one branch runs for each combo.
                    if (fieldIdentifier.EndsWith("_stateabbr"))
                    {
                        #region State Geo Data

                        if (this.modelType == ModelType.appUser)
                        {
                            fieldIdentifier = "appuser_stateabbr";
                        }

                        // State abbreviations are searched across all regions, so unlike the
                        // county combo, the state combo is not limited to the active region.
                        configItem = flatFileFormFieldConfig
                            .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);

                        // Up to three sources are tried, depending on which schema entry exists:
                        // _stateabbr gives the abbreviation, else _statename gives the name, else
                        // _statecode gives the region code. The region found supplies the values
                        // the source did not give.
                        if (configItem != null)
                        {
                            if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                            {
                                defaultAbbrValue = configItem.defaultValue;

                                // All comparisons with region fields are case-insensitive. The
                                // Count check only skips the search when there are no regions.
                                List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                if (regions.Count > 0)
                                {
                                    region = regions
                                        .Find(x => x.abbrev.ToLower() == defaultAbbrValue.ToLower());

                                    if (region != null)
                                    {
                                        defaultValue = region.name;
                                        defaultCodeValue = region.regionCode;
                                    }
                                }
                            }
                        }
                        else
                        {
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("stateabbr", "statename"));

                            if (configItem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                {
                                    defaultValue = configItem.defaultValue;

                                    List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                    if (regions.Count > 0)
                                    {
                                        region = regions
                                            .Find(x => x.name.ToLower() == defaultValue.ToLower());

                                        if (region != null)
                                        {
                                            defaultAbbrValue = region.abbrev;
                                            defaultCodeValue = region.regionCode;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("stateabbr", "statecode"));

                                if (configItem != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                    {
                                        defaultCodeValue = configItem.defaultValue;

                                        List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                        if (regions.Count > 0)
                                        {
                                            region = regions
                                                .Find(x => x.regionCode.ToLower() == defaultCodeValue.ToLower());

                                            if (region != null)
                                            {
                                                defaultValue = region.name;
                                                defaultAbbrValue = region.abbrev;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrWhiteSpace(defaultValue))
                        {
                            defaultValue = string.Empty;
                        }

                        if (cbx.IsEditable)
                        {
                            cbx.Text = defaultValue;
                        }
                        else
                        {
                            // Non-editable state combos select by abbreviation, which is also the
                            // value stored below.
                            cbx.SelectedValue = defaultAbbrValue;
                        }

                        formFieldItem = new formField(fieldIdentifier, defaultAbbrValue);

                        _initialized_formStorageList.Add(formFieldItem);
                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);

                        #endregion
                    }

                    // Country combos follow the same pattern keyed on the two-letter code:
                    // _countryiso2, else _countryname, else _countryiso3. Lookups use the
                    // session's country list.
                    if (fieldIdentifier.EndsWith("_countryiso2"))
                    {
                        #region Country Geo Data

                        if (this.modelType == ModelType.appUser)
                        {
                            fieldIdentifier = "appuser_countryiso2";
                        }

                        configItem = flatFileFormFieldConfig
                            .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);

                        if (configItem != null)
                        {
                            if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                            {
                                defaultAbbrValue = configItem.defaultValue;

                                // The country list is the session's full list. The search is
                                // skipped only when that list is empty.
                                List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                if (countries.Count > 0)
                                {
                                    country = countries
                                        .Find(x => x.ISO2.ToLower() == defaultAbbrValue.ToLower());

                                    if (country != null)
                                    {
                                        defaultValue = country.name;
                                        defaultCodeValue = country.ISO3;
                                    }
                                }
                            }
                        }
                        else
                        {
                            configItem = flatFileFormFieldConfig
                                .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("countryiso2", "countryname"));

                            if (configItem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                {
                                    defaultValue = configItem.defaultValue;

                                    List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                    if (countries.Count > 0)
                                    {
                                        country = countries
                                            .Find(x => x.name.ToLower() == defaultValue.ToLower());

                                        if (country != null)
                                        {
                                            defaultAbbrValue = country.ISO2;
                                            defaultCodeValue = country.ISO3;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                configItem = flatFileFormFieldConfig
                                    .Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("countryiso2", "countryiso3"));

                                if (configItem != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(configItem.defaultValue))
                                    {
                                        defaultCodeValue = configItem.defaultValue;

                                        List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                        if (countries.Count > 0)
                                        {
                                            country = countries
                                                .Find(x => x.ISO3.ToLower() == defaultCodeValue.ToLower());

                                            if (country != null)
                                            {
                                                defaultValue = country.name;
                                                defaultAbbrValue = country.ISO2;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrWhiteSpace(defaultValue))
                        {
                            defaultValue = string.Empty;
                        }

                        if (cbx.IsEditable)
                        {
                            cbx.Text = defaultValue;
                        }
                        else
                        {
                            cbx.SelectedValue = defaultAbbrValue;
                        }

                        formFieldItem = new formField(fieldIdentifier, defaultAbbrValue);

                        _initialized_formStorageList.Add(formFieldItem);
                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);

                        #endregion
                    }
                }
            }

            /// <summary>
            /// Binds the controls from a model that already exists. Each control takes its value
            /// from the baseline list the subclass built from the loaded model, and a fresh working
            /// list gets one entry per control. Unlike the new-record helpers, this method does not
            /// append to the baseline, and it handles geo combos in the same loop as the other
            /// combos. All borders are cleared.
            /// </summary>
            public void populate_formStateObjects_fromModel()
            {
                // form configuration can vary...
                _flatFile_formStorageList = new System.Collections.Generic.List<formField>();

                formField formFieldItem;

                string fieldIdentifier = string.Empty;
                string fieldvalue = string.Empty;

                try
                {
                    // freetext form controls...
                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        fieldIdentifier = txb.Name.ToLower();

                        fieldvalue = string.Empty;
                        // The value is looked up in the baseline by the lowercased control name.
                        // Whitespace-only values are shown as empty.
                        fieldvalue = _initialized_formStorageList.getValue_byIdentifier(fieldIdentifier);

                        if (!string.IsNullOrWhiteSpace(fieldvalue))
                        {
                            txb.Text = fieldvalue;
                        }
                        else
                        {
                            txb.Text = string.Empty;
                        }

                        // The working entry takes the text box contents after assignment, so it
                        // matches what is displayed.
                        formFieldItem = new formField(fieldIdentifier, txb.Text);

                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);

                        // special processing for lab detection values...
                        if ((this.modelType == ModelType.labRecord) && (fieldIdentifier == "testresult_resultvalue"))
                        {
                            // For lab records the detection radios are set when the result-value
                            // text box is reached. They are only set if that text box is in the
                            // control list.
                            bool _bdTrue = false;
                            bool _adTrue = false;

                            string isBelowDetection = _initialized_formStorageList.getValue_byIdentifier("testresult_resultbelowdetection");
                            string isAboveDetection = _initialized_formStorageList.getValue_byIdentifier("testresult_resultabovedetection");

                            // The stored flags are first compared with the configured true-marker
                            // strings from settings. Below-detection wins over above-detection:
                            // when both flags equal their true markers, only the below radio is
                            // checked.
                            if (isBelowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectiontrue"))
                            {
                                _bdTrue = true;
                                _adTrue = false;
                            }
                            else if (isAboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectiontrue"))
                            {
                                _adTrue = true;
                                _bdTrue = false;
                            }
                            else
                            {
                                // A flag that matches neither of its markers is parsed with
                                // extensions.Parse<bool>, with false passed as the fallback. A
                                // value such as True therefore also counts as set.
                                if (isBelowDetection == sessionInstance.sessionData.settingsData.getSetting("belowdetectionfalse"))
                                {
                                    _bdTrue = false;
                                }
                                else
                                {
                                    _bdTrue = extensions.Parse<bool>(isBelowDetection, false);
                                }

                                if (isAboveDetection == sessionInstance.sessionData.settingsData.getSetting("abovedetectionfalse"))
                                {
                                    _adTrue = false;
                                }
                                else
                                {
                                    _adTrue = extensions.Parse<bool>(isAboveDetection, false);
                                }
                            }

                            RadioButton rBtn;

                            // Only one radio is checked. When neither flag is true, the detected
                            // radio is checked. Radios not found in the list are skipped without
                            // error.
                            if (_bdTrue)
                            {
                                rBtn = getRadioButton_Control_byIdentifier("testresult_resultbelowdetection_true");

                                if (rBtn != null)
                                {
                                    rBtn.IsChecked = true;
                                }
                            }
                            else if (_adTrue)
                            {
                                rBtn = getRadioButton_Control_byIdentifier("testresult_resultabovedetection_true");

                                if (rBtn != null)
                                {
                                    rBtn.IsChecked = true;
                                }
                            }
                            else
                            {
                                rBtn = getRadioButton_Control_byIdentifier("testresult_resultdetected_true");

                                if (rBtn != null)
                                {
                                    rBtn.IsChecked = true;
                                }
                            }
                        }
                    }

                    // calendar based form controls...
                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        fieldIdentifier = dp.Name.ToLower();

                        // Date baseline values go into the picker as text. The working entry is
                        // then read back from dp.Text, so it holds the picker's own text form of
                        // the date.
                        fieldvalue = _initialized_formStorageList.getValue_byIdentifier(fieldIdentifier);

                        if (!string.IsNullOrWhiteSpace(fieldvalue))
                        {
                            dp.Text = fieldvalue;
                        }
                        else
                        {
                            dp.Text = string.Empty;
                        }

                        formFieldItem = new formField(fieldIdentifier, dp.Text);

                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);
                    }

                    // combo-box (select drop-down) or editable combo-box form controls...
                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        fieldIdentifier = cbx.Name.ToLower();

                        // County combos take the value stored under the matching name identifier;
                        // for example, x_countycode reads x_countyname. State and country combos
                        // read their own abbreviation or code field.
                        if (fieldIdentifier.EndsWith("_countycode"))
                        {
                            fieldvalue = _initialized_formStorageList.getValue_byIdentifier(fieldIdentifier.Replace("_countycode", "_countyname"));
                        }
                        else
                        {
                            fieldvalue = _initialized_formStorageList.getValue_byIdentifier(fieldIdentifier);
                        }

                        if (string.IsNullOrWhiteSpace(fieldvalue))
                        {
                            fieldvalue = string.Empty;
                        }

                        if (cbx.IsEditable)
                        {
                            cbx.Text = fieldvalue;
                        }
                        else
                        {
                            cbx.SelectedValue = fieldvalue;
                        }

                        // The working entry holds the value after blank-to-empty normalisation,
                        // not the text the combo ends up showing.
                        formFieldItem = new formField(fieldIdentifier, fieldvalue);

                        _flatFile_formStorageList.Add(formFieldItem);

                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, true);
                    }
                }
                catch (Exception e)
                {
                    logging.log_exception("modelBoundForm.populate_formStateObjects_fromModel(" + modelType.ToString() + ") : Error parsing form values.", e);
                }
            }

            /// <summary>
            /// Validates every control and records its current value in the working list. Required
            /// fields come from the schema list for this model type. A field counts as provided
            /// when its trimmed value is not blank. Provided values are checked by the main
            /// window's formField_hasValidValue, and absent values fail only when required. Each
            /// value is compared with its baseline entry to set isChanged. Validation failures
            /// still return true; they are reported through hasIncompleteRequiredFields and red
            /// borders.
            /// </summary>
            public bool trySave_formState()
            {
                bool success = true;

                try
                {
                    string fieldIdentifier = string.Empty;
                    string fieldValue = string.Empty;
                    string selectedValue = string.Empty;
                    string comboText = string.Empty;
                    string fieldvalue = string.Empty;

                    bool fieldIsRequired = false;
                    bool valueWasProvided = false;
                    bool hasValidValue = false;

                    // These locals shadow the properties with the same names. They are copied to
                    // the properties only after every control has been processed, so an exception
                    // leaves the properties unchanged.
                    bool hasIncompleteRequiredFields = false;
                    bool formFieldMarkedDirty = false;

                    #region make sure there is config for this form type..

                    // Each model type has a list of all its field IDs and a list of its required
                    // field IDs. The required list chosen here decides which empty controls fail.
                    schemaFieldIdentifiersCollection fieldIDs = sessionInstance.sessionData.recordSchema.fieldIdentifiers;

                    List<string> requiredFieldIDs;

                    switch (this.modelType)
                    {
                        case ModelType.appUser:
                            {
                                List<string> allFieldIDs = fieldIDs.appUser_fieldIDs;
                                requiredFieldIDs = fieldIDs.appUser_required_fieldIDs;
                            }
                            break;
                        case ModelType.carePhysician:
                            {
                                List<string> allFieldIDs = fieldIDs.carePhysician_fieldIDs;
                                requiredFieldIDs = fieldIDs.carePhysician_required_fieldIDs;
                            }
                            break;
                        case ModelType.otherPhysician:
                            {
                                List<string> allFieldIDs = fieldIDs.otherPhysician_fieldIDs;
                                requiredFieldIDs = fieldIDs.otherPhysician_required_fieldIDs;
                            }
                            break;
                        case ModelType.collectionFacility:
                            {
                                List<string> allFieldIDs = fieldIDs.collectionFacility_fieldIDs;
                                requiredFieldIDs = fieldIDs.collectionFacility_required_fieldIDs;
                            }
                            break;
                        case ModelType.analysisFacility:
                            {
                                List<string> allFieldIDs = fieldIDs.analysisFacility_fieldIDs;
                                requiredFieldIDs = fieldIDs.analysisFacility_required_fieldIDs;
                            }
                            break;
                        case ModelType.reportingFacility:
                            {
                                List<string> allFieldIDs = fieldIDs.reportingFacility_fieldIDs;
                                requiredFieldIDs = fieldIDs.reportingFacility_required_fieldIDs;
                            }
                            break;
                        case ModelType.otherFacility:
                            {
                                List<string> allFieldIDs = fieldIDs.otherFacility_fieldIDs;
                                requiredFieldIDs = fieldIDs.otherFacility_required_fieldIDs;
                            }
                            break;
                        case ModelType.labRecord:
                            {
                                List<string> allFieldIDs = fieldIDs.labRecord_fieldIDs;
                                requiredFieldIDs = fieldIDs.labRecord_required_fieldIDs;
                            }
                            break;
                        // Reached only for a ModelType value outside the named members, for
                        // example one cast from an integer. The method then returns false without
                        // touching any control.
                        default:
                            {
                                return false;
                            }
                    }

                    #endregion

                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // freetext form controls...
                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        #region handle a freetext form control

                        fieldIsRequired = false;
                        valueWasProvided = false;
                        hasValidValue = true;

                        fieldIdentifier = txb.Name.ToLower();

                        // Contains is case-sensitive, so the schema's required IDs must be
                        // lowercase to match the lowercased control names.
                        if (requiredFieldIDs.Contains(fieldIdentifier))
                        {
                            fieldIsRequired = true;
                        }

                        // Text is trimmed, so whitespace-only input counts as not provided and is
                        // stored as empty.
                        fieldValue = txb.Text.Trim();

                        if (!string.IsNullOrWhiteSpace(fieldValue))
                        {
                            valueWasProvided = true;
                        }

                        // The result value is validated only when the detected radio is checked.
                        // When the below or above radio is checked, or when the detected radio is
                        // not found, the value is accepted as it is. With below or above checked,
                        // trySave_model stores the configured limit value instead of the typed
                        // text.
                        if (fieldIdentifier == "testresult_resultvalue")
                        {
                            // radiobutton to indicate a detected / below / above combo
                            //     Below Detection Limit
                            //     Detected
                            //     Above The Limit of Detection

                            RadioButton isDetected = getRadioButton_Control_byIdentifier("testresult_resultdetected_true");

                            if (isDetected != null)
                            {
                                if (isDetected.IsChecked == true)
                                {
                                    // true: this Value must be valid
                                    if (valueWasProvided)
                                    {
                                        hasValidValue = mw.formField_hasValidValue(txb);
                                    }
                                    else
                                    {
                                        if (fieldIsRequired)
                                        {
                                            hasValidValue = false;
                                        }

                                        // otherwise hasValidValue should remain:  TRUE
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (valueWasProvided)
                            {
                                hasValidValue = mw.formField_hasValidValue(txb);
                            }
                            else
                            {
                                if (fieldIsRequired)
                                {
                                    hasValidValue = false;
                                }

                                // otherwise hasValidValue should remain:  TRUE
                            }
                        }

                        // compare field against form state
                        string _initialValue = string.Empty;

                        // The baseline lookup is case-insensitive. A field with no baseline entry
                        // is compared with an empty string, so any non-blank value marks the form
                        // as changed.
                        formField _initialField = _initialized_formStorageList
                            .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                        if (_initialField != null)
                        {
                            _initialValue = _initialField.value;
                        }

                        if (fieldValue != _initialValue)
                        {
                            formFieldMarkedDirty = true;
                        }

                        // set field state
                        formField formFieldItem = _flatFile_formStorageList
                            .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                        // This assumes a populate helper created a working entry for this text
                        // box. If there is none, Find returns null, this assignment throws, and
                        // the method logs the error and returns false.
                        formFieldItem.value = fieldValue;

                        // set field validation
                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, hasValidValue);

                        // record validation error, if appplicable
                        if (!hasValidValue)
                        {
                            hasIncompleteRequiredFields = true;
                        }

                        #endregion
                    }

                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        #region handle a calendar date picker

                        fieldIsRequired = false;
                        valueWasProvided = false;
                        hasValidValue = true;

                        fieldIdentifier = dp.Name.ToLower();

                        if (requiredFieldIDs.Contains(fieldIdentifier))
                        {
                            fieldIsRequired = true;
                        }

                        // Reset for each picker because fieldValue is shared by the three loops.
                        fieldValue = string.Empty;

                        // The value is built from SelectedDate rather than from the picker's text.
                        if (dp.SelectedDate.HasValue)
                        {
                            fieldValue = dp.SelectedDate.ToJSONString();
                        }

                        if (!string.IsNullOrWhiteSpace(fieldValue))
                        {
                            valueWasProvided = true;
                        }

                        if (valueWasProvided)
                        {
                            hasValidValue = mw.formField_hasValidValue(dp);
                        }
                        else
                        {
                            if (fieldIsRequired)
                            {
                                hasValidValue = false;
                            }

                            // otherwise hasValidValue should remain:  TRUE
                        }

                        // compare field against form state
                        string _initialValue = string.Empty;

                        formField _initialField = _initialized_formStorageList
                            .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                        if (_initialField != null)
                        {
                            _initialValue = _initialField.value;
                        }

                        if (fieldValue != _initialValue)
                        {
                            formFieldMarkedDirty = true;
                        }

                        // set field state
                        formField formFieldItem = _flatFile_formStorageList
                            .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                        // Same precondition as for text boxes: each picker must already have a
                        // working entry, or the assignment throws and the method returns false.
                        formFieldItem.value = fieldValue;

                        // set field validation
                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, hasValidValue);

                        // record validation error, if appplicable
                        if (!hasValidValue)
                        {
                            hasIncompleteRequiredFields = true;
                        }

                        #endregion
                    }

                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        #region handle a drop-down / select combo box

                        fieldIsRequired = false;
                        valueWasProvided = false;
                        hasValidValue = true;

                        fieldIdentifier = cbx.Name.ToLower();

                        if (requiredFieldIDs.Contains(fieldIdentifier))
                        {
                            fieldIsRequired = true;
                        }

                        fieldValue = string.Empty;
                        selectedValue = string.Empty;
                        comboText = string.Empty;

                        // A selected item's value takes precedence. Typed text is only considered
                        // when the selected value is null or blank.
                        if (cbx.SelectedValue != null)
                        {
                            selectedValue = cbx.SelectedValue.ToString();

                            if (!string.IsNullOrWhiteSpace(selectedValue))
                            {
                                fieldValue = selectedValue;
                                valueWasProvided = true;
                            }
                        }

                        // This test uses selectedValue, so a combo whose selected item has a blank
                        // value is treated the same as one with nothing selected.
                        if (string.IsNullOrWhiteSpace(selectedValue))
                        {
                            // no value was selected from the drop-down, but maybe a valid entry was entered
                            // thru the editable combo object

                            if (cbx.IsEditable)
                            {
                                // A non-editable combo with no selection contributes an empty
                                // value and counts as not provided.
                                comboText = cbx.Text.Trim();
                            }
                            else
                            {
                                fieldValue = string.Empty;
                            }

                            if (!string.IsNullOrWhiteSpace(comboText))
                            {
                                fieldValue = comboText;

                                #region Handling to detect state "please select .." or "select .." or ".."
                                //  is this the best approach?  dunno if there any other handling that makes sense here
                                //  there are so many combo boxes, i'm not sure which "generically insert a subset of
                                //  these options ..." approach makes the most sense.

                                if (comboText.StartsWith("Please ") || comboText.StartsWith("Select "))
                                {
                                    // Placeholder text is recognised by how it starts and ends.
                                    // For example, Please select... or Select a state... is
                                    // cleared and counts as not provided, while Select one or
                                    // Please note is kept as a value. Text such as Select... with
                                    // no space after Select is not recognised and is kept.
                                    if (comboText.EndsWith("..."))
                                    {
                                        // assume that this is the built in option..
                                        comboText = string.Empty;
                                        fieldValue = string.Empty;
                                    }
                                    else
                                    {
                                        valueWasProvided = true;
                                    }
                                }
                                else
                                {
                                    // Any other typed text counts as provided and is checked by
                                    // formField_hasValidValue like a selected value.
                                    valueWasProvided = true;
                                }

                                #endregion
                            }
                        }

                        if (valueWasProvided)
                        {
                            // Deciding whether a value is valid is left to the main window for
                            // every control kind. This method only decides when to ask, and what
                            // to do when nothing was given.
                            hasValidValue = mw.formField_hasValidValue(cbx);
                        }
                        else
                        {
                            if (fieldIsRequired)
                            {
                                hasValidValue = false;
                            }

                            // otherwise hasValidValue should remain:  TRUE
                        }


                        // compare field against form state
                        string _initialValue = string.Empty;

                        formField _initialField = _initialized_formStorageList
                            .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                        if (_initialField != null)
                        {
                            _initialValue = _initialField.value;
                        }

                        if (fieldValue != _initialValue)
                        {
                            formFieldMarkedDirty = true;
                        }

                        // set field state
                        if ((!fieldIdentifier.EndsWith("_countycode"))
                            && (!fieldIdentifier.EndsWith("_stateabbr"))
                            && (!fieldIdentifier.EndsWith("_countryiso2")))
                        {
                            // Ordinary combos store the resolved value, and the same working-entry
                            // precondition as for text boxes applies. Geo combos take the else
                            // branch below.
                            formField formFieldItem = _flatFile_formStorageList
                                .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                            formFieldItem.value = fieldValue;
                        }
                        else
                        {
                            // we have state - county - country, so we have to store multiple abbreviations / codes
                            // and lookup the description fields...
                            formField formFieldItem = _flatFile_formStorageList
                                .Find(x => x.identifier.ToLower() == fieldIdentifier.ToLower());

                            // Geo entries are created when they do not exist instead of being
                            // assumed. This also covers the linked name and code identifiers,
                            // which the populate helpers never add.
                            if (formFieldItem != null)
                            {
                                // The stored code is the selected value only. Text typed into an
                                // editable geo combo leaves the code empty and is kept as the name
                                // below.
                                formFieldItem.value = selectedValue;
                            }
                            else
                            {
                                formFieldItem = new formField(fieldIdentifier, selectedValue);
                                _flatFile_formStorageList.Add(formFieldItem);
                            }

                            // guSubRegion files linked as .._countycode and .._countyname

                            if (fieldIdentifier.EndsWith("_countycode"))
                            {
                                // get const or combo text first:
                                fieldvalue = comboText;

                                // but prefer the "code" val:
                                if (valueWasProvided && (!string.IsNullOrWhiteSpace(selectedValue)))
                                {
                                    // The linked name prefers the name of the subregion whose code
                                    // was selected, and falls back to the typed text. For example,
                                    // selecting a county stores its code under _countycode and its
                                    // subregion name under _countyname. Typing a name without
                                    // selecting one stores an empty code and the typed name.
                                    List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                    if (subRegions.Count > 0)
                                    {
                                        geoSubRegion subRegion = subRegions
                                            .Find(x => x.subregionCode.ToLower() == selectedValue.ToLower());

                                        if (subRegion != null)
                                        {
                                            fieldvalue = subRegion.name;
                                        }
                                    }
                                }

                                // fieldIdentifier was lowercased when the control was read, so the
                                // derived _countyname identifier is lowercase and matches the
                                // lowercased stored identifiers.
                                formField formFieldItem2 = _flatFile_formStorageList
                                    .Find(x => x.identifier.ToLower() == fieldIdentifier.Replace("_countycode", "_countyname"));

                                if (formFieldItem2 != null)
                                {
                                    formFieldItem2.value = fieldvalue;
                                }
                                else
                                {
                                    formFieldItem2 = new formField(fieldIdentifier.Replace("_countycode", "_countyname"), fieldvalue);
                                    _flatFile_formStorageList.Add(formFieldItem2);
                                }
                            }

                            // geoRegion files linked as .._stateabbr, .._statename, .._statecode
                            if (fieldIdentifier.EndsWith("_stateabbr"))
                            {
                                // get const or combo text first:
                                fieldvalue = comboText;
                                // stateCode stays empty unless the selected abbreviation is found,
                                // so the _statecode entry is cleared whenever the state was only
                                // typed.
                                string stateCode = string.Empty;

                                // but prefer the "code" val:
                                if (valueWasProvided && (!string.IsNullOrWhiteSpace(selectedValue)))
                                {
                                    List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                    if (regions.Count > 0)
                                    {
                                        // Regions are matched by abbreviation across all regions,
                                        // ignoring case. The match supplies both the name and the
                                        // region code.
                                        geoRegion region = regions
                                            .Find(x => x.abbrev.ToLower() == selectedValue.ToLower());

                                        if (region != null)
                                        {
                                            fieldvalue = region.name;
                                            stateCode = region.regionCode;
                                        }
                                    }
                                }

                                formField formFieldItem2 = _flatFile_formStorageList
                                    .Find(x => x.identifier.ToLower() == fieldIdentifier.Replace("_stateabbr", "_statename"));

                                if (formFieldItem2 != null)
                                {
                                    formFieldItem2.value = fieldvalue;
                                }
                                else
                                {
                                    formFieldItem2 = new formField(fieldIdentifier.Replace("_stateabbr", "_statename"), fieldvalue);
                                    _flatFile_formStorageList.Add(formFieldItem2);
                                }

                                formField formFieldItem3 = _flatFile_formStorageList
                                    .Find(x => x.identifier.ToLower() == fieldIdentifier.Replace("_stateabbr", "_statecode"));

                                if (formFieldItem3 != null)
                                {
                                    // The state code is written even when it is empty, so an
                                    // abbreviation that matches no region clears a previously
                                    // stored code.
                                    formFieldItem3.value = stateCode;
                                }
                                else
                                {
                                    formFieldItem3 = new formField(fieldIdentifier.Replace("_stateabbr", "_statecode"), stateCode);
                                    _flatFile_formStorageList.Add(formFieldItem3);
                                }
                            }

                            // geoCountry files linked as .._countryiso2, .._countryname, .._countryiso3
                            if (fieldIdentifier.EndsWith("_countryiso2"))
                            {
                                // get const or combo text first:
                                fieldvalue = comboText;
                                string countryCode = string.Empty;

                                // but prefer the "code" val:
                                if (valueWasProvided && (!string.IsNullOrWhiteSpace(selectedValue)))
                                {
                                    List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                    if (countries.Count > 0)
                                    {
                                        // Countries are matched by two-letter code. The
                                        // three-letter code goes into the _countryiso3 entry and
                                        // the country name into _countryname; both are empty when
                                        // nothing matches and no text was typed.
                                        geoCountry country = countries
                                            .Find(x => x.ISO2.ToLower() == selectedValue.ToLower());

                                        if (country != null)
                                        {
                                            fieldvalue = country.name;
                                            countryCode = country.ISO3;
                                        }
                                    }
                                }

                                formField formFieldItem2 = _flatFile_formStorageList
                                    .Find(x => x.identifier.ToLower() == fieldIdentifier.Replace("_countryiso2", "_countryname"));

                                if (formFieldItem2 != null)
                                {
                                    formFieldItem2.value = fieldvalue;
                                }
                                else
                                {
                                    formFieldItem2 = new formField(fieldIdentifier.Replace("_countryiso2", "_countryname"), fieldvalue);
                                    _flatFile_formStorageList.Add(formFieldItem2);
                                }

                                formField formFieldItem3 = _flatFile_formStorageList
                                    .Find(x => x.identifier.ToLower() == fieldIdentifier.Replace("_countryiso2", "_countryiso3"));

                                if (formFieldItem3 != null)
                                {
                                    // As with the state code, an unmatched country writes an empty
                                    // three-letter code over any earlier value.
                                    formFieldItem3.value = countryCode;
                                }
                                else
                                {
                                    formFieldItem3 = new formField(fieldIdentifier.Replace("_countryiso2", "_countryiso3"), countryCode);
                                    _flatFile_formStorageList.Add(formFieldItem3);
                                }
                            }
                        }

                        // set field validation
                        setRequiredField_Border_byChildControlIdentifier(modelType, fieldIdentifier, hasValidValue);

                        // record validation error, if appplicable
                        if (!hasValidValue)
                        {
                            hasIncompleteRequiredFields = true;
                        }

                        #endregion
                    }

                    // Copied out only after every control has been processed. An exception before
                    // this point leaves both properties as they were.
                    this.hasIncompleteRequiredFields = hasIncompleteRequiredFields;
                    this.isChanged = formFieldMarkedDirty;

                    // True here means the form was read, not that it passed validation. Validation
                    // results are carried by hasIncompleteRequiredFields.
                    success = true;
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("modelBoundForm.trySave_formState() : Error parsing form values.", e);
                }

                return success;
            }

            /// <summary>
            /// Discards unsaved edits. A form in New mode is cleared through populateAsNew; an
            /// edited one is reloaded by id through populateForm. The three overloads differ only
            /// in the model type, and each subclass's parameterless resetForm passes its own model.
            /// A null model in Edit mode throws when its id is read.
            /// </summary>
            public void resetForm(appUser initialized_model)
            {
                if (dataEntryMode == FormEntryMode.New)
                {
                    // clear form
                    populateAsNew();
                }
                else
                {
                    // rebind the model, and then bind the form from the model
                    string modelId = initialized_model.id;

                    populateForm(modelId);
                }
            }

            public void resetForm(labRecord initialized_model)
            {
                if (dataEntryMode == FormEntryMode.New)
                {
                    // clear form
                    populateAsNew();
                }
                else
                {
                    // rebind the model, and then bind the form from the model
                    string modelId = initialized_model.id;

                    populateForm(modelId);
                }
            }

            public void resetForm(physicianFacility initialized_model)
            {
                if (dataEntryMode == FormEntryMode.New)
                {
                    // clear form
                    populateAsNew();
                }
                else
                {
                    // rebind the model, and then bind the form from the model
                    string modelId = initialized_model.id;

                    populateForm(modelId);
                }
            }

            /// <summary>
            /// Finds a control's border by name. It looks first in border_Controls, then searches
            /// the model type's parent panel in the main window with DynamicFields.findControl, and
            /// caches any border found there. For example, the identifier Patient_City gives
            /// patient_city_brdr. Returns null when neither search finds a border.
            /// </summary>
            private Border getBorder_byChildControlIdentifier(ModelType modelType, string identifier)
            {
                // border names == control names + "_brdr"
                string _brdrName = identifier.ToLower() + "_brdr";

                Border foundBorder = this.border_Controls
                    .Find(x => x.Name.ToLower() == _brdrName);

                if (foundBorder == null)
                {
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    switch (modelType)
                    {
                        case ModelType.labRecord:
                            foundBorder = DynamicFields.findControl<Border>(mw.labRec_parent, _brdrName);
                            break;
                        case ModelType.carePhysician:
                            foundBorder = DynamicFields.findControl<Border>(mw.carePhys_parent, _brdrName);
                            break;
                        case ModelType.otherPhysician:
                            foundBorder = DynamicFields.findControl<Border>(mw.otherPhys_parent, _brdrName);
                            break;
                        case ModelType.collectionFacility:
                            foundBorder = DynamicFields.findControl<Border>(mw.collectionFac_parent, _brdrName);
                            break;
                        case ModelType.analysisFacility:
                            foundBorder = DynamicFields.findControl<Border>(mw.analysisFac_parent, _brdrName);
                            break;
                        case ModelType.reportingFacility:
                            foundBorder = DynamicFields.findControl<Border>(mw.reportingFac_parent, _brdrName);
                            break;
                        case ModelType.otherFacility:
                            foundBorder = DynamicFields.findControl<Border>(mw.otherFac_parent, _brdrName);
                            break;
                        case ModelType.appUser:
                            foundBorder = DynamicFields.findControl<Border>(mw.appUser_parent, _brdrName);
                            break;
                    }

                    // Only borders that were found are cached. A border that does not exist is
                    // searched for again on every call.
                    if (foundBorder != null)
                    {
                        border_Controls.Add(foundBorder);
                    }
                }

                return foundBorder;
            }

            #endregion
        }

        #endregion

        #region Model Specific Implementations of the Abstract View-Model-Binding-Form class. 

        /// <summary>
        /// Bound form for lab records. The model lives in the session's active record set, and its
        /// flat fields come from flatFileLabRecord. Detection state is held in three radio buttons
        /// and written to the record as configured marker strings.
        /// </summary>
        public class labRecord_boundForm : modelBoundForm
        {
            private labRecord _initialized_model;

            #region members / state parameters specific to this bound form / model type

            /// <summary>
            /// Optional text boxes that the two populateDefault methods fill from settings. Either
            /// may be left null, in which case its method does nothing.
            /// </summary>
            public TextBox belowDetectionValue_textBox;
            public TextBox aboveDetectionValue_textBox;

            #endregion


            /// <summary>
            /// Starts in New mode with a blank lab record for the session user. Each baseline field
            /// is copied into the working list so that name lookups work before any populate call.
            /// </summary>
            public labRecord_boundForm()
            {
                this.modelType = ModelType.labRecord;

                this.dataEntryMode = FormEntryMode.New;
                this.isChanged = false;
                this.hasIncompleteRequiredFields = false;

                this.textBox_Controls = new List<TextBox>();
                this.datePicker_Controls = new List<DatePicker>();
                this.comboBox_Controls = new List<ComboBox>();
                this.radioButton_Controls = new List<RadioButton>();
                this.border_Controls = new List<Border>();

                // The model is created for the session user id, so the session must be initialised
                // before this form is constructed.
                _initialized_model = new labRecord(sessionInstance.sessionData.userId);
                _initialized_formStorageList = new models.flatFileRecordData.flatFileLabRecord(_initialized_model).fields;
                _flatFile_formStorageList = new List<formField>();

                foreach (formField formFieldItem in _initialized_formStorageList)
                {
                    _flatFile_formStorageList.Add(formFieldItem);
                }
            }

            /// <summary>
            /// Fills the below-detection text box with the BelowDetectionValue setting, the same
            /// value trySave_model stores when the below radio is checked. The setting is read
            /// fresh on each call.
            /// </summary>
            public void populateDefaultBelowDetectionValue()
            {
                string defaultValue = sessionInstance.sessionData.settingsData.getSetting("BelowDetectionValue");

                if (belowDetectionValue_textBox != null)
                {
                    belowDetectionValue_textBox.Text = defaultValue;
                }
            }

            public void populateDefaultAboveDetectionValue()
            {
                string defaultValue = sessionInstance.sessionData.settingsData.getSetting("AboveDetectionValue");

                if (aboveDetectionValue_textBox != null)
                {
                    aboveDetectionValue_textBox.Text = defaultValue;
                }
            }

            /// <summary>
            /// Clears the form for a new lab record. The new model is given the session facility as
            /// its reporting facility before its fields are flattened, so that facility's fields
            /// are part of the baseline. Both new-record helpers then run, ordinary controls first
            /// and geo combos second.
            /// </summary>
            public override void populateAsNew()
            {
                dataEntryMode = FormEntryMode.New;
                isChanged = false;

                _initialized_model = new labRecord(sessionInstance.sessionData.userId);

                // IMPORTANT: specify the initial facility for the default lab record, and then populate the rest of 
                //            the form's state objects...
                _initialized_model.reportingFacilityId = sessionInstance.sessionData.facilityId;

                _initialized_formStorageList = new models.flatFileRecordData.flatFileLabRecord(_initialized_model).fields;

                populate_formStateObjects_asNew();
                populate_geoData_formStateObjects_asNew();

                // radiobutton to indicate a detected / below / above combo
                //     Below Detection Limit
                //     Detected
                //     Above The Limit of Detection
                RadioButton isDetected = getRadioButton_Control_byIdentifier("testresult_resultdetected_true");

                // Detected is the default state for a new result, so a typed result value is
                // validated when the form is checked.
                if (isDetected != null)
                {
                    isDetected.IsChecked = true;
                }

                // update the character of the screen / GUI
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                // New and Delete are hidden because the record has not yet been saved into the
                // record set.
                mw.btn_labRec_new.Visibility = Visibility.Hidden;
                mw.btn_labRec_delete.Visibility = Visibility.Hidden;

                mw.txbl_labRec_title.Text = "New Lab Record";

                // set the focus on the GUI...
                focusControl.Focus();
            }

            /// <summary>
            /// Loads a lab record by id from the active record set. An unknown id, including null,
            /// falls back to populateAsNew and still switches to tab 1. A found record is given the
            /// session facility id before flattening, then bound in Edit mode, titled with the
            /// patient name, and shown with its New and Delete buttons.
            /// </summary>
            public override void populateForm(string labRecordId)
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                // The id is matched with exact string equality, so case matters.
                _initialized_model = sessionInstance.sessionData.activeRecordSet.records
                    .Find(x => x.id == labRecordId);

                if (_initialized_model == null)
                {
                    // clear the form
                    populateAsNew();
                    mw.navigateToTab(1);

                    return;
                }
                else
                {
                    // IMPORTANT: specify the initial facility for the default lab record, and then populate the rest of 
                    //            the form's state objects...
                    _initialized_model.reportingFacilityId = sessionInstance.sessionData.facilityId;
                }

                dataEntryMode = FormEntryMode.Edit;
                isChanged = false;

                _initialized_formStorageList = new models.flatFileRecordData.flatFileLabRecord(_initialized_model).fields;

                populate_formStateObjects_fromModel();

                // update the character of the screen / GUI
                mw.txbl_labRec_title.Text = "Lab Record: " + getCurrentModel_NameOrIdentifier();

                mw.btn_labRec_new.Visibility = Visibility.Visible;
                mw.btn_labRec_delete.Visibility = Visibility.Visible;

                mw.navigateToTab(1);

                // set the focus on the GUI...
                focusControl.Focus();
            }

            /// <summary>
            /// Passes the current model, so in Edit mode the record with the same id is reloaded
            /// from the session set and unsaved control changes are dropped.
            /// </summary>
            public override void resetForm()
            {
                resetForm(_initialized_model);
            }

            /// <summary>
            /// Display name for titles, read from the working list. It uses patient_fullName when
            /// set, otherwise the first and last names joined by a space, otherwise [No Name]. For
            /// example, first A and last B give A B, and only a last name B gives B.
            /// </summary>
            public override string getCurrentModel_NameOrIdentifier()
            {
                string patNameOrIdentifier = _flatFile_formStorageList
                    .getValue_byIdentifier("patient_fullName");

                if (string.IsNullOrWhiteSpace(patNameOrIdentifier))
                {
                    // build name from parts...
                    string firstName = _flatFile_formStorageList.getValue_byIdentifier("patient_firstname");
                    string lastName = _flatFile_formStorageList.getValue_byIdentifier("patient_lastname");

                    if (!string.IsNullOrWhiteSpace(firstName))
                    {
                        patNameOrIdentifier = firstName;
                    }

                    if (!string.IsNullOrWhiteSpace(lastName))
                    {
                        if (!string.IsNullOrWhiteSpace(patNameOrIdentifier))
                        {
                            patNameOrIdentifier += " ";
                        }

                        patNameOrIdentifier += lastName;
                    }
                }

                if (!string.IsNullOrWhiteSpace(patNameOrIdentifier))
                {
                    return patNameOrIdentifier;
                }

                return "[No Name]";
            }

            public override string getCurrentModel_Id()
            {
                return _initialized_model.id;
            }

            /// <summary>
            /// Copies every control into the lab record, adds it to the active record set when it
            /// is new, saves the set, and refreshes the lab grid. Unlike the other forms, dates are
            /// passed as DateTime? values rather than strings. No validation happens here.
            /// </summary>
            public override bool trySave_model()
            {
                bool success = true;

                try
                {
                    // freetext form controls...

                    string fieldIdentifier = string.Empty;
                    string fieldValue = string.Empty;
                    string selectedValue = string.Empty;
                    string comboText = string.Empty;
                    string detectionResult = string.Empty;

                    // Set only when the below radio is checked. It stops the above radio from
                    // being considered, so below wins when both are checked.
                    bool valueIsBelowDetection = false;

                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        fieldIdentifier = txb.Name.ToLower();
                        fieldValue = txb.Text.Trim();

                        // special handling for determining the Value of Detection for a lab test result...
                        if (fieldIdentifier == "testresult_resultvalue")
                        {
                            // radiobutton to indicate a detected / below / above combo
                            //     Below Detection Limit
                            //     Detected
                            //     Above The Limit of Detection

                            RadioButton isDetected = getRadioButton_Control_byIdentifier("testresult_resultbelowdetection_true");

                            // The detection flags are written while the result-value text box is
                            // being processed, so they are saved only if that text box is among
                            // the controls. When the below radio is not found, no below flag is
                            // written and the above check still runs.
                            if (isDetected != null)
                            {
                                if (isDetected.IsChecked == true)
                                {
                                    valueIsBelowDetection = true;
                                    detectionResult = sessionInstance.sessionData.settingsData.getSetting("belowdetectiontrue");
                                    // A below-detection result replaces whatever was typed with
                                    // the BelowDetectionValue setting. The above branch does the
                                    // same with AboveDetectionValue. The replacement is what gets
                                    // written as the result value after this block.
                                    fieldValue = sessionInstance.sessionData.settingsData.getSetting("BelowDetectionValue");
                                }
                                else
                                {
                                    detectionResult = sessionInstance.sessionData.settingsData.getSetting("belowdetectionfalse");
                                }

                                _initialized_model.setValue_byIdentifier("testresult_resultbelowdetection", detectionResult);
                            }

                            if (!valueIsBelowDetection)
                            {
                                isDetected = getRadioButton_Control_byIdentifier("testresult_resultabovedetection_true");

                                if (isDetected != null)
                                {
                                    if (isDetected.IsChecked == true)
                                    {
                                        detectionResult = sessionInstance.sessionData.settingsData.getSetting("abovedetectiontrue");
                                        fieldValue = sessionInstance.sessionData.settingsData.getSetting("AboveDetectionValue");
                                    }
                                    else
                                    {
                                        detectionResult = sessionInstance.sessionData.settingsData.getSetting("abovedetectionfalse");
                                    }

                                    _initialized_model.setValue_byIdentifier("testresult_resultabovedetection", detectionResult);
                                }
                            }
                        }

                        // Every text box, including the result value, is written under its
                        // lowercased name with surrounding whitespace trimmed.
                        _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                    }

                    // calendar based form controls...
                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        // Unlike text boxes, date pickers and combos pass the control Name without
                        // lowercasing it.
                        fieldIdentifier = dp.Name;
                        System.DateTime? val = null;

                        if (dp.SelectedDate.HasValue)
                        {
                            val = dp.SelectedDate;
                        }

                        // A cleared picker passes null rather than an empty string.
                        _initialized_model.setValue_byIdentifier(fieldIdentifier, val);
                    }

                    // combo-box (select drop-down) or editable combo-box form controls...
                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        fieldIdentifier = cbx.Name;
                        fieldValue = string.Empty;

                        selectedValue = string.Empty;
                        comboText = string.Empty;

                        // Same resolution as in trySave_formState: the selected value first, then
                        // editable text with placeholders removed. No validity flags are kept
                        // here.
                        if (cbx.SelectedValue != null)
                        {
                            selectedValue = cbx.SelectedValue.ToString();

                            if (!string.IsNullOrWhiteSpace(selectedValue))
                            {
                                fieldValue = selectedValue;
                            }
                        }

                        if (string.IsNullOrWhiteSpace(selectedValue))
                        {
                            // no value was selected from the drop-down, but maybe a valid entry was entered
                            // thru the editable combo object

                            if (cbx.IsEditable)
                            {
                                comboText = cbx.Text.Trim();
                            }
                            else
                            {
                                fieldValue = string.Empty;
                            }

                            if (!string.IsNullOrWhiteSpace(comboText))
                            {
                                fieldValue = comboText;

                                #region Handling to detect state "please select .." or "select .." or ".."
                                //  is this the best approach?  dunno if there any other handling that makes sense here
                                //  there are so many combo boxes, i'm not sure which "generically insert a subset of
                                //  these options ..." approach makes the most sense.

                                if (comboText.StartsWith("Please ") || comboText.StartsWith("Select "))
                                {
                                    // A Please or Select text without the three-dot ending is
                                    // simply kept as the value.
                                    if (comboText.EndsWith("..."))
                                    {
                                        // assume that this is the built in option..
                                        comboText = string.Empty;
                                        fieldValue = string.Empty;
                                    }
                                }
                                #endregion
                            }
                        }

                        // other silent combo box fields that aren't geo-details 
                        if ((!fieldIdentifier.EndsWith("_countycode"))
                            && (!fieldIdentifier.EndsWith("_stateabbr"))
                            && (!fieldIdentifier.EndsWith("_countryiso2")))
                        {
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                        }
                        else
                        {
                            // we have state - county - country, so we have to store multiple abbreviations / codes
                            // and lookup the description fields...
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, selectedValue);

                            // geoSubRegion files linked as .._countycode and .._countyname

                            if (fieldIdentifier.EndsWith("_countycode"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    // In the geo branch the code field receives the selected value
                                    // only, so typed text never becomes a code. Subregion names
                                    // come from the active region's list. A code not found there
                                    // leaves the typed text, or an empty string, as the county
                                    // name.
                                    List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                    if (subRegions.Count > 0)
                                    {
                                        geoSubRegion subRegion = subRegions
                                            .Find(x => x.subregionCode.ToLower() == selectedValue.ToLower());

                                        if (subRegion != null)
                                        {
                                            fieldValue = subRegion.name;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countycode", "_countyname"), fieldValue);
                            }

                            // geoRegion files linked as .._stateabbr, .._statename, .._statecode
                            if (fieldIdentifier.EndsWith("_stateabbr"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string stateCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                    if (regions.Count > 0)
                                    {
                                        geoRegion region = regions
                                            .Find(x => x.abbrev.ToLower() == selectedValue.ToLower());

                                        if (region != null)
                                        {
                                            fieldValue = region.name;
                                            stateCode = region.regionCode;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(stateCode))
                                {
                                    stateCode = string.Empty;
                                }

                                // Both linked fields are always written, so a state combo with no
                                // selection clears the stored name and code unless text was typed.
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statename"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statecode"), stateCode);
                            }

                            // geoCountry files linked as .._countryiso2, .._countryname, .._countryiso3
                            if (fieldIdentifier.EndsWith("_countryiso2"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string countryCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                    if (countries.Count > 0)
                                    {
                                        geoCountry country = countries
                                            .Find(x => x.ISO2.ToLower() == selectedValue.ToLower());

                                        if (country != null)
                                        {
                                            fieldValue = country.name;
                                            countryCode = country.ISO3;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(countryCode))
                                {
                                    countryCode = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryname"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryiso3"), countryCode);
                            }
                        }
                    }

                    // Contains prevents the same model from being added twice if a new record is
                    // saved again while still in New mode, for example after a failed save.
                    if (dataEntryMode == FormEntryMode.New && !sessionInstance.sessionData.activeRecordSet.records.Contains(_initialized_model))
                    {
                        sessionInstance.sessionData.activeRecordSet.records.Add(_initialized_model);
                    }

                    // refer to current changes before saving...
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // a little redundant - but attempt to (re)save the object...
                    success = sessionInstance.sessionData.activeRecordSet.save();

                    // The whole record set is saved, not just this record. On success a first save
                    // switches the form to Edit, so later saves skip the add and the title and
                    // buttons match a loaded record.
                    if (success)
                    {
                        if (dataEntryMode == FormEntryMode.New)
                        {
                            dataEntryMode = FormEntryMode.Edit;

                            mw.txbl_labRec_title.Text = "Lab Record: " + getCurrentModel_NameOrIdentifier();

                            mw.btn_labRec_new.Visibility = Visibility.Visible;
                            mw.btn_labRec_delete.Visibility = Visibility.Visible;
                        }

                        // refresh the GUI: This lab record has changed, so update it in the grid on the main app window...
                        dataBinding.BindLabRecords(mw.dg_labRecords);
                    }
                    else
                    {
                        // On a failed save the model stays in the in-memory record set and the
                        // form keeps its current mode.
                        oopsDialog dlg = new oopsDialog("There was an error saving the current Lab Record.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("labRecord_boundForm.trySave_model() : An error occurred.", e);
                }

                return success;
            }

            /// <summary>
            /// Removes the current record from the active set, saves the set, refreshes the grid,
            /// and then clears the form with populateAsNew. Returns false when the record was not
            /// in the set, when saving fails, or on an exception.
            /// </summary>
            public override bool delete_model()
            {
                bool success = true;

                try
                {
                    // List.Remove returns false when the record is not in the set. Saving is still
                    // attempted.
                    success = sessionInstance.sessionData.activeRecordSet.records.Remove(_initialized_model);

                    // refer to current changes before saving...
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // a little redundant - but attempt to (re)save the object...
                    if (sessionInstance.sessionData.activeRecordSet.save())
                    {
                        // refresh the GUI: This lab record has changed, so update it in the grid on the main app window...
                        dataBinding.BindLabRecords(mw.dg_labRecords);
                    }
                    else
                    {
                        success = false;
                        oopsDialog dlg = new oopsDialog("There was an error deleting the current Lab Record.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }

                    // This also runs after a failed save, so the form is cleared in every case
                    // that reaches it.
                    populateAsNew();
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("labRecord_boundForm.delete_model() : An error occurred.", e);
                }

                return success;
            }
        }

        /// <summary>
        /// Bound form shared by care physicians, other physicians and the collection, analysis,
        /// reporting and other facilities. The model type decides which role flag is set on the
        /// physicianFacility model, the identifier prefix for its flat fields, and which title,
        /// buttons and tab are used.
        /// </summary>
        public class physicianFacility_boundForm : modelBoundForm
        {
            private physicianFacility _initialized_model;
            /// <summary>
            /// Prefix such as carePhysician_ that is put in front of field names when the model is
            /// flattened and when name fields are read. It is set by the constructor that takes a
            /// ModelType.
            /// </summary>
            public string flatFileFormPrefix { get; set; }

            /// <summary>
            /// Parameterless constructor. The model type is fixed to reportingFacility, so the
            /// switch below always takes its default branch and sets isReportingFacility.
            /// </summary>
            public physicianFacility_boundForm()
            {
                this.modelType = ModelType.reportingFacility;

                this.dataEntryMode = FormEntryMode.New;
                this.isChanged = false;
                this.hasIncompleteRequiredFields = false;

                this.textBox_Controls = new List<TextBox>();
                this.datePicker_Controls = new List<DatePicker>();
                this.comboBox_Controls = new List<ComboBox>();
                this.radioButton_Controls = new List<RadioButton>();
                this.border_Controls = new List<Border>();

                _initialized_model = new physicianFacility(sessionInstance.sessionData.userId);

                switch (this.modelType)
                {
                    case ModelType.carePhysician:
                        _initialized_model.isCarePhysician = true;
                        break;
                    case ModelType.otherPhysician:
                        _initialized_model.isOtherPhysician = true;
                        break;
                    case ModelType.collectionFacility:
                        _initialized_model.isCollectionFacility = true;
                        break;
                    case ModelType.analysisFacility:
                        _initialized_model.isAnalysisFacility = true;
                        break;
                    case ModelType.otherFacility:
                        _initialized_model.isOtherFacility = true;
                        break;
                    default:
                        _initialized_model.isReportingFacility = true;  // default if not set..
                        break;
                }

                _initialized_formStorageList = _initialized_model.getFlatFileFormFields(flatFileFormPrefix);
                _flatFile_formStorageList = new List<formField>();

                foreach (formField formFieldItem in _initialized_formStorageList)
                {
                    _flatFile_formStorageList.Add(formFieldItem);
                }
            }

            /// <summary>
            /// Main constructor. For the given type it sets the role flag, the singular and plural
            /// names from the schema's physician/facility settings, the field prefix, and the tab
            /// title. A reporting facility gets This Reporting Facility when no singular name is
            /// configured, and an empty plural name. Any other type, such as labRecord, matches no
            /// case and leaves the prefix and names unset.
            /// </summary>
            public physicianFacility_boundForm(ModelType modelType)
            {
                this.modelType = modelType;

                this.dataEntryMode = FormEntryMode.New;
                this.isChanged = false;
                this.hasIncompleteRequiredFields = false;

                this.textBox_Controls = new List<TextBox>();
                this.datePicker_Controls = new List<DatePicker>();
                this.comboBox_Controls = new List<ComboBox>();
                this.radioButton_Controls = new List<RadioButton>();
                this.border_Controls = new List<Border>();

                _initialized_model = new physicianFacility(sessionInstance.sessionData.userId);

                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                // Names and titles come from the schema's physician/facility settings, so the
                // label shown for each role depends on configuration.
                physicianFacilitySettings pfSettings = sessionInstance.sessionData.recordSchema.physicianFacilitySettings;

                switch (this.modelType)
                {
                    case ModelType.carePhysician:
                        _initialized_model.isCarePhysician = true;
                        modelNameSingular = pfSettings.carePhysician_singularName;
                        modelNamePlural = pfSettings.carePhysician_pluralName;
                        flatFileFormPrefix = "carePhysician_";
                        mw.txbl_carePhys_title.Text = "New " + modelNameSingular;
                        break;
                    case ModelType.otherPhysician:
                        _initialized_model.isOtherPhysician = true;
                        modelNameSingular = pfSettings.otherPhysician_singularName;
                        modelNamePlural = pfSettings.otherPhysician_pluralName;
                        flatFileFormPrefix = "otherPhysician_";
                        mw.txbl_otherPhys_title.Text = "New " + modelNameSingular;
                        break;
                    case ModelType.collectionFacility:
                        _initialized_model.isCollectionFacility = true;
                        modelNameSingular = pfSettings.collectionFacility_singularName;
                        modelNamePlural = pfSettings.collectionFacility_pluralName;
                        flatFileFormPrefix = "collectionFacility_";
                        mw.txbl_collectionFac_title.Text = "New " + modelNameSingular;
                        break;
                    case ModelType.analysisFacility:
                        _initialized_model.isAnalysisFacility = true;
                        modelNameSingular = pfSettings.analysisFacility_singularName;
                        modelNamePlural = pfSettings.analysisFacility_pluralName;
                        flatFileFormPrefix = "analysisFacility_";
                        mw.txbl_analysisFac_title.Text = "New " + modelNameSingular;
                        break;
                    case ModelType.otherFacility:
                        _initialized_model.isOtherFacility = true;
                        modelNameSingular = pfSettings.otherFacility_singularName;
                        modelNamePlural = pfSettings.otherFacility_pluralName;
                        flatFileFormPrefix = "otherFacility_";
                        mw.txbl_otherFac_title.Text = "New " + modelNameSingular;
                        break;
                    case ModelType.reportingFacility:
                        _initialized_model.isReportingFacility = true;
                        modelNameSingular = pfSettings.reportingFacility_singularName;

                        if (string.IsNullOrWhiteSpace(modelNameSingular))
                        {
                            modelNameSingular = "This Reporting Facility";
                        }

                        modelNamePlural = string.Empty;
                        flatFileFormPrefix = "reportingFacility_";
                        mw.txbl_reportingFac_title.Text = "New " + modelNameSingular;
                        break;
                }

                // Flattened after the switch, so the role flag and prefix are already in place
                // when the fields are built.
                _initialized_formStorageList = _initialized_model.getFlatFileFormFields(flatFileFormPrefix);
                _flatFile_formStorageList = new List<formField>();

                foreach (formField formFieldItem in _initialized_formStorageList)
                {
                    _flatFile_formStorageList.Add(formFieldItem);
                }
            }

            /// <summary>
            /// Prepares a new physician or facility. For the reporting-facility form, an existing
            /// facility flagged as reporting is loaded instead, so no new reporting facility can be
            /// started while one with an id exists. Otherwise a fresh model is flattened, both
            /// new-record helpers run, and the type's role flag, hidden buttons and title are set.
            /// </summary>
            public override void populateAsNew()
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                sessionInstance _session = sessionInstance.sessionData;

                // The Count check only skips the search when there are no physicians or facilities
                // at all.
                if ((this.modelType == ModelType.reportingFacility) && (_session.facilityData.physiciansFacilities.Count > 0))
                {
                    physicianFacility init = _session.facilityData.physiciansFacilities
                        .Find(x => x.isReportingFacility == true);

                    // A reporting facility with an empty id is ignored, and a blank form is shown
                    // instead.
                    if ((init != null) && (!string.IsNullOrEmpty(init.id)))
                    {
                        // this facility is already configured... 
                        // don't prompt to create a new one, simply load the one we have...

                        _session.setSessionFacilityData(init.id);
                        _session.updateSessionStorageObject();

                        // The header and session take the facility's own getNameIdentifier, not
                        // this form's getCurrentModel_NameOrIdentifier.
                        string facilityDisplayName = init.getNameIdentifier();
                        _session.facilityDisplayName = facilityDisplayName;
                        mw.txbl_facilityName.Text = facilityDisplayName;

                        // populateForm finds this facility by its id, so it does not fall back to
                        // populateAsNew and the two calls do not repeat.
                        populateForm(init.id);
                        return;
                    }
                }

                dataEntryMode = FormEntryMode.New;
                isChanged = false;

                _initialized_model = new physicianFacility(_session.userId);

                _initialized_formStorageList = _initialized_model.getFlatFileFormFields(flatFileFormPrefix);

                populate_formStateObjects_asNew();
                populate_geoData_formStateObjects_asNew();

                switch (this.modelType)
                {
                    case ModelType.carePhysician:
                        _initialized_model.isCarePhysician = true;

                        mw.btn_carePhys_new.Visibility = Visibility.Hidden;
                        mw.btn_carePhys_delete.Visibility = Visibility.Hidden;

                        mw.txbl_carePhys_title.Text = "New " + this.modelNameSingular;

                        break;
                    case ModelType.otherPhysician:
                        _initialized_model.isOtherPhysician = true;

                        mw.btn_otherPhys_new.Visibility = Visibility.Hidden;
                        mw.btn_otherPhys_delete.Visibility = Visibility.Hidden;

                        mw.txbl_otherPhys_title.Text = "New " + this.modelNameSingular;

                        break;
                    case ModelType.collectionFacility:
                        _initialized_model.isCollectionFacility = true;

                        mw.btn_collectionFac_new.Visibility = Visibility.Hidden;
                        mw.btn_collectionFac_delete.Visibility = Visibility.Hidden;

                        mw.txbl_collectionFac_title.Text = "New " + this.modelNameSingular;

                        break;
                    case ModelType.analysisFacility:
                        _initialized_model.isAnalysisFacility = true;

                        mw.btn_analysisFac_new.Visibility = Visibility.Hidden;
                        mw.btn_analysisFac_delete.Visibility = Visibility.Hidden;

                        mw.txbl_analysisFac_title.Text = "New " + this.modelNameSingular;

                        break;
                    case ModelType.otherFacility:
                        _initialized_model.isOtherFacility = true;

                        mw.btn_otherFac_new.Visibility = Visibility.Hidden;
                        mw.btn_otherFac_delete.Visibility = Visibility.Hidden;

                        mw.txbl_otherFac_title.Text = "New " + this.modelNameSingular;

                        break;
                    // The default branch covers the reporting facility and any unlisted type. Its
                    // title marks the record as required, and the New and Delete buttons are not
                    // touched.
                    default:
                        _initialized_model.isReportingFacility = true;  // default if not set..

                        // can't really delete this here...
                        mw.txbl_reportingFac_title.Text = this.modelNameSingular + ": [Required]";

                        break;
                }

                // set the focus on the GUI...
                focusControl.Focus();
            }

            /// <summary>
            /// Loads a physician or facility by id from the session facility data. An unknown id
            /// clears the form through populateAsNew and switches to tab 2 and this type's sub-tab.
            /// A found model is flattened with this form's prefix, bound in Edit mode, flagged for
            /// this form's role, titled, and shown.
            /// </summary>
            public override void populateForm(string physFacId)
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                _initialized_model = sessionInstance.sessionData.facilityData.physiciansFacilities
                    .Find(x => x.id == physFacId);

                if (_initialized_model == null)
                {
                    // clear the form
                    populateAsNew();

                    mw.navigateToTab(2);
                    mw.navigateToPhysFacSubTab(this.modelType);

                    return;
                }

                dataEntryMode = FormEntryMode.Edit;
                isChanged = false;

                _initialized_formStorageList = _initialized_model.getFlatFileFormFields(flatFileFormPrefix);

                populate_formStateObjects_fromModel();

                // Holds only the title prefix, the singular name followed by a colon. The display
                // name is appended in each case below.
                string _nameOrIdent = this.modelNameSingular + ": ";

                switch (this.modelType)
                {
                    case ModelType.carePhysician:
                        // The role flag is set on the loaded model, marking it with this form's
                        // role.
                        _initialized_model.isCarePhysician = true;

                        mw.btn_carePhys_new.Visibility = Visibility.Visible;
                        mw.btn_carePhys_delete.Visibility = Visibility.Visible;

                        mw.txbl_carePhys_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                    case ModelType.otherPhysician:
                        _initialized_model.isOtherPhysician = true;

                        mw.btn_otherPhys_new.Visibility = Visibility.Visible;
                        mw.btn_otherPhys_delete.Visibility = Visibility.Visible;

                        mw.txbl_otherPhys_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                    case ModelType.collectionFacility:
                        _initialized_model.isCollectionFacility = true;

                        mw.btn_collectionFac_new.Visibility = Visibility.Visible;
                        mw.btn_collectionFac_delete.Visibility = Visibility.Visible;

                        mw.txbl_collectionFac_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                    case ModelType.analysisFacility:
                        _initialized_model.isAnalysisFacility = true;

                        mw.btn_analysisFac_new.Visibility = Visibility.Visible;
                        mw.btn_analysisFac_delete.Visibility = Visibility.Visible;

                        mw.txbl_analysisFac_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                    case ModelType.otherFacility:
                        _initialized_model.isOtherFacility = true;

                        mw.btn_otherFac_new.Visibility = Visibility.Visible;
                        mw.btn_otherFac_delete.Visibility = Visibility.Visible;

                        mw.txbl_otherFac_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                    default:
                        _initialized_model.isReportingFacility = true;  // default if not set..

                        // can't really delete this here...
                        mw.txbl_reportingFac_title.Text = _nameOrIdent + getCurrentModel_NameOrIdentifier();
                        break;
                }

                mw.navigateToTab(2);
                mw.navigateToPhysFacSubTab(this.modelType);

                // set the focus on the GUI...
                focusControl.Focus();
            }

            public override void resetForm()
            {
                resetForm(_initialized_model);
            }

            /// <summary>
            /// Display name from the working list. Physician forms prefer a personal name:
            /// fullname, else first name, middle name or initial, and last name, with prefix and
            /// suffix, else facilityname, else facilitycontact. Facility forms try facilityname,
            /// facilitycontact and fullname before the built name. For example, prefix P, first A,
            /// middle initial B, last C and suffix S give P A B C S. Returns [No Name] when
            /// everything is blank.
            /// </summary>
            public override string getCurrentModel_NameOrIdentifier()
            {
                string _nameOrIdent = string.Empty;

                if ((this.modelType == ModelType.carePhysician) || (this.modelType == ModelType.otherPhysician))
                {
                    _nameOrIdent = _flatFile_formStorageList
                        .getValue_byIdentifier(flatFileFormPrefix + "fullname");

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        // build name from parts...
                        string _name = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "firstname");
                        string _middle = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "middlename");
                        string _mInit = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "middleinit");
                        string _last = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "lastname");

                        if (!string.IsNullOrWhiteSpace(_name))
                        {
                            _nameOrIdent = _name;
                        }

                        // A middle name takes precedence over a middle initial; the initial is
                        // used only when the middle name is blank.
                        if (!string.IsNullOrWhiteSpace(_middle))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _middle;
                        }
                        else if (!string.IsNullOrWhiteSpace(_mInit))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _mInit;
                        }

                        if (!string.IsNullOrWhiteSpace(_last))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _last;
                        }

                        // Prefix and suffix are added only to a name built from parts, never to
                        // fullname or to a facility name.
                        if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                        {
                            // prepend prefix / append suffix 
                            string _prefix = _flatFile_formStorageList
                                .getValue_byIdentifier(flatFileFormPrefix + "nameprefix");

                            if (!string.IsNullOrWhiteSpace(_prefix))
                            {
                                _nameOrIdent = _prefix + " " + _nameOrIdent;
                            }

                            string _suffix = _flatFile_formStorageList
                                .getValue_byIdentifier(flatFileFormPrefix + "namesuffix");

                            if (!string.IsNullOrWhiteSpace(_suffix))
                            {
                                _nameOrIdent = _nameOrIdent + " " + _suffix;
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        // Physician forms fall back to facility fields only when no personal name
                        // could be built.
                        _nameOrIdent = _flatFile_formStorageList
                            .getValue_byIdentifier(flatFileFormPrefix + "facilityname");
                    }

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        _nameOrIdent = _flatFile_formStorageList
                            .getValue_byIdentifier(flatFileFormPrefix + "facilitycontact");
                    }
                }
                else
                {
                    // reporting, collection & analysis facilities
                    _nameOrIdent = _flatFile_formStorageList
                        .getValue_byIdentifier(flatFileFormPrefix + "facilityname");

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        _nameOrIdent = _flatFile_formStorageList
                            .getValue_byIdentifier(flatFileFormPrefix + "facilitycontact");
                    }

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        _nameOrIdent = _flatFile_formStorageList
                            .getValue_byIdentifier(flatFileFormPrefix + "fullname");
                    }

                    if (string.IsNullOrWhiteSpace(_nameOrIdent))
                    {
                        // build name from parts...
                        string _name = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "firstname");
                        string _middle = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "middlename");
                        string _mInit = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "middleinit");
                        string _last = _flatFile_formStorageList.getValue_byIdentifier(flatFileFormPrefix + "lastname");

                        if (!string.IsNullOrWhiteSpace(_name))
                        {
                            _nameOrIdent = _name;
                        }

                        if (!string.IsNullOrWhiteSpace(_middle))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _middle;
                        }
                        else if (!string.IsNullOrWhiteSpace(_mInit))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _mInit;
                        }

                        if (!string.IsNullOrWhiteSpace(_last))
                        {
                            if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                            {
                                _nameOrIdent += " ";
                            }

                            _nameOrIdent += _last;
                        }

                        if (!string.IsNullOrWhiteSpace(_nameOrIdent))
                        {
                            // prepend prefix / append suffix 
                            string _prefix = _flatFile_formStorageList
                                .getValue_byIdentifier(flatFileFormPrefix + "nameprefix");

                            if (!string.IsNullOrWhiteSpace(_prefix))
                            {
                                _nameOrIdent = _prefix + " " + _nameOrIdent;
                            }

                            string _suffix = _flatFile_formStorageList
                                .getValue_byIdentifier(flatFileFormPrefix + "namesuffix");

                            if (!string.IsNullOrWhiteSpace(_suffix))
                            {
                                _nameOrIdent = _nameOrIdent + " " + _suffix;
                            }
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(_nameOrIdent))
                {
                    _nameOrIdent = "[No Name]";
                }

                return _nameOrIdent;
            }

            public override string getCurrentModel_Id()
            {
                return _initialized_model.id;
            }

            /// <summary>
            /// Copies controls into the physician/facility model, adds it when new, and saves the
            /// facility data. It then refreshes the facility grid, the per-type facility lists and
            /// the lab grid, and reloads the form by id. For the reporting facility it also updates
            /// the session facility and the header name. Dates are stored as JSON strings.
            /// </summary>
            public override bool trySave_model()
            {
                bool success = true;

                try
                {
                    // freetext form controls...

                    string fieldIdentifier = string.Empty;
                    string fieldValue = string.Empty;
                    string selectedValue = string.Empty;
                    string comboText = string.Empty;

                    // Text boxes are written under their lowercased names and trimmed. No
                    // detection handling applies to these record types.
                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        fieldIdentifier = txb.Name.ToLower();
                        fieldValue = txb.Text.Trim();

                        _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                    }

                    // calendar based form controls...
                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        fieldIdentifier = dp.Name;
                        System.DateTime? val = null;

                        if (dp.SelectedDate.HasValue)
                        {
                            val = dp.SelectedDate;
                        }

                        // Dates are converted with ToJSONString before they are stored.
                        _initialized_model.setValue_byIdentifier(fieldIdentifier, val.ToJSONString());
                    }

                    // combo-box (select drop-down) or editable combo-box form controls...
                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        fieldIdentifier = cbx.Name;
                        fieldValue = string.Empty;

                        selectedValue = string.Empty;
                        comboText = string.Empty;

                        if (cbx.SelectedValue != null)
                        {
                            selectedValue = cbx.SelectedValue.ToString();

                            if (!string.IsNullOrWhiteSpace(selectedValue))
                            {
                                fieldValue = selectedValue;
                            }
                        }

                        if (string.IsNullOrWhiteSpace(selectedValue))
                        {
                            // no value was selected from the drop-down, but maybe a valid entry was entered
                            // thru the editable combo object

                            if (cbx.IsEditable)
                            {
                                comboText = cbx.Text.Trim();
                            }
                            else
                            {
                                fieldValue = string.Empty;
                            }

                            if (!string.IsNullOrWhiteSpace(comboText))
                            {
                                fieldValue = comboText;

                                #region Handling to detect state "please select .." or "select .." or ".."
                                //  is this the best approach?  dunno if there any other handling that makes sense here
                                //  there are so many combo boxes, i'm not sure which "generically insert a subset of
                                //  these options ..." approach makes the most sense.

                                if (comboText.StartsWith("Please ") || comboText.StartsWith("Select "))
                                {
                                    if (comboText.EndsWith("..."))
                                    {
                                        // assume that this is the built in option..
                                        comboText = string.Empty;
                                        fieldValue = string.Empty;
                                    }
                                }
                                #endregion
                            }
                        }

                        // other silent combo box fields that aren't geo-details 
                        if ((!fieldIdentifier.EndsWith("_countycode"))
                            && (!fieldIdentifier.EndsWith("_stateabbr"))
                            && (!fieldIdentifier.EndsWith("_countryiso2")))
                        {
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                        }
                        else
                        {
                            // we have state - county - country, so we have to store multiple abbreviations / codes
                            // and lookup the description fields...
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, selectedValue);

                            // geoSubRegion files linked as .._countycode and .._countyname

                            if (fieldIdentifier.EndsWith("_countycode"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                    if (subRegions.Count > 0)
                                    {
                                        geoSubRegion subRegion = subRegions
                                            .Find(x => x.subregionCode.ToLower() == selectedValue.ToLower());

                                        if (subRegion != null)
                                        {
                                            fieldValue = subRegion.name;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countycode", "_countyname"), fieldValue);
                            }

                            // geoRegion files linked as .._stateabbr, .._statename, .._statecode
                            if (fieldIdentifier.EndsWith("_stateabbr"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string stateCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                    if (regions.Count > 0)
                                    {
                                        geoRegion region = regions
                                            .Find(x => x.abbrev.ToLower() == selectedValue.ToLower());

                                        if (region != null)
                                        {
                                            fieldValue = region.name;
                                            stateCode = region.regionCode;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(stateCode))
                                {
                                    stateCode = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statename"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statecode"), stateCode);
                            }

                            // geoCountry files linked as .._countryiso2, .._countryname, .._countryiso3
                            if (fieldIdentifier.EndsWith("_countryiso2"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string countryCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                    if (countries.Count > 0)
                                    {
                                        geoCountry country = countries
                                            .Find(x => x.ISO2.ToLower() == selectedValue.ToLower());

                                        if (country != null)
                                        {
                                            fieldValue = country.name;
                                            countryCode = country.ISO3;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(countryCode))
                                {
                                    countryCode = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryname"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryiso3"), countryCode);
                            }
                        }
                    }

                    // Contains prevents a new model from being added a second time when an earlier
                    // save failed and left it in the list.
                    if (this.dataEntryMode == FormEntryMode.New && !sessionInstance.sessionData.facilityData.physiciansFacilities.Contains(_initialized_model))
                    {
                        sessionInstance.sessionData.facilityData.physiciansFacilities.Add(_initialized_model);
                    }

                    // refer to current changes before saving...
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // a little redundant - but attempt to (re)save the object...
                    success = sessionInstance.sessionData.facilityData.save();

                    if (success)
                    {
                        // refresh the overall / master facility listing on the facilities tab..
                        // this should only refresh the physician / facility grid control, NOT re-bind the bound object itself (i.e. NOT this method)
                        dataBinding.BindPhysiciansFacilities(mw.dg_physFac);

                        // refresh the global facility lists on the app form tabs
                        mw.refreshPhysicianFacilityList(this.modelType);

                        // refresh the global lab records grid - names / abbreviations could change
                        dataBinding.BindLabRecords(mw.dg_labRecords);

                        // refresh the associated modal bound form ...
                        populateForm(_initialized_model.id);

                        // Reloading by id just above switches the form to Edit and shows its
                        // buttons, so no separate mode change is needed after a first save. Saving
                        // the reporting facility also makes it the session's facility and stores
                        // that choice with updateSessionStorageObject. The header then shows the
                        // display name read from the working list that populateForm just rebuilt.
                        if (this.modelType == ModelType.reportingFacility)
                        {
                            sessionInstance _session = sessionInstance.sessionData;
                            _session.setSessionFacilityData(_initialized_model.id);
                            _session.updateSessionStorageObject();

                            string facilityDisplayName = this.getCurrentModel_NameOrIdentifier();
                            _session.facilityDisplayName = facilityDisplayName;

                            mw.txbl_facilityName.Text = facilityDisplayName;
                        }
                    }
                    else
                    {
                        oopsDialog dlg = new oopsDialog("There was an error saving this physician / facility.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("physicianFacility_boundForm.trySave_model() : An error occurred.", e);
                }

                return success;
            }

            /// <summary>
            /// Same remove, save, refresh and clear sequence as the lab form, refreshing the
            /// facility grid and this type's facility lists. On the reporting-facility form, the
            /// closing populateAsNew loads another facility flagged as reporting if one remains.
            /// </summary>
            public override bool delete_model()
            {
                bool success = true;

                try
                {
                    // Remove returns false when the model is not in the list, but saving and
                    // refreshing still happen.
                    success = sessionInstance.sessionData.facilityData.physiciansFacilities.Remove(_initialized_model);

                    // refer to current changes before saving...
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // a little redundant - but attempt to (re)save the object...
                    if (sessionInstance.sessionData.facilityData.save())
                    {
                        // refresh the global physician / facility listing on the overall / master facilities tab...
                        // this should only refresh the physician / facility grid control...
                        dataBinding.BindPhysiciansFacilities(mw.dg_physFac);

                        // refresh the global facility lists on the app form tabs...
                        mw.refreshPhysicianFacilityList(this.modelType);
                    }
                    else
                    {
                        success = false;
                        oopsDialog dlg = new oopsDialog("There was an error deleting this physician / facility.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }

                    // and load in an empty model...
                    populateAsNew();
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("physicianFacility_boundForm.delete_model() : An error occurred.", e);
                }

                return success;
            }
        }

        /// <summary>
        /// Bound form for application users. Fields are flattened with the appUser_ prefix. The
        /// Delete button is made visible only when more than one user exists.
        /// </summary>
        public class appUser_boundForm : modelBoundForm
        {
            private appUser _initialized_model;

            public appUser_boundForm()
            {
                this.modelType = ModelType.appUser;

                this.dataEntryMode = FormEntryMode.New;
                this.isChanged = false;
                this.hasIncompleteRequiredFields = false;

                this.textBox_Controls = new List<TextBox>();
                this.datePicker_Controls = new List<DatePicker>();
                this.comboBox_Controls = new List<ComboBox>();
                this.radioButton_Controls = new List<RadioButton>();
                this.border_Controls = new List<Border>();

                _initialized_model = new appUser(sessionInstance.sessionData.userId);
                _initialized_formStorageList = _initialized_model.getFlatFileFormFields("appUser_");
                _flatFile_formStorageList = new List<formField>();

                foreach (formField formFieldItem in _initialized_formStorageList)
                {
                    _flatFile_formStorageList.Add(formFieldItem);
                }
            }

            /// <summary>
            /// Clears the form for a new user: a fresh model for the session user, a new flattened
            /// baseline, both new-record helpers, New and Delete hidden, and the title New User.
            /// </summary>
            public override void populateAsNew()
            {
                dataEntryMode = FormEntryMode.New;
                isChanged = false;

                _initialized_model = new appUser(sessionInstance.sessionData.userId);

                _initialized_formStorageList = _initialized_model.getFlatFileFormFields("appUser_");

                populate_formStateObjects_asNew();
                populate_geoData_formStateObjects_asNew();

                // update the character of the screen / GUI

                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                mw.btn_appUser_new.Visibility = Visibility.Hidden;
                mw.btn_appUser_delete.Visibility = Visibility.Hidden;

                mw.txbl_appUser_title.Text = "New User";

                // set the focus on the GUI...
                focusControl.Focus();
            }

            /// <summary>
            /// Loads a user by id. An unknown id clears the form and goes to tab 3. A found user is
            /// bound in Edit mode and titled with its display name, and New is shown.
            /// </summary>
            public override void populateForm(string appUserId)
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                _initialized_model = sessionInstance.sessionData.usersData.appUsers
                    .Find(x => x.id == appUserId);

                if (_initialized_model == null)
                {
                    // clear the form
                    populateAsNew();
                    mw.navigateToTab(3);
                    return;
                }

                dataEntryMode = FormEntryMode.Edit;
                isChanged = false;

                _initialized_formStorageList = _initialized_model.getFlatFileFormFields("appUser_");

                populate_formStateObjects_fromModel();

                // update the character of the screen / GUI
                mw.txbl_appUser_title.Text = "User: " + getCurrentModel_NameOrIdentifier();

                mw.btn_appUser_new.Visibility = Visibility.Visible;

                // Delete is made visible when more than one user exists. Otherwise its visibility
                // is left as it was.
                if (sessionInstance.sessionData.usersData.appUsers.Count > 1)
                {
                    mw.btn_appUser_delete.Visibility = Visibility.Visible;
                }

                mw.navigateToTab(3);

                // set the focus on the GUI...
                focusControl.Focus();
            }

            public override void resetForm()
            {
                resetForm(_initialized_model);
            }

            /// <summary>
            /// Same name building as the physician forms, but with fixed appuser_ identifiers:
            /// fullname, else first name, middle name or initial and last name with prefix and
            /// suffix, else [No Name].
            /// </summary>
            public override string getCurrentModel_NameOrIdentifier()
            {
                string userNameOrIdentifier = _flatFile_formStorageList
                    .getValue_byIdentifier("appuser_fullname");

                if (string.IsNullOrWhiteSpace(userNameOrIdentifier))
                {
                    // build name from parts...
                    string firstName = _flatFile_formStorageList.getValue_byIdentifier("appuser_firstname");
                    string middleName = _flatFile_formStorageList.getValue_byIdentifier("appuser_middlename");
                    string middleInit = _flatFile_formStorageList.getValue_byIdentifier("appuser_middleinit");
                    string lastName = _flatFile_formStorageList.getValue_byIdentifier("appuser_lastname");

                    if (!string.IsNullOrWhiteSpace(firstName))
                    {
                        userNameOrIdentifier = firstName;
                    }

                    if (!string.IsNullOrWhiteSpace(middleName))
                    {
                        if (!string.IsNullOrWhiteSpace(userNameOrIdentifier))
                        {
                            userNameOrIdentifier += " ";
                        }

                        userNameOrIdentifier += middleName;
                    }
                    else if (!string.IsNullOrWhiteSpace(middleInit))
                    {
                        if (!string.IsNullOrWhiteSpace(userNameOrIdentifier))
                        {
                            userNameOrIdentifier += " ";
                        }

                        userNameOrIdentifier += middleInit;
                    }

                    if (!string.IsNullOrWhiteSpace(lastName))
                    {
                        if (!string.IsNullOrWhiteSpace(userNameOrIdentifier))
                        {
                            userNameOrIdentifier += " ";
                        }

                        userNameOrIdentifier += lastName;
                    }

                    if (!string.IsNullOrWhiteSpace(userNameOrIdentifier))
                    {
                        // prepend prefix / append suffix 
                        string _prefix = _flatFile_formStorageList
                            .getValue_byIdentifier("appUser_nameprefix");

                        if (!string.IsNullOrWhiteSpace(_prefix))
                        {
                            userNameOrIdentifier = _prefix + " " + userNameOrIdentifier;
                        }

                        string _suffix = _flatFile_formStorageList
                            .getValue_byIdentifier("appUser_namesuffix");

                        if (!string.IsNullOrWhiteSpace(_suffix))
                        {
                            userNameOrIdentifier = userNameOrIdentifier + " " + _suffix;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(userNameOrIdentifier))
                {
                    userNameOrIdentifier = "[No Name]";
                }

                return userNameOrIdentifier;
            }

            public override string getCurrentModel_Id()
            {
                return _initialized_model.id;
            }

            /// <summary>
            /// Copies controls into the user model, adds it when new, saves the user data keyed by
            /// the session user, refreshes the user and lab grids, and reloads the form. A model
            /// whose id is system, ignoring case, is handled specially: its name fields are cleared
            /// first, and it is given a new id before saving, after which the session switches to
            /// it.
            /// </summary>
            public override bool trySave_model()
            {
                bool success = true;

                try
                {
                    // freetext form controls...

                    if (this._initialized_model.id.ToLower() == "system")
                    {
                        // clear out user's name values...
                        this._initialized_model.setValue_byIdentifier("appuser_fullname", string.Empty);
                        this._initialized_model.setValue_byIdentifier("appuser_firstname", string.Empty);
                        this._initialized_model.setValue_byIdentifier("appuser_lastname", string.Empty);
                        this._initialized_model.setValue_byIdentifier("appuser_title", string.Empty);
                    }

                    string fieldIdentifier = string.Empty;
                    string fieldValue = string.Empty;
                    string selectedValue = string.Empty;
                    string comboText = string.Empty;

                    // The system-user clearing above runs before this loop, so any of those name
                    // fields that has a text box is then set from the form contents.
                    foreach (TextBox txb in this.textBox_Controls)
                    {
                        fieldIdentifier = txb.Name.ToLower();
                        fieldValue = txb.Text.Trim();

                        _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                    }

                    // calendar based form controls...
                    foreach (DatePicker dp in this.datePicker_Controls)
                    {
                        fieldIdentifier = dp.Name;
                        System.DateTime? val = null;

                        if (dp.SelectedDate.HasValue)
                        {
                            val = dp.SelectedDate;
                        }

                        _initialized_model.setValue_byIdentifier(fieldIdentifier, val.ToJSONString());
                    }

                    // combo-box (select drop-down) or editable combo-box form controls...
                    foreach (ComboBox cbx in this.comboBox_Controls)
                    {
                        fieldIdentifier = cbx.Name;
                        fieldValue = string.Empty;

                        selectedValue = string.Empty;
                        comboText = string.Empty;

                        if (cbx.SelectedValue != null)
                        {
                            selectedValue = cbx.SelectedValue.ToString();

                            if (!string.IsNullOrWhiteSpace(selectedValue))
                            {
                                fieldValue = selectedValue;
                            }
                        }

                        if (string.IsNullOrWhiteSpace(selectedValue))
                        {
                            // no value was selected from the drop-down, but maybe a valid entry was entered
                            // thru the editable combo object

                            if (cbx.IsEditable)
                            {
                                comboText = cbx.Text.Trim();
                            }
                            else
                            {
                                fieldValue = string.Empty;
                            }

                            if (!string.IsNullOrWhiteSpace(comboText))
                            {
                                fieldValue = comboText;

                                #region Handling to detect state "please select .." or "select .." or ".."
                                //  is this the best approach?  dunno if there any other handling that makes sense here
                                //  there are so many combo boxes, i'm not sure which "generically insert a subset of
                                //  these options ..." approach makes the most sense.

                                if (comboText.StartsWith("Please ") || comboText.StartsWith("Select "))
                                {
                                    if (comboText.EndsWith("..."))
                                    {
                                        // assume that this is the built in option..
                                        comboText = string.Empty;
                                        fieldValue = string.Empty;
                                    }
                                }
                                #endregion
                            }
                        }

                        // other silent combo box fields that aren't geo-details 
                        if ((!fieldIdentifier.EndsWith("_countycode"))
                            && (!fieldIdentifier.EndsWith("_stateabbr"))
                            && (!fieldIdentifier.EndsWith("_countryiso2")))
                        {
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, fieldValue);
                        }
                        else
                        {
                            // we have state - county - country, so we have to store multiple abbreviations / codes
                            // and lookup the description fields...
                            _initialized_model.setValue_byIdentifier(fieldIdentifier, selectedValue);

                            // geoSubRegion files linked as .._countycode and .._countyname

                            if (fieldIdentifier.EndsWith("_countycode"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoSubRegion> subRegions = sessionInstance.sessionData.activeRegion.subregions;

                                    if (subRegions.Count > 0)
                                    {
                                        geoSubRegion subRegion = subRegions
                                            .Find(x => x.subregionCode.ToLower() == selectedValue.ToLower());

                                        if (subRegion != null)
                                        {
                                            fieldValue = subRegion.name;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countycode", "_countyname"), fieldValue);
                            }

                            // geoRegion files linked as .._stateabbr, .._statename, .._statecode
                            if (fieldIdentifier.EndsWith("_stateabbr"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string stateCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoRegion> regions = sessionInstance.sessionData.allRegions;

                                    if (regions.Count > 0)
                                    {
                                        geoRegion region = regions
                                            .Find(x => x.abbrev.ToLower() == selectedValue.ToLower());

                                        if (region != null)
                                        {
                                            fieldValue = region.name;
                                            stateCode = region.regionCode;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(stateCode))
                                {
                                    stateCode = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statename"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_stateabbr", "_statecode"), stateCode);
                            }

                            // geoCountry files linked as .._countryiso2, .._countryname, .._countryiso3
                            if (fieldIdentifier.EndsWith("_countryiso2"))
                            {
                                // get const or combo text first:
                                fieldValue = comboText;
                                string countryCode = string.Empty;

                                // but prefer the "code" val:
                                if (!string.IsNullOrWhiteSpace(selectedValue))
                                {
                                    List<geoCountry> countries = sessionInstance.sessionData.allCountries.countries;

                                    if (countries.Count > 0)
                                    {
                                        geoCountry country = countries
                                            .Find(x => x.ISO2.ToLower() == selectedValue.ToLower());

                                        if (country != null)
                                        {
                                            fieldValue = country.name;
                                            countryCode = country.ISO3;
                                        }
                                    }
                                }

                                // in case we couldn't look anything up:
                                if (string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = string.Empty;
                                }

                                if (string.IsNullOrWhiteSpace(countryCode))
                                {
                                    countryCode = string.Empty;
                                }

                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryname"), fieldValue);
                                _initialized_model.setValue_byIdentifier(fieldIdentifier.Replace("_countryiso2", "_countryiso3"), countryCode);
                            }
                        }
                    }

                    // The model is added while its id may still be system. The id is replaced on
                    // this same model object below, before saving.
                    if (dataEntryMode == FormEntryMode.New && !sessionInstance.sessionData.usersData.appUsers.Contains(_initialized_model))
                    {
                        sessionInstance.sessionData.usersData.appUsers.Add(_initialized_model);
                    }

                    // there are some situations where we need to make sure that we display progress for one person (the saving user)
                    //   ensure the usersData file is keyed by this user
                    //   update the session
                    //   update the title bar: "User: [ user's name ] ..."
                    //   update the session key file for this user

                    bool _fixupMode = false;

                    // A system user gets a new short id from
                    // appInstance.getShortId_uniqueToSecond. _fixupMode makes the session switch
                    // to this user after a successful save, whether or not its id matches the
                    // session user id. The save below is keyed by the session user id as it stands
                    // before any switch.
                    if (this._initialized_model.id.ToLower() == "system")
                    {
                        this._initialized_model.id = appInstance.getShortId_uniqueToSecond();
                        _fixupMode = true;
                    }

                    // refer to current changes before saving...
                    success = sessionInstance.sessionData.usersData.save(sessionInstance.sessionData.userId);

                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    if (success)
                    {
                        // refresh the GUI: This lab record has changed, so update it in the grid on the main app window...
                        dataBinding.BindAppUsers(mw.dg_appUsers);
                        dataBinding.BindLabRecords(mw.dg_labRecords);

                        // refresh the associated modal bound form ...
                        populateForm(this._initialized_model.id);

                        // After a successful save the form has already been reloaded by the
                        // possibly new id. The session user data and header name are refreshed
                        // when the saved user is the session user or was just given a new id.
                        if ((this._initialized_model.id == sessionInstance.sessionData.userId) || (_fixupMode))
                        {
                            sessionInstance.sessionData.setSessionUserData(this._initialized_model.id);
                            sessionInstance.sessionData.updateSessionStorageObject();
                            mw.txbl_userName.Text = sessionInstance.sessionData.userDisplayName;
                        }
                    }
                    else
                    {
                        oopsDialog dlg = new oopsDialog("There was an error saving this user.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("appUser_boundForm.trySave_model() : An error occurred.", e);
                }

                return success;
            }

            /// <summary>
            /// Removes the current user, saves the user data keyed by the session user, refreshes
            /// the user grid, and clears the form. Unlike the lab and facility forms, the lab grid
            /// is not refreshed.
            /// </summary>
            public override bool delete_model()
            {
                bool success = true;

                try
                {
                    // Removing a user that is not in the list returns false, but the user data is
                    // still saved.
                    success = sessionInstance.sessionData.usersData.appUsers.Remove(_initialized_model);

                    // refer to current changes before saving...
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;

                    // a little redundant - but attempt to (re)save the object...
                    if (sessionInstance.sessionData.usersData.save(sessionInstance.sessionData.userId))
                    {
                        // refresh the GUI: the users have changed, so update the grid on the main app window...
                        dataBinding.BindAppUsers(mw.dg_appUsers);
                    }
                    else
                    {
                        success = false;
                        oopsDialog dlg = new oopsDialog("There was an error deleting this user.");
                        dlg.Owner = mw;
                        dlg.ShowDialog();
                    }

                    populateAsNew();
                }
                catch (Exception e)
                {
                    success = false;
                    logging.log_exception("appUser_boundForm.delete_model() : An error occurred.", e);
                }

                return success;
            }
        }

        #endregion
    }
}
