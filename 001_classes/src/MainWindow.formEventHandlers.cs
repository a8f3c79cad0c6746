/*
 * Builds the input controls for the window's dynamic data-entry grids, and handles the save,
 * reset, new and delete buttons and per-field validation for the lab record, physician, facility
 * and user forms. add_textBoxDateTimeOrComboBox_toGridColumn reads a field's schema entry to
 * choose a combo box, date picker or text box, adds it to the bound form's control lists and wires
 * focus-loss and text-change events. Each save handler first calls trySave_formState on its bound
 * form, then checks the name, the required fields and the change state, calls trySave_model and
 * reports the outcome in a modal dialog. validateFormField_OnLostFocus uses the control's Tag
 * prefix to choose the form, then combines formField_hasValue_ifRequired and
 * formField_hasValidValue to set that field's border. Across calls for one form, the ref
 * focusFieldLocated flag lets only the first control built become the form's focus control.
 */
using models;
using static DorveDor.modelBinding;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorveDor
{
    /// <summary>
    /// Form and Dynamic Field Event Handlers
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Datagrid Column Dynamic Field Generation

        /// <summary>
        /// Add a table row cell containing a Text Box, a Date Picker or a Combo Box to the appropriate Table Grid column.
        /// </summary>
        public void add_textBoxDateTimeOrComboBox_toGridColumn(List<labRecordField> schemaFields, modelBinding.modelBoundForm boundForm, List<string> required_fieldIds,
                                                                  Grid gridColumn, string fieldIdentifier, string defaultDisplayName, int textBoxWidth_ZeroForDefault, ref bool focusFieldLocated)
        {
            // These flags are set from the schema entry and decide which of the three control
            // kinds is built; a list field whose list is missing or empty has isComboBox cleared
            // further down, so it gets a text box instead.
            bool is_required = false;
            bool isComboBox = false;
            bool allowValuesNotInList = false;
            bool isDateBox = false;
            string listName = string.Empty;
            string displayHint = string.Empty;

            // Required status is an exact, case-sensitive Contains on required_fieldIds, so the
            // identifier passed in must match that list's casing.
            if (required_fieldIds.Contains(fieldIdentifier)) { is_required = true; }

            // Get some resources we need for fields.
            labRecordField fieldSchema = null;
            // Identifiers starting with "appuser_" borrow the schema entry of the matching
            // "recorder_" field, or of the "reporter_" field when there is no recorder entry; for
            // example "appuser_recordingname" is looked up as "recorder_recordingname" and then as
            // "reporter_recordingname".
            if (fieldIdentifier.StartsWith("appuser_")) // intended to always be "appuser_recordingname"
            {
                // Only the schema side is lowercased in these lookups, so fieldIdentifier must
                // already be lowercase to match any entry.
                fieldSchema = schemaFields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "recorder_"));
                if (fieldSchema == null)
                    fieldSchema = schemaFields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "reporter_"));
            }
            else
                fieldSchema = schemaFields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);

            // With no schema entry the field keeps the caller's display name and an empty hint,
            // and it becomes a plain text box.
            if (fieldSchema != null)
            {
                // The schema's display name and hint replace the defaults only when they are not
                // blank.
                if (!String.IsNullOrWhiteSpace(fieldSchema.displayName)) { defaultDisplayName = fieldSchema.displayName; }
                if (!String.IsNullOrWhiteSpace(fieldSchema.displayHint)) { displayHint = fieldSchema.displayHint; }

                // A list type marks the field as a combo box candidate and copies its list name
                // and free-entry setting. A datetime type selects a date picker. Any other type
                // falls through to the text-box branch.
                if (fieldSchema.fieldType == fieldDataType.list)
                {
                    isComboBox = true;
                    listName = fieldSchema.listName;
                    allowValuesNotInList = fieldSchema.allowValuesNotInList;
                }
                else if (fieldSchema.fieldType == fieldDataType.datetime)
                {
                    isDateBox = true;
                }
            }
            if (isComboBox && !String.IsNullOrWhiteSpace(listName))
            {
                // Attempt to get list that will be used to populate this combo box (field).
                itemList currentList = sessionInstance.sessionData.listData.lists.Find(x => x.listName.ToLower() == listName.ToLower());
                // The list lookup ignores case on both sides. A missing list or one with no items
                // clears isComboBox, so the text-box branch below builds the control instead.
                if (currentList == null || currentList.items.Count == 0) { isComboBox = false; }
                else
                {
                    // List is good, add the combo box for this field.
                    ComboBox currentBox = DynamicFields.add_ComboBoxField(gridColumn, fieldIdentifier, textBoxWidth_ZeroForDefault, defaultDisplayName, displayHint, is_required, null, 100, 182);

                    // Populate the combo box.
                    List<valuedListItem> listItems = new List<valuedListItem>();
                    // The placeholder entry has an empty value. Selected at index 0, it makes an
                    // untouched box report SelectedValue "", which formField_hasValue_ifRequired
                    // treats as empty.
                    listItems.Add(new valuedListItem("", "Please Select ..."));
                    foreach (listItem item in currentList.items)
                    {
                        // The list's items follow the placeholder in their stored order, each
                        // carrying its value for selection and its text for display.
                        listItems.Add(new valuedListItem(item.value, item.text));
                    }
                    currentBox.ItemsSource = listItems;
                    // SelectedValuePath and DisplayMemberPath name the "value" and "text"
                    // properties of valuedListItem, so the box shows the text while SelectedValue
                    // returns the value.
                    currentBox.SelectedValuePath = "value";
                    currentBox.DisplayMemberPath = "text";
                    // Index 0 is the placeholder, so each new box starts with nothing chosen.
                    currentBox.SelectedIndex = 0;

                    // Values outside the list may be typed in.
                    if (allowValuesNotInList)
                    {
                        // Editable boxes accept typed text that matches no item; in that case
                        // SelectedValue is null and validation falls back to the box's Text.
                        currentBox.IsEditable = true;
                        currentBox.StaysOpenOnEdit = true;
                    }

                    // Subscribe it to the validation event, so required fields that are filled out have their border color changed.
                    currentBox.LostFocus += validateFormField_OnLostFocus;
                    // ComboBox has no TextChanged event of its own. Typing in an editable box
                    // raises TextBoxBase.TextChangedEvent from its inner text box, and the event
                    // bubbles up to this handler through AddHandler. Non-editable boxes offer
                    // nothing to type into, so they only validate on focus loss.
                    if (allowValuesNotInList)
                    {
                        currentBox.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(validateFormField_OnTextChanged));
                    }

                    // Collect and store all add'l controls in the parent slide
                    boundForm.comboBox_Controls.Add(currentBox);

                    // focusFieldLocated is shared by reference across every call that builds one
                    // form. The first control created here claims focusControl and sets the flag,
                    // so later fields leave it alone.
                    if (!focusFieldLocated)
                    {
                        boundForm.focusControl = currentBox;
                        focusFieldLocated = true;
                    }
                }
            }

            if (isDateBox)
            {
                // Date pickers always get width 0 rather than textBoxWidth_ZeroForDefault; the
                // label and hint are the same as for the other control kinds.
                DatePicker currentDatePicker = DynamicFields.add_DatePickerField(gridColumn, fieldIdentifier, 0, defaultDisplayName, displayHint, is_required, null, 100, 182);
                // Only required date pickers are validated when they lose focus, so an optional
                // date picker's border is never updated by this handler.
                if (is_required) { currentDatePicker.LostFocus += validateFormField_OnLostFocus; }
                // Pressing Enter in the picker opens its calendar through
                // datePicker_OpenCalendarOnEnter.
                currentDatePicker.PreviewKeyDown += datePicker_OpenCalendarOnEnter;

                // Collect and store all add'l controls in the parent slide
                boundForm.datePicker_Controls.Add(currentDatePicker);

                if (!focusFieldLocated)
                {
                    boundForm.focusControl = currentDatePicker;
                    focusFieldLocated = true;
                }
            }

            // Reached for schema types other than list and datetime, for fields with no schema
            // entry, and for list fields whose list was missing or empty.
            if (!isComboBox && !isDateBox)
            {
                TextBox currentTextBox = DynamicFields.add_TextBoxField(gridColumn, fieldIdentifier, textBoxWidth_ZeroForDefault, defaultDisplayName, displayHint, is_required, null, 100, 182);

                // Subscribe it to the validation event, so required fields that are filled out have their border color changed.
                currentTextBox.LostFocus += validateFormField_OnLostFocus;
                // Text boxes validate both on focus loss and on every text change, so a required
                // field's border updates as the user types.
                currentTextBox.TextChanged += validateFormField_OnTextChanged;

                // Collect and store all add'l controls in the parent slide
                boundForm.textBox_Controls.Add(currentTextBox);

                if (!focusFieldLocated)
                {
                    boundForm.focusControl = currentTextBox;
                    focusFieldLocated = true;
                }
            }
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Lab record save. Unlike the other save handlers, this one has no required-field check
        /// and no isChanged check before calling trySave_model.
        /// </summary>
        private void btn_labRec_save_Click(object sender, RoutedEventArgs e)
        {
            bool okToSaveModel = false;
            // trySave_formState runs before any check; its result is used only after the name
            // check passes.
            bool reset = labRecordForm.trySave_formState();
            // A new record with no edits is left as it is: okToSaveModel becomes true, so neither
            // a save nor a dialog happens.
            if (labRecordForm.dataEntryMode == FormEntryMode.New && !labRecordForm.isChanged) { okToSaveModel = true; }
            else { okToSaveModel = false; }

            if (!okToSaveModel)
            {
                // When the model's name or identifier equals the literal "[No Name]", a notice
                // dialog is shown and nothing is saved.
                if (labRecordForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
                {
                    successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A patient name is required to save this Lab Record.") { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    // A failed form-state save stops here with an error dialog, and trySave_model
                    // is never called.
                    if (!reset)
                    {
                        oopsDialog OopsDialog = new oopsDialog("An error was encountered saving the active Lab Record.", true) { Owner = this };
                        OopsDialog.ShowDialog();
                    }
                    else
                    {
                        // reset is reused to hold the model-save result, which decides whether the
                        // success or the error dialog is shown.
                        reset = labRecordForm.trySave_model();
                        if (reset)
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                        else
                        {
                            oopsDialog OopsDialog = new oopsDialog("An error was encountered saving the active Lab Record.", true) { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            // Marking the routed event handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        private void btn_labRec_reset_Click(object sender, RoutedEventArgs e)
        {
            // Delegates entirely to the bound form; no confirmation is asked.
            labRecordForm.resetForm();
        }

        private void btn_labRec_new_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the bound form, which fills itself as a new record.
            labRecordForm.populateAsNew();
        }

        private void btn_labRec_delete_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, and only an explicit true deletes the record;
            // false, or closing the dialog, keeps it.
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.labRecord);
            if(deleteConfirm.ShowDialog() == true)
            {
                labRecordForm.delete_model();
            }
        }

        /// <summary>
        /// Physician save order: form-state save, name check, form-state result, required-field
        /// check, then a model save only when the form changed. The same sequence is repeated for
        /// each facility form.
        /// </summary>
        private void btn_carePhys_save_Click(object sender, RoutedEventArgs e)
        {
            bool reset = carePhysForm.trySave_formState();
            if (carePhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (carePhysForm.hasIncompleteRequiredFields)
                    {
                        // The save dialog is shown modally for ModelType.carePhysician. Its result
                        // goes through extensions.Parse<bool> with a default of false and is then
                        // dropped, so this path never calls trySave_model.
                        extensions.Parse<bool>(new saveDialog(ModelType.carePhysician, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (carePhysForm.isChanged)
                        {
                            // trySave_model runs only when the form has incomplete-free required
                            // fields and changes; its result picks the dialog.
                            reset = carePhysForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            // An unchanged form reports success without calling trySave_model.
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_carePhys_reset_Click(object sender, RoutedEventArgs e)
        {
            carePhysForm.resetForm();
        }

        private void btn_carePhys_new_Click(object sender, RoutedEventArgs e)
        {
            carePhysForm.populateAsNew();
        }

        private void btn_carePhys_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.carePhysician);
            if(deleteConfirm.ShowDialog() == true)
            {
                carePhysForm.delete_model();
            }
        }

        /// <summary>
        /// Same flow as the care physician save, using otherPhysForm and ModelType.otherPhysician.
        /// </summary>
        private void btn_otherPhys_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the physician/facility has required fields filled in.
            bool reset = otherPhysForm.trySave_formState();
            if (otherPhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (otherPhysForm.hasIncompleteRequiredFields)
                    {
                        // Incomplete required fields show the save dialog, whose result is
                        // discarded; nothing is saved on this path.
                        extensions.Parse<bool>(new saveDialog(ModelType.otherPhysician, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (otherPhysForm.isChanged)
                        {
                            reset = otherPhysForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_otherPhys_reset_Click(object sender, RoutedEventArgs e)
        {
            otherPhysForm.resetForm();
        }

        private void btn_otherPhys_new_Click(object sender, RoutedEventArgs e)
        {
            otherPhysForm.populateAsNew();
        }

        private void btn_otherPhys_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.otherPhysician);
            if(deleteConfirm.ShowDialog() == true)
            {
                otherPhysForm.delete_model();
            }
        }

        /// <summary>
        /// Same flow as the care physician save, using collectionFacForm and
        /// ModelType.collectionFacility.
        /// </summary>
        private void btn_collectionFac_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the facility has required fields filled in.
            bool reset = collectionFacForm.trySave_formState();
            if (collectionFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (collectionFacForm.hasIncompleteRequiredFields)
                    {
                        extensions.Parse<bool>(new saveDialog(ModelType.collectionFacility, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (collectionFacForm.isChanged)
                        {
                            reset = collectionFacForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_collectionFac_reset_Click(object sender, RoutedEventArgs e)
        {
            collectionFacForm.resetForm();
        }

        private void btn_collectionFac_new_Click(object sender, RoutedEventArgs e)
        {
            collectionFacForm.populateAsNew();
        }

        private void btn_collectionFac_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.collectionFacility);
            if(deleteConfirm.ShowDialog() == true)
            {
                collectionFacForm.delete_model();
            }
        }

        /// <summary>
        /// Same flow as the care physician save, using analysisFacForm and
        /// ModelType.analysisFacility.
        /// </summary>
        private void btn_analysisFac_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the facility has required fields filled in.
            bool reset = analysisFacForm.trySave_formState();
            if (analysisFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (analysisFacForm.hasIncompleteRequiredFields)
                    {
                        extensions.Parse<bool>(new saveDialog(ModelType.analysisFacility, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (analysisFacForm.isChanged)
                        {
                            reset = analysisFacForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_analysisFac_reset_Click(object sender, RoutedEventArgs e)
        {
            analysisFacForm.resetForm();
        }

        private void btn_analysisFac_new_Click(object sender, RoutedEventArgs e)
        {
            analysisFacForm.populateAsNew();
        }

        private void btn_analysisFac_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.analysisFacility);
            if(deleteConfirm.ShowDialog() == true)
            {
                analysisFacForm.delete_model();
            }
        }

        /// <summary>
        /// Same flow as the care physician save, using otherFacForm and ModelType.otherFacility.
        /// </summary>
        private void btn_otherFac_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the facility has required fields filled in.
            bool reset = otherFacForm.trySave_formState();
            if (otherFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (otherFacForm.hasIncompleteRequiredFields)
                    {
                        extensions.Parse<bool>(new saveDialog(ModelType.otherFacility, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (otherFacForm.isChanged)
                        {
                            reset = otherFacForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_otherFac_reset_Click(object sender, RoutedEventArgs e)
        {
            otherFacForm.resetForm();
        }

        private void btn_otherFac_new_Click(object sender, RoutedEventArgs e)
        {
            otherFacForm.populateAsNew();
        }

        private void btn_otherFac_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.otherFacility);
            if(deleteConfirm.ShowDialog() == true)
            {
                otherFacForm.delete_model();
            }
        }

        /// <summary>
        /// Same flow as the care physician save for reportingFacForm, except validateUserSetup runs
        /// after each success dialog.
        /// </summary>
        private void btn_reportingFac_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the facility has required fields filled in.
            bool reset = reportingFacForm.trySave_formState();
            if (reportingFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A name is required to save this physician/facility.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (reportingFacForm.hasIncompleteRequiredFields)
                    {
                        extensions.Parse<bool>(new saveDialog(ModelType.reportingFacility, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        if (reportingFacForm.isChanged)
                        {
                            reset = reportingFacForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                                // validateUserSetup runs only after a successful save or an
                                // unchanged-form success, and never after an error, a missing name
                                // or incomplete fields.
                                this.validateUserSetup();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this physician/facility.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                            // The unchanged path also re-runs validateUserSetup, so it runs even
                            // when nothing was saved.
                            this.validateUserSetup();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_reportingFac_reset_Click(object sender, RoutedEventArgs e)
        {
            reportingFacForm.resetForm();
        }

        /// <summary>
        /// Same flow as the other save handlers, using appUserForm and ModelType.appUser, with one
        /// extra condition on the model id.
        /// </summary>
        private void btn_appUser_save_Click(object sender, RoutedEventArgs e)
        {
            // Check if the user has required fields filled in.
            bool reset = appUserForm.trySave_formState();
            if (appUserForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
            {
                successDialog OopsDialog = new successDialog("Name is Required", "A Name is Required", "A user name is required to save this user.") { Owner = this };
                OopsDialog.ShowDialog();
            }
            else
            {
                if (!reset)
                {
                    oopsDialog OopsDialog = new oopsDialog("There was an error saving this user.", true) { Owner = this };
                    OopsDialog.ShowDialog();
                }
                else
                {
                    if (appUserForm.hasIncompleteRequiredFields)
                    {
                        extensions.Parse<bool>(new saveDialog(ModelType.appUser, false, true).ShowDialog(), false);
                    }
                    else
                    {
                        // A model whose id is "system" is saved even when the form reports no
                        // changes.
                        if (appUserForm.isChanged || appUserForm.getCurrentModel_Id() == "system")
                        {
                            reset = appUserForm.trySave_model();
                            if (reset)
                            {
                                successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                            else
                            {
                                oopsDialog OopsDialog = new oopsDialog("There was an error saving this user.", true) { Owner = this };
                                OopsDialog.ShowDialog();
                            }
                        }
                        else
                        {
                            successDialog OopsDialog = new successDialog("Changes Saved", "Your Changes Were Saved", "") { Owner = this };
                            OopsDialog.ShowDialog();
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btn_appUser_reset_Click(object sender, RoutedEventArgs e)
        {
            appUserForm.resetForm();
        }

        private void btn_appUser_new_Click(object sender, RoutedEventArgs e)
        {
            appUserForm.populateAsNew();
        }

        private void btn_appUser_delete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion is refused when at most one user exists; the handler returns before the
            // confirmation dialog is built.
            if(session.usersData.appUsers.Count <= 1)
            {
                successDialog dialog = new successDialog("User Is Required", "At Least One User is Required", "You cannot delete the only user.") { Owner = this };
                dialog.ShowDialog();
                return;
            }

            deleteConfirmDialog deleteConfirm = new deleteConfirmDialog(ModelType.appUser);
            // Setting Owner ties the confirmation dialog to this window.
            deleteConfirm.Owner = this;
            if(deleteConfirm.ShowDialog() == true)
            {
                appUserForm.delete_model();
            }
        }

        #endregion

        #region control event handlers
        /// <summary>
        /// Only the Return key opens the calendar; other keys pass through, and e.Handled is never
        /// set. The cast assumes the handler is attached only to DatePicker controls, as done in
        /// add_textBoxDateTimeOrComboBox_toGridColumn.
        /// </summary>
        private void datePicker_OpenCalendarOnEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                DatePicker currentDP = (DatePicker)sender;
                currentDP.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Validate a form field when it loses focus and mark its border according to the result.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void validateFormField_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The control's lowercased Name is the field identifier. Its Tag must be non-null, and
            // the part before its first non-empty '_' segment, lowercased plus "_", picks the
            // form; for example a Tag of "carePhys_main" gives "carephys_".
            Control CurrentControl = (Control)sender;
            string CurrentControl_fieldIdentifier = CurrentControl.Name.ToLower();
            string CurrentControlContainer_tag = CurrentControl.Tag.ToString();
            char[] delim = { '_' };

            string CurrentControlContainer_tag_modelType = string.Empty;
            // RemoveEmptyEntries skips leading underscores, so "_labRec_x" still yields "labrec_";
            // a Tag with no underscore yields the whole lowercased Tag plus "_".
            CurrentControlContainer_tag_modelType = CurrentControlContainer_tag.ToLower().Split(delim, StringSplitOptions.RemoveEmptyEntries)[0] + "_";

            bool fieldIsValid = true;
            // An unrecognised prefix falls to the default case, and no border is changed.
            switch (CurrentControlContainer_tag_modelType)
            {
                case "labrec_":
                    // currentModelType is declared once here; the later cases assign and reuse it
                    // because all switch sections share one scope.
                    ModelType currentModelType = ModelType.labRecord;

                    // The lab result value is validated only when the
                    // "testresult_resultdetected_true" radio button exists and is checked;
                    // otherwise the handler returns and leaves the border unchanged.
                    if (CurrentControl_fieldIdentifier == "testresult_resultvalue") // Do not change the background color of the ResultValue control if labRecord.testResult_resultDetected is NEGATIVE!!
                    {
                        System.Windows.Controls.RadioButton current_sibRadio = labRecordForm.getRadioButton_Control_byIdentifier("testresult_resultdetected_true");
                        if (current_sibRadio == null || !current_sibRadio.IsChecked.Value) { return; }
                    }


                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    // fieldIsValid is false for a required field left empty; otherwise it is the
                    // result of formField_hasValidValue, and the lab form sets this field's border
                    // from it.
                    labRecordForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "carephys_":
                    currentModelType = ModelType.carePhysician;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    // Each form case repeats the same two-step check and updates the border on its
                    // own form only.
                    carePhysForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "otherphys_":
                    currentModelType = ModelType.otherPhysician;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    otherPhysForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "collectionfac_":
                    currentModelType = ModelType.collectionFacility;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    collectionFacForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "analysisfac_":
                    currentModelType = ModelType.analysisFacility;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    analysisFacForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "otherfac_":
                    currentModelType = ModelType.otherFacility;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    otherFacForm.setRequiredField_Border_byChildControlIdentifier(currentModelType, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "reportingfac_":
                    currentModelType = ModelType.reportingFacility;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    // The model type is passed as a literal here, with the same value as
                    // currentModelType.
                    reportingFacForm.setRequiredField_Border_byChildControlIdentifier(ModelType.reportingFacility, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;
                case "appuser_":
                    currentModelType = ModelType.appUser;

                    // Validate the empty field and/or illegal character values embedded withins
                    if (formField_hasValue_ifRequired(CurrentControl, currentModelType)) { fieldIsValid = formField_hasValidValue(CurrentControl); }
                    else { fieldIsValid = false; }

                    appUserForm.setRequiredField_Border_byChildControlIdentifier(ModelType.appUser, CurrentControl_fieldIdentifier, fieldIsValid);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true when the control holds a value or its field is not required. It returns
        /// false for a required empty field, for an unlisted model type, for a control that is not
        /// a TextBox, DatePicker or ComboBox, and when an exception is thrown.
        /// </summary>
        public bool formField_hasValue_ifRequired(System.Windows.Controls.Control cntrl, modelBinding.ModelType modelType)
        {
            string value = string.Empty;
            string fieldIdentifier = cntrl.Name.ToLower();

            // The required field lists come from the session's record schema, one list per model
            // type.
            models.schemaFieldIdentifiersCollection schemaIdCollection = sessionInstance.sessionData.recordSchema.fieldIdentifiers;
            List<string> required_fieldIDs;
            bool currentFieldIsRequired = false;

            System.Windows.Controls.TextBox tbx = null;
            System.Windows.Controls.DatePicker dtp = null;
            System.Windows.Controls.ComboBox cbm = null;

            try
            {
                // The model type only selects which required list is checked; the control's own
                // type then decides how its value is read.
                switch (modelType)
                {
                    case ModelType.appUser:
                        required_fieldIDs = schemaIdCollection.appUser_required_fieldIDs;
                        break;
                    case ModelType.carePhysician:
                        required_fieldIDs = schemaIdCollection.carePhysician_required_fieldIDs;
                        break;
                    case ModelType.otherPhysician:
                        required_fieldIDs = schemaIdCollection.otherPhysician_required_fieldIDs;
                        break;
                    case ModelType.collectionFacility:
                        required_fieldIDs = schemaIdCollection.collectionFacility_required_fieldIDs;
                        break;
                    case ModelType.analysisFacility:
                        required_fieldIDs = schemaIdCollection.analysisFacility_required_fieldIDs;
                        break;
                    case ModelType.reportingFacility:
                        required_fieldIDs = schemaIdCollection.reportingFacility_required_fieldIDs;
                        break;
                    case ModelType.otherFacility:
                        required_fieldIDs = schemaIdCollection.otherFacility_required_fieldIDs;
                        break;
                    case ModelType.labRecord:
                        required_fieldIDs = schemaIdCollection.labRecord_required_fieldIDs;
                        break;
                    default:
                        return false;
                }
                if (cntrl is System.Windows.Controls.TextBox)
                {
                    tbx = (System.Windows.Controls.TextBox)cntrl;
                    currentFieldIsRequired = false;

                    fieldIdentifier = tbx.Name.ToLower();
                    // Required status is matched on the lowercased control Name, so the required
                    // lists must hold lowercase identifiers to match.
                    if (required_fieldIDs.Contains(fieldIdentifier)) { currentFieldIsRequired = true; }

                    // The text is trimmed, so a whitespace-only entry counts as empty.
                    value = tbx.Text.Trim();

                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (currentFieldIsRequired) { return false; }
                    }
                    return true;
                }
                else if (cntrl is System.Windows.Controls.DatePicker)
                {
                    dtp = (System.Windows.Controls.DatePicker)cntrl;
                    currentFieldIsRequired = false;

                    fieldIdentifier = dtp.Name.ToLower();
                    if (required_fieldIDs.Contains(fieldIdentifier)) { currentFieldIsRequired = true; }

                    value = string.Empty;
                    // Only whether a date is chosen matters: the date is converted with
                    // ToJSONString and only tested for being blank.
                    if (dtp.SelectedDate.HasValue) { value = dtp.SelectedDate.ToJSONString(); }

                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (currentFieldIsRequired) { return false; }
                    }
                    return true;
                }
                else if (cntrl is System.Windows.Controls.ComboBox)
                {
                    cbm = (System.Windows.Controls.ComboBox)cntrl;
                    currentFieldIsRequired = false;

                    fieldIdentifier = cbm.Name.ToLower();
                    if (required_fieldIDs.Contains(fieldIdentifier)) { currentFieldIsRequired = true; }

                    value = string.Empty;
                    // SelectedValue is used first, and the placeholder's "" counts as empty. With
                    // no selected item, as with typed text in an editable box, Text is used
                    // instead, and text that starts with "Please " or "Select " and ends with
                    // "..." is treated as empty; for example "Please Select ..." gives an empty
                    // value.
                    if (cbm.SelectedValue != null) { value = cbm.SelectedValue.ToString(); }
                    else
                    {
                        value = cbm.Text.Trim();
                        if (value.StartsWith("Please ") || value.StartsWith("Select "))
                            if (value.EndsWith("...")) { value = string.Empty; }
                    }
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (currentFieldIsRequired) { return false; }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the field identifier and counts as a missing value,
                // so the caller marks the field invalid.
                logging.log_exception("form_events.formField_hasValue_ifRequired : Failed on validating field \"" + fieldIdentifier + "\".", ex);
                return false;
            }

            // Reached only by controls that are none of the three handled types; such a control
            // counts as having no value.
            return false;
        }

        #endregion
    }
}
