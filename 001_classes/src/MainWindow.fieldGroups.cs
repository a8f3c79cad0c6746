/*
 * Builds the grouped parts of a data-entry form (person name, phone and fax, postal address) into
 * a WPF Grid column. For each group it chooses between one compound control set from DynamicFields
 * and separate fields added through add_textBoxDateTimeOrComboBox_toGridColumn, depending on which
 * prefixed field ids are listed in _fieldIds. Labels and hints come from the matching
 * labRecordField entries, with built-in fallback text. A compound row is marked required when any
 * of its key parts is in _required_fieldIds. TextBoxes and ComboBoxes created directly here are
 * registered on the modelBoundForm and wired to the shared lost-focus and text-changed validation
 * handlers. Two ref values run through consecutive calls: focusFieldLocated stops later fields
 * from replacing boundForm.focusControl, and fieldsAddedCount is reset to zero and returns how
 * many inputs this call produced.
 */
using static DorveDor.modelBinding;
using models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Windows.Documents;

namespace DorveDor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Renders the name group. Ids are matched by exact string, so fieldsPrefix and the entries
        /// in _fieldIds must share the same case; the schema lookups and the first-name focus check
        /// also lower only one side, so a prefix containing capitals never matches those. Because
        /// fieldsAddedCount is reset for this call alone, a caller that wants a total across
        /// several groups has to add up the results itself.
        /// </summary>
        public void add_namePartFields_toGridColumn(List<labRecordField> schemaFields, modelBoundForm boundForm, List<string> _fieldIds, List<string> _required_fieldIds, Grid gridColumn, string fieldsPrefix, string defaultUserNameLabel, ref bool focusFieldLocated, ref int fieldsAddedCount)
        {
            fieldsAddedCount = 0;
            bool _required = false;

            // A full-name field does not replace the split parts. If fullname, firstname and
            // lastname are all listed, the user sees the single full-name input and also the part
            // inputs. Only the full-name field uses defaultUserNameLabel as its label.
            if (_fieldIds.Contains(fieldsPrefix + "fullname"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "fullname", defaultUserNameLabel, 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
            // The compound name row is used only when both first and last name are listed. If only
            // one of them is listed, the else branch adds separate fields instead.
            if (_fieldIds.Contains(fieldsPrefix + "firstname") && _fieldIds.Contains(fieldsPrefix + "lastname"))
            {
                // Middle name wins over middle initial when both are listed. For example, ids
                // {firstname, middlename, middleinit, lastname} produce MiddleName, and the
                // initial is not shown in the compound row. With neither id, the row is built with
                // NoMiddle.
                DynamicFields.middleNameRenderType middleNameType = DynamicFields.middleNameRenderType.NoMiddle;
                if (_fieldIds.Contains(fieldsPrefix + "middlename"))
                {
                    middleNameType = DynamicFields.middleNameRenderType.MiddleName;
                }
                else if (_fieldIds.Contains(fieldsPrefix + "middleinit"))
                {
                    middleNameType = DynamicFields.middleNameRenderType.MiddleInit;
                }
                _required = false;

                // The whole compound row is required if either first or last name is required. A
                // required middle part on its own does not make the row required here.
                if (_required_fieldIds.Contains(fieldsPrefix + "firstname") || _required_fieldIds.Contains(fieldsPrefix + "lastname"))
                {
                    _required = true;
                }

                // The helper receives gridColumn along with fixed label and control widths, and
                // returns the controls it built. They are bound and wired in the loop below.
                List<Control> _controls = DynamicFields.add_BasicNameFields(
                  gridColumn, fieldsPrefix, defaultUserNameLabel, null /* prefix */, middleNameType, _required
                    , null /* mainLabel */, null /* subLabel */, null /* labelHint */
                    , 100 /* labelWidth */, 182 /* controlWidth */
                );

                // Only TextBox entries are bound, wired and counted. Any other control type in the
                // returned list is skipped, so fieldsAddedCount counts text inputs rather than
                // every returned element.
                foreach (Control _control in _controls)
                {
                    if (_control is TextBox)
                    {
                        TextBox _textControl = (TextBox)_control;

                        string _textControlName = _textControl.Name;
                        // The compound inputs do not go through
                        // add_textBoxDateTimeOrComboBox_toGridColumn. Registration in
                        // textBox_Controls and the validation handler wiring therefore have to be
                        // done here by hand.
                        boundForm.textBox_Controls.Add(_textControl);

                        _textControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                        _textControl.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                        fieldsAddedCount = fieldsAddedCount + 1;
                        // Focus goes only to the first-name box, and only if no earlier field has
                        // claimed it. The control name is lowered but fieldsPrefix is not, so a
                        // prefix with capitals never matches and this row then sets no focus.
                        if (_textControl.Name.ToLower() == fieldsPrefix + "firstname" && focusFieldLocated == false)
                        {
                            boundForm.focusControl = _textControl;
                            focusFieldLocated = true;
                        }
                    }
                }
            }
            else
            {
                // Separate fields are added in the order first name, middle name, middle initial,
                // last name, each with a fixed label. Unlike the compound row, both middle forms
                // can appear together. For example, ids {firstname} alone give one field and a
                // count of 1.
                if (_fieldIds.Contains(fieldsPrefix + "firstname"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "firstname", "First Name", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                if (_fieldIds.Contains(fieldsPrefix + "middlename"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "middlename", "Middle Name", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                if (_fieldIds.Contains(fieldsPrefix + "middleinit"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "middleinit", "Middle Initial", 50, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                if (_fieldIds.Contains(fieldsPrefix + "lastname"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "lastname", "Last Name", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
            }

            // Prefix and suffix are added after the name parts in either branch, as separate
            // fields counted on top of whatever the name parts contributed.
            if (_fieldIds.Contains(fieldsPrefix + "nameprefix"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "nameprefix", "Name Prefix", 100, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
            if (_fieldIds.Contains(fieldsPrefix + "namesuffix"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "namesuffix", "Name Suffix", 100, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
        }

        /// <summary>
        /// Renders the phone group and then the fax group into the same column, with one running
        /// fieldsAddedCount. A group is entered only when its number id or its with-area-code id is
        /// listed. An area code, extension, prefix or notes id without one of those renders nothing
        /// for that group.
        /// </summary>
        public void add_phoneFaxFields_toGridColumn(List<labRecordField> schemaFields, modelBoundForm boundForm, List<string> _fieldIds, List<string> _required_fieldIds, Grid gridColumn, string fieldsPrefix, ref bool focusFieldLocated, ref int fieldsAddedCount)
        {
            fieldsAddedCount = 0;
            string _label = string.Empty;
            labRecordField _field;
            // Set only when an extension is included in the compound control set. It also stops
            // the separate extension field further down from being added a second time.
            bool _extNumKeyboard = false;
            bool _required = false;

            // Phone Number
            if (_fieldIds.Contains(fieldsPrefix + "phonenumber")
              || _fieldIds.Contains(fieldsPrefix + "phonewithareacode"))
            {
                // The compound phone row needs both area code and number. Otherwise area code and
                // number fall back to separate fields in the else branch.
                if (_fieldIds.Contains(fieldsPrefix + "phoneareacode") && _fieldIds.Contains(fieldsPrefix + "phonenumber"))
                {
                    _label = "Phone Number";
                    // The compound row's label comes from the phonenumber entry's displayName, and
                    // defaults to "Phone Number" when that entry is missing or its name is blank.
                    // The area-code entry's displayName is not consulted.
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "phonenumber"));
                    if (_field != null && _field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }

                    // The row is required if either part is required. _required still holds its
                    // declared false here, since nothing earlier in the method sets it.
                    if (_required_fieldIds.Contains(fieldsPrefix + "phonenumber"))
                    {
                        _required = true;
                    }
                    else if (_required_fieldIds.Contains(fieldsPrefix + "phoneareacode"))
                    {
                        _required = true;
                    }

                    _extNumKeyboard = false;
                    if (_fieldIds.Contains(fieldsPrefix + "phoneextension"))
                    {
                        _extNumKeyboard = true;
                    }

                    // Control names are built from fieldsPrefix + "phone". The extension decision
                    // is passed in through _extNumKeyboard, next to the number-pad keyboard flag.
                    List<Control> _controls = DynamicFields.add_BasicPhoneFields(
                      gridColumn, fieldsPrefix + "phone", _label, true /* number pad keyboard */, _extNumKeyboard, _required
                      , null /* mainLabel */, null /* subLabel */, null /* labelHint */
                        , 100 /* labelWidth */, 95 /* last control width */
                    );
                    // The compound phone inputs are bound, wired and counted, but unlike the
                    // first-name box they do not set boundForm.focusControl, so focusFieldLocated
                    // is left unchanged here.
                    foreach (Control _control in _controls)
                    {
                        if (_control is TextBox)
                        {
                            TextBox _textControl = (TextBox)_control;

                            string _textControlName = _textControl.Name;
                            boundForm.textBox_Controls.Add(_textControl);

                            _textControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                            _textControl.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                            fieldsAddedCount = fieldsAddedCount + 1;
                        }
                    }
                }
                else
                {
                    // For example, ids {phonenumber} alone give a single "Phone Number" field. Ids
                    // {phoneareacode, phonewithareacode} give a separate area-code field here and
                    // then the combined field below.
                    if (_fieldIds.Contains(fieldsPrefix + "phoneareacode"))
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phoneareacode", "Area Code", 50, ref focusFieldLocated);
                        fieldsAddedCount = fieldsAddedCount + 1;
                    }
                    if (_fieldIds.Contains(fieldsPrefix + "phonenumber"))
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phonenumber", "Phone Number", 0, ref focusFieldLocated);
                        fieldsAddedCount = fieldsAddedCount + 1;
                    }
                }
                // The combined phone-with-area-code field is added on top of whichever number
                // layout was chosen above, not instead of it.
                if (_fieldIds.Contains(fieldsPrefix + "phonewithareacode"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phonewithareacode", "Phone w/AreaCode", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }

                // Trace for ids {phoneareacode, phonenumber, phoneextension}: the compound branch
                // set the flag, so this test is false and the extension is not added twice. For
                // ids {phonenumber, phoneextension}: the compound branch is skipped, the flag
                // stays false, and the extension is added here.
                if (_extNumKeyboard == false && _fieldIds.Contains(fieldsPrefix + "phoneextension"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phoneextension", "Phone Ext.", 50, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }

                // Dial prefix and notes are added after the phone number fields. The fax group
                // below adds its prefix before its number fields instead.
                if (_fieldIds.Contains(fieldsPrefix + "phoneprefix"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phoneprefix", "Dial Prefix", 100, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                if (_fieldIds.Contains(fieldsPrefix + "phonenotes"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "phonenotes", "Phone Notes", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
            }

            // FAX NUMBER
            _extNumKeyboard = false;
            // Both flags are cleared before the fax group so that phone results do not carry over.
            // Without this, a required phone row would also mark the compound fax row required,
            // and a phone extension would suppress the separate fax extension.
            _required = false;
            if (_fieldIds.Contains(fieldsPrefix + "faxnumber")
              || _fieldIds.Contains(fieldsPrefix + "faxwithareacode"))
            {
                // The fax prefix is added first, ahead of any fax number fields.
                if (_fieldIds.Contains(fieldsPrefix + "faxprefix"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxprefix", "Fax Prefix", 100, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                // The same compound rule as for phone applies: fax area code and fax number must
                // both be listed. The label comes from the faxnumber entry's displayName, with
                // "Fax Number" as the default.
                if (_fieldIds.Contains(fieldsPrefix + "faxareacode") && _fieldIds.Contains(fieldsPrefix + "faxnumber"))
                {
                    _label = "Fax Number";
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "faxnumber"));
                    if (_field != null && _field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }


                    // The compound fax row is required if either fax number or fax area code is
                    // required.
                    if (_required_fieldIds.Contains(fieldsPrefix + "faxnumber"))
                    {
                        _required = true;
                    }
                    else if (_required_fieldIds.Contains(fieldsPrefix + "faxareacode"))
                    {
                        _required = true;
                    }

                    // An extension listed here joins the compound set, which in turn skips the
                    // separate fax extension below.
                    if (_fieldIds.Contains(fieldsPrefix + "faxextension"))
                    {
                        _extNumKeyboard = true;
                    }

                    // Control names are built from fieldsPrefix + "fax", so they stay distinct
                    // from the phone row's names in the same column.
                    List<Control> _controls = DynamicFields.add_BasicPhoneFields(
                      gridColumn, fieldsPrefix + "fax", _label, true /* number pad keyboard */, _extNumKeyboard, _required
                      , null /* mainLabel */, null /* subLabel */, null /* labelHint */
                        , 100 /* labelWidth */, 95 /* last control width */
                    );
                    // As with phone, these inputs are bound, wired and counted but do not take
                    // focus.
                    foreach (Control _control in _controls)
                    {
                        if (_control is TextBox)
                        {
                            TextBox _textControl = (TextBox)_control;

                            string _textControlName = _textControl.Name;
                            boundForm.textBox_Controls.Add(_textControl);

                            _textControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                            _textControl.TextChanged += new TextChangedEventHandler(validateFormField_OnTextChanged);
                            fieldsAddedCount = fieldsAddedCount + 1;
                        }
                    }
                }
                else
                {
                    // Fallback: area code and number become separate fields, each only if its own
                    // id is listed.
                    if (_fieldIds.Contains(fieldsPrefix + "faxareacode"))
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxareacode", "Fax Area Code", 50, ref focusFieldLocated);
                        fieldsAddedCount = fieldsAddedCount + 1;
                    }
                    if (_fieldIds.Contains(fieldsPrefix + "faxnumber"))
                    {
                        add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxnumber", "Fax Number", 0, ref focusFieldLocated);
                        fieldsAddedCount = fieldsAddedCount + 1;
                    }
                }
                // The combined fax field is added alongside either number layout.
                if (_fieldIds.Contains(fieldsPrefix + "faxwithareacode"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxwithareacode", "Fax w/AreaCode", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }

                // The separate fax extension is added only when the compound row did not already
                // include it.
                if (_extNumKeyboard == false && _fieldIds.Contains(fieldsPrefix + "faxextension"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxextension", "Fax Ext.", 50, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }

                // Fax notes come last in the group, after the number and extension fields.
                if (_fieldIds.Contains(fieldsPrefix + "faxnotes"))
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "faxnotes", "Fax Notes", 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
            }
        }

        /// <summary>
        /// Renders the address group in this fixed order: street lines, apartment, city, county,
        /// state, zip+4, postal code, zip4, country. Simple parts go through
        /// add_textBoxDateTimeOrComboBox_toGridColumn. City and postal code become lookup combo
        /// boxes when the active region supplies lists. County, state and country are always combo
        /// boxes built here. _label, _labelHint, _field and _required are shared by all blocks, so
        /// each block resets them before use.
        /// </summary>
        public void add_addressFields_toGridColumn(List<labRecordField> schemaFields, modelBoundForm boundForm, List<string> _fieldIds, List<string> _required_fieldIds, Grid gridColumn, string fieldsPrefix, ref bool focusFieldLocated, ref int fieldsAddedCount)
        {
            fieldsAddedCount = 0;
            string _label = string.Empty;
            string _labelHint = string.Empty;
            labRecordField _field;
            bool _required = false;

            // Each listed street line or apartment id produces exactly one field with a fixed
            // fallback label, and adds one to the count.
            if (_fieldIds.Contains(fieldsPrefix + "address1"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "address1", "Address 1", 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
            if (_fieldIds.Contains(fieldsPrefix + "address2"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "address2", "Address 2", 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
            if (_fieldIds.Contains(fieldsPrefix + "address3"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "address3", "Address 3", 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }

            if (_fieldIds.Contains(fieldsPrefix + "aptnumber"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "aptnumber", "Apt/Unit", 100, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }

            // The label and hint come from the city entry's displayName and displayHint,
            // defaulting to "City" and no hint.
            if (_fieldIds.Contains(fieldsPrefix + "city"))
            {
                _label = "City";
                _labelHint = string.Empty;
                _required = false;

                if (_required_fieldIds.Contains(fieldsPrefix + "city"))
                {
                    _required = true;
                }

                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "city"));
                if (_field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                    {
                        _labelHint = _field.displayHint;
                    }
                }

                // If session.activeRegion has no cities, the city becomes a field from the shared
                // helper, which gets the resolved label but not the hint. Otherwise a city
                // ComboBox is built with both.
                if (session.activeRegion.cities.Count == 0)
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "city", _label, 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                else
                {
                    ComboBox _lastControl = DynamicFields.add_geoCity_ComboBoxField(
                      gridColumn, fieldsPrefix + "city", true, 182, _label, _labelHint, _required, null, 100, 182
                    );
                    fieldsAddedCount = fieldsAddedCount + 1;

                    // ComboBox has no TextChanged event of its own. The handler is therefore
                    // attached to the routed TextBoxBase.TextChangedEvent, which bubbles up from a
                    // text box inside the combo box's template, while LostFocus covers leaving the
                    // control.
                    _lastControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                    _lastControl.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                    // Combo boxes go into comboBox_Controls, kept separate from textBox_Controls.
                    // A city combo takes focus only if no earlier field has claimed it.
                    boundForm.comboBox_Controls.Add(_lastControl);

                    if (focusFieldLocated == false)
                    {
                        boundForm.focusControl = _lastControl;
                        focusFieldLocated = true;
                    }
                }
            }
            if (_fieldIds.Contains(fieldsPrefix + "countycode"))
            {
                // The label starts empty rather than "County" so that the fallback chain below can
                // tell whether the countycode entry supplied one.
                _label = string.Empty;
                _labelHint = string.Empty;
                _required = false;

                if (_required_fieldIds.Contains(fieldsPrefix + "countycode"))
                {
                    _required = true;
                }

                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "countycode"));
                if (_field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                    {
                        _labelHint = _field.displayHint;
                    }
                }

                // Fallback chain for the label: countycode displayName, then countyname
                // displayName, then "County". The countyname hint is used only if countycode gave
                // none. For example, a countycode entry with hint "Select" and a blank name, plus
                // a countyname entry named "Parish", give label "Parish" and hint "Select".
                if (string.IsNullOrWhiteSpace(_label))
                {
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "countyname"));
                    if (_field != null)
                    {
                        if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                        {
                            _label = _field.displayName;
                        }
                        if (string.IsNullOrWhiteSpace(_labelHint))
                        {
                            if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                            {
                                _labelHint = _field.displayHint;
                            }
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(_label))
                {
                    _label = "County";
                }

                // The county combo is keyed by the countycode id and passes
                // geoListValueType.codeValue. It is then bound, wired and offered focus in the
                // same way as the city combo.
                ComboBox _lastControl = DynamicFields.add_geoSubRegion_ComboBoxField(
                  gridColumn, fieldsPrefix + "countycode", true, DynamicFields.geoListValueType.codeValue, 182, _label, _labelHint, _required, null, 100, 182
                );
                fieldsAddedCount = fieldsAddedCount + 1;

                _lastControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                _lastControl.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                boundForm.comboBox_Controls.Add(_lastControl);

                if (focusFieldLocated == false)
                {
                    boundForm.focusControl = _lastControl;
                    focusFieldLocated = true;
                }
            }
            // State label chain: stateabbr displayName, then statename displayName, then "State".
            // Hints follow the same order, and the first non-blank one wins.
            if (_fieldIds.Contains(fieldsPrefix + "stateabbr"))
            {
                _label = string.Empty;
                _labelHint = string.Empty;
                _required = false;

                if (_required_fieldIds.Contains(fieldsPrefix + "stateabbr"))
                {
                    _required = true;
                }

                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "stateabbr"));
                if (_field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                    {
                        _labelHint = _field.displayHint;
                    }
                }
                if (string.IsNullOrWhiteSpace(_label))
                {
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "statename"));
                    if (_field != null)
                    {
                        if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                        {
                            _label = _field.displayName;
                        }
                        if (string.IsNullOrWhiteSpace(_labelHint))
                        {
                            if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                            {
                                _labelHint = _field.displayHint;
                            }
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(_label) && _field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (string.IsNullOrWhiteSpace(_labelHint))
                    {
                        if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                        {
                            _labelHint = _field.displayHint;
                        }
                    }
                }
                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "statecode"));

                if (string.IsNullOrWhiteSpace(_label))
                {
                    _label = "State";
                }

                // The region combo is keyed by the stateabbr id and passes geoName and abbrev as
                // its two geoListValueType arguments. Its boolean argument is false, where the
                // city and county combos pass true.
                ComboBox _lastControl = DynamicFields.add_geoRegion_ComboBoxField(
                  gridColumn, fieldsPrefix + "stateabbr", false, DynamicFields.geoListValueType.geoName, DynamicFields.geoListValueType.abbrev, 182, _label, _labelHint, _required, null, 100, 182
                );
                fieldsAddedCount = fieldsAddedCount + 1;

                _lastControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                _lastControl.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                boundForm.comboBox_Controls.Add(_lastControl);

                if (focusFieldLocated == false)
                {
                    boundForm.focusControl = _lastControl;
                    focusFieldLocated = true;
                }
            }
            // zipplus4 and zip4 are simple fields with fixed fallback labels. zipplus4 is added
            // before the postal code and zip4 after it.
            if (_fieldIds.Contains(fieldsPrefix + "zipplus4"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "zipplus4", "ZipCode (+4)", 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }
            // The label defaults to "Postal Code", and the hint is empty unless the zipcode entry
            // supplies one.
            if (_fieldIds.Contains(fieldsPrefix + "zipcode"))
            {
                _label = "Postal Code";
                _labelHint = string.Empty;
                _required = false;

                if (_required_fieldIds.Contains(fieldsPrefix + "zipcode"))
                {
                    _required = true;
                }

                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "zipcode"));
                if (_field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                    {
                        _labelHint = _field.displayHint;
                    }
                }

                // An empty postcode list on the active region keeps a free-text field. Any
                // postcodes switch the field to a lookup ComboBox that receives the label and
                // hint.
                if (session.activeRegion.postcodes.Count == 0)
                {
                    add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "zipcode", _label, 0, ref focusFieldLocated);
                    fieldsAddedCount = fieldsAddedCount + 1;
                }
                else
                {
                    // This combo passes 100 where the city and county combos pass 182 in the same
                    // argument position. The label and hint arguments follow in the same order as
                    // the other geo combo calls.
                    ComboBox _control = DynamicFields.add_geoPostalCode_ComboBoxField(
                      gridColumn, fieldsPrefix + "zipcode", true, 100, _label, _labelHint, _required, null, 100, 182
                    );
                    fieldsAddedCount = fieldsAddedCount + 1;

                    _control.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                    _control.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                    boundForm.comboBox_Controls.Add(_control);

                    if (focusFieldLocated == false)
                    {
                        boundForm.focusControl = _control;
                        focusFieldLocated = true;
                    }
                }
            }
            if (_fieldIds.Contains(fieldsPrefix + "zip4"))
            {
                add_textBoxDateTimeOrComboBox_toGridColumn(schemaFields, boundForm, _required_fieldIds, gridColumn, fieldsPrefix + "zip4", "Zip4", 0, ref focusFieldLocated);
                fieldsAddedCount = fieldsAddedCount + 1;
            }

            // Country label chain: countryiso2, then countryiso3, then countryname display names,
            // stopping at the first non-blank one, with "Country" last. Hints are filled only
            // while still blank. For example, a blank iso2 name and an iso3 entry named "Nation"
            // give "Nation", and countryname is never looked up.
            if (_fieldIds.Contains(fieldsPrefix + "countryiso2"))
            {
                _label = string.Empty;
                _labelHint = string.Empty;
                _required = false;

                if (_required_fieldIds.Contains(fieldsPrefix + "countryiso2"))
                {
                    _required = true;
                }

                _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "countryiso2"));
                if (_field != null)
                {
                    if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                    {
                        _label = _field.displayName;
                    }
                    if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                    {
                        _labelHint = _field.displayHint;
                    }
                }
                if (string.IsNullOrWhiteSpace(_label))
                {
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "countryiso3"));
                    if (_field != null)
                    {
                        if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                        {
                            _label = _field.displayName;
                        }
                        if (string.IsNullOrWhiteSpace(_labelHint))
                        {
                            if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                            {
                                _labelHint = _field.displayHint;
                            }
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(_label))
                {
                    _field = schemaFields.Find(x => x.fieldIdentifier.ToLower() == (fieldsPrefix + "countryname"));
                    if (_field != null)
                    {
                        if (_field.displayName != null && string.IsNullOrWhiteSpace(_field.displayName) == false)
                        {
                            _label = _field.displayName;
                        }
                        if (string.IsNullOrWhiteSpace(_labelHint))
                        {
                            if (_field.displayHint != null && string.IsNullOrWhiteSpace(_field.displayHint) == false)
                            {
                                _labelHint = _field.displayHint;
                            }
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(_label))
                {
                    _label = "Country";
                }

                // The country combo is keyed by countryiso2 and passes geoListValueType.abbrev,
                // with a false flag like the state combo.
                ComboBox _lastControl = DynamicFields.add_geoCountry_ComboBoxField(
                  gridColumn, fieldsPrefix + "countryiso2", false, DynamicFields.geoListValueType.abbrev, 182, _label, _labelHint, _required, null, 100, 182
                );
                fieldsAddedCount = fieldsAddedCount + 1;

                _lastControl.LostFocus += new RoutedEventHandler(validateFormField_OnLostFocus);
                _lastControl.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                boundForm.comboBox_Controls.Add(_lastControl);

                // Country is the last field this method adds, so it takes focus only when nothing
                // added earlier, in this call or in previous calls sharing the flag, has done so.
                if (focusFieldLocated == false)
                {
                    boundForm.focusControl = _lastControl;
                    focusFieldLocated = true;
                }
            }
        }
    }
}
