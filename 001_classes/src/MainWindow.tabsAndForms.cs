/*
 * Drives the main window's tab navigation and builds the bound forms shown on each tab. The
 * constructor creates the user, physician/facility and lab record forms in that order, binds their
 * data grids from the session and fills the header labels; the Loaded handler then checks region
 * and reporting facility setup and steers to the matching tab. Each tab-selected handler first
 * checks that the event came from its own tab, then focuses a form's first control through the
 * dispatcher so focus lands after the tab's content is shown. The form and selector fields are
 * static and shared across the window: the load methods create them and the handlers read them
 * later, so the physician/facility handlers test for null before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static DorveDor.modelBinding;
using models;

namespace DorveDor {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        #region properties - user interface
        //    window  
        //    tabControl                 
        //      tabItem_allRecords        
        //        dataGrid
        //      tabItem_labRecord         
        //        controls    
        //      tabItem_physFac
        //        tabControl_physFac  
        //          carePhys               
        //          otherPhys              
        //          collectionFac          
        //          analysisFac 
        //          reportingFac
        //          otherFac
        //      tabItem_appUser            
        //        controls
        internal static labRecord_boundForm labRecordForm; // bound to tabControl_tabItm_labRecord;
        /// <summary>
        /// One form per physician/facility sub tab. loadPhysicianFacilityForms creates each one
        /// only when the record schema enables that type, except the reporting facility form, which
        /// it creates whenever a schema and region exist. Until then a field stays null, which is
        /// why the sub tab handlers check it.
        /// </summary>
        internal static physicianFacility_boundForm carePhysForm;
        internal static physicianFacility_boundForm otherPhysForm;
        internal static physicianFacility_boundForm collectionFacForm;
        internal static physicianFacility_boundForm analysisFacForm;
        internal static physicianFacility_boundForm reportingFacForm;
        internal static physicianFacility_boundForm otherFacForm;
        /// <summary>
        /// Created in loadAppUserForm, which the constructor calls, so handlers can read it without
        /// a null check.
        /// </summary>
        internal static appUser_boundForm appUserForm;  //bound to tabControl_tabItm_appUser
        /// <summary>
        /// Selector view models for the physician/facility lists, created alongside the matching
        /// form and reloaded through refreshPhysicianFacilityList. There is no list for the
        /// reporting facility, which is limited to a single facility.
        /// </summary>
        internal static physicianFacilitySelector_viewModel carePhysList;
        internal static physicianFacilitySelector_viewModel otherPhysList;
        internal static physicianFacilitySelector_viewModel collectionFacList;
        internal static physicianFacilitySelector_viewModel analysisFacList;
        internal static physicianFacilitySelector_viewModel otherFacList;
        #endregion

        #region window event handlers - user interface

        //load physician / facility form on [ENTER]
        private void dg_physFac_PreviewKeyDown(object sender, KeyEventArgs e) {

            // With no selected row there is nothing to open, and the key is left for the grid to
            // handle normally.
            if (dg_physFac.SelectedItem == null) return;

            if (e.Key == Key.Return || e.Key == Key.Return) {
                // Both values come from the first selected row of the bound DataView and are cast
                // to string, so the grid's table must expose "Id" and "physFacType" columns
                // holding strings.
                string id = (string)((DataRowView)dg_physFac.SelectedItems[0])["Id"];
                string type = (string)((DataRowView)dg_physFac.SelectedItems[0])["physFacType"];

                // The type string picks which sub tab form loads the record. The chosen form must
                // already exist, and loadPhysicianFacilityForms creates one only for a type the
                // schema enables. An unlisted type loads nothing, but the key is still marked
                // handled below.
                switch (type) {
                    case "carePhysician":
                        carePhysForm.populateForm(id);
                        break;
                    case "otherPhysician":
                        otherPhysForm.populateForm(id);
                        break;
                    case "collectionFacility":
                        collectionFacForm.populateForm(id);
                        break;
                    case "analysisFacility":
                        analysisFacForm.populateForm(id);
                        break;
                    case "otherFacility":
                        otherFacForm.populateForm(id);
                        break;
                    case "reportingFacility":
                        reportingFacForm.populateForm(id);
                        break;
                    default:
                        break;
                }

                // Marking the key handled inside the Return branch stops the grid from also
                // processing Enter, which by default moves the selection down a row. Other keys
                // pass through untouched.
                e.Handled = true;
            }
        }  //MainWindow, event: input key pressed - select [ENTER] to drill down to a physician / facility in datagrid

        //focus on dataGrid
        private void tabControl_tabItm_AllRecords_TabSelected(object sender, RoutedEventArgs e) {
            // Selected is a routed event, so selections inside nested controls bubble up to this
            // handler as well. Comparing OriginalSource with sender and checking the tab name
            // makes it act only when this tab itself is selected.
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_allRecords") {
                dg_labRecords.Focus();

                //restore selected record in dg
                int selIdx = dg_labRecords.SelectedIndex.Parse<int>();
                // Runs only when the grid already has a selection. Assigning the same item again
                // and scrolling it into view brings the previously chosen record back on screen
                // after returning to the tab.
                if (selIdx >= 0 && dg_labRecords.SelectedItem != null) {
                    dg_labRecords.SelectedItem = dg_labRecords.Items[selIdx];
                    dg_labRecords.ScrollIntoView(dg_labRecords.Items[selIdx]);

                    // The row container is fetched after ScrollIntoView so that it refers to the
                    // row now brought into view. Focusing and selecting it gives the grid keyboard
                    // focus on that record.
                    DataGridRow row = (DataGridRow)dg_labRecords.ItemContainerGenerator.ContainerFromItem(dg_labRecords.Items[selIdx]);
                    row.Focus();
                    row.IsSelected = true;
                    // MoveFocus with Next moves keyboard focus from the row itself into its first
                    // cell, so typing then works at cell level.
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next)); //navigate to first column

                    DataGridCellsPresenter presenter = DynamicFields.GetVisualChild<DataGridCellsPresenter>(row);
                    // The index counts grid columns by position, so reordering or inserting
                    // columns ahead of this one would move focus to a different field.
                    DataGridCell dgCell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(2); //SUBJECTID field

                    // Focus and cell selection are queued as two separate dispatcher operations,
                    // which run in the order they were posted. The cell therefore receives focus
                    // first and becomes the active selected cell afterwards, once the tab switch
                    // and row focus changes have been processed.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        dgCell.Focus();
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        dgCell.IsSelected = true; //change active cell after a delay
                    }));
                }
            }
        }  //MainWindow event: tabItem allRecords has been selected

        //prompt for openForm if activeRecordSet is null
        private void tabControl_tabItm_labRecord_TabSelected(object sender, RoutedEventArgs e) {
            // Only a direct selection of the lab record tab is handled. An active record set is
            // required before a record can be edited, so when none exists the user is prompted to
            // create or open one.
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_labRecord") {
                MainWindow window = (MainWindow)Application.Current.MainWindow;
                // Saving is disabled until a record set exists; the else branch below enables it
                // again.
                if (sessionInstance.sessionData.activeRecordSet == null) {
                    window.btn_labRec_save.IsEnabled = false;

                    // Lists the record set files available on disk. When at least one exists the
                    // user may choose between new and open; otherwise only creating a new set is
                    // offered.
                    List<string> fileList = session.getAvailableRecordSetFiles(false);

                    if (fileList.Count > 0) {
                        // A true result from this dialog means "new". Any other result, including
                        // simply closing the dialog, leads to the open dialog in the else branch.
                        newOrOpenDialog dlg = new newOrOpenDialog();
                        dlg.Owner = this;
                        bool? result = dlg.ShowDialog();

                        if (result == true) {
                            newDialog newForm = new newDialog();
                            newForm.Owner = this;
                            result = newForm.ShowDialog();
                            // The && short-circuits, so the current lab record is saved only after
                            // the new set dialog is confirmed, and the wait dialog runs only if
                            // that save succeeds.
                            if (result == true && window.TrySaveLabRecord(false)) { //save current record and open a new record

                                //create a waitDialog, to carry out newForm instructions after initial
                                //content is loaded (which updates the dataGrid and its selectedRecordId)
                                waitDialog newProgress = new waitDialog(
                                    newForm.newRecordSet,
                                    newForm.copyIncompleteRecords,
                                    newForm.moveIncompleteRecords,
                                    newForm.ignoreIncompleteRecords,
                                    newForm.openNow
                                    );
                                // Shown modally and owned by this window. The options picked in
                                // newForm are passed in, and the wait dialog carries them out.
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                            }
                        }
                        else {
                            // The open dialog receives the same file list that decided which
                            // prompt to show, and it returns the chosen file name in
                            // newRecordSetFileName.
                            openDialog dlgOpen = new openDialog(fileList);
                            dlgOpen.Owner = this;
                            result = dlgOpen.ShowDialog();
                            if (result == true) {
                                //create a waitDialog, that carries out opening the file after 
                                //initial content is loaded (which updates the dataGrid and its
                                //selectedRecordId)
                                waitDialog newProgress = new waitDialog(dlgOpen.newRecordSetFileName);
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                            }
                        }
                    }
                    else {
                        // No record set files exist, so only the option to create a new set is
                        // offered. The steps after confirmation match the new-set path above.
                        newOnlyDialog dlg = new newOnlyDialog();
                        dlg.Owner = this;
                        bool? result = dlg.ShowDialog();

                        if (result == true) {
                            newDialog newForm = new newDialog();
                            newForm.Owner = this;
                            result = newForm.ShowDialog();
                            if (result == true && window.TrySaveLabRecord(false)) { //save current record and open a new record

                                //create a waitDialog, to carry out newForm instructions after initial
                                //content is loaded (which updates the dataGrid and its selectedRecordId)
                                waitDialog newProgress = new waitDialog(
                                    newForm.newRecordSet,
                                    newForm.copyIncompleteRecords,
                                    newForm.moveIncompleteRecords,
                                    newForm.ignoreIncompleteRecords,
                                    newForm.openNow
                                    );
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                            }
                        }
                    }
                    return; // the prompt has been shown once; the check below must not show it again
                }
                else {
                    // An active record set exists, so focus goes to the lab form's first field
                    // after the tab has rendered, and saving is allowed.
                    Control firstField = labRecordForm.focusControl;
                    if (firstField != null) {
                        this.Dispatcher.BeginInvoke(new Action(() => {
                            firstField.Focus();
                        }));
                    }
                    window.btn_labRec_save.IsEnabled = true;
                }

                if (sessionInstance.sessionData.activeRecordSet == null) {
                    window.btn_labRec_save.IsEnabled = false;

                    List<string> fileList = session.getAvailableRecordSetFiles(false);

                    if (fileList.Count > 0) {
                        newOrOpenDialog dlg = new newOrOpenDialog();
                        dlg.Owner = this;
                        bool? result = dlg.ShowDialog();

                        if (result == true) {
                            newDialog newForm = new newDialog();
                            newForm.Owner = this;
                            result = newForm.ShowDialog();
                            if (result == true && window.TrySaveLabRecord(false)) { //save current record and open a new record

                                //create a waitDialog, to carry out newForm instructions after initial
                                //content is loaded (which updates the dataGrid and its selectedRecordId)
                                waitDialog newProgress = new waitDialog(
                                    newForm.newRecordSet,
                                    newForm.copyIncompleteRecords,
                                    newForm.moveIncompleteRecords,
                                    newForm.ignoreIncompleteRecords,
                                    newForm.openNow
                                    );
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                                // Returning here ends the handler as soon as the wait dialog
                                // closes.
                                return;
                            }
                        }
                        else {
                            openDialog dlgOpen = new openDialog(fileList);
                            dlgOpen.Owner = this;
                            result = dlgOpen.ShowDialog();
                            if (result == true) {
                                //create a waitDialog, that carries out opening the file after 
                                //initial content is loaded (which updates the dataGrid and its
                                //selectedRecordId)
                                waitDialog newProgress = new waitDialog(dlgOpen.newRecordSetFileName);
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                                return;
                            }
                        }
                    }
                    else {
                        newOnlyDialog dlg = new newOnlyDialog();
                        dlg.Owner = this;
                        bool? result = dlg.ShowDialog();

                        if (result == true) {
                            newDialog newForm = new newDialog();
                            newForm.Owner = this;
                            result = newForm.ShowDialog();
                            if (result == true && window.TrySaveLabRecord(false)) { //save current record and open a new record

                                //create a waitDialog, to carry out newForm instructions after initial
                                //content is loaded (which updates the dataGrid and its selectedRecordId)
                                waitDialog newProgress = new waitDialog(
                                    newForm.newRecordSet,
                                    newForm.copyIncompleteRecords,
                                    newForm.moveIncompleteRecords,
                                    newForm.ignoreIncompleteRecords,
                                    newForm.openNow
                                    );
                                newProgress.Owner = this;
                                newProgress.ShowDialog();
                            }
                        }
                    }
                }
            }
        }  //MainWindow event: tabItem labRecord has been selected

        //focus the top tab item
        private void tabControl_tabItm_physFac_TabSelected(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_physFac") {
                // Stays empty if no sub tab is selected, which falls through to the default case
                // and focuses nothing.
                string activeTabItem_physFac = string.Empty;
                Control firstTabField = null;

                //determine active tabItem
                foreach (TabItem tab in tabControl_physFac.Items) {
                    if (tab.IsSelected) {
                        activeTabItem_physFac = tab.Name;
                        break;
                    }
                }

                //set focus to its control Field
                switch (activeTabItem_physFac) {
                    case "tabItm_carePhys":
                        // Each form exists only when its type is enabled in the schema, so a null
                        // form simply leaves firstTabField null.
                        if (carePhysForm != null) firstTabField = carePhysForm.focusControl;
                        break;
                    case "tabItm_otherPhys":
                        if (otherPhysForm != null) firstTabField = otherPhysForm.focusControl;
                        break;
                    case "tabItm_collectionFac":
                        if (collectionFacForm != null) firstTabField = collectionFacForm.focusControl;
                        break;
                    case "tabItm_analysisFac":
                        if (analysisFacForm != null) firstTabField = analysisFacForm.focusControl;
                        break;
                    case "tabItm_reportingFac":
                        if (reportingFacForm != null) firstTabField = reportingFacForm.focusControl;
                        break;
                    case "tabItm_otherFac":
                        if (otherFacForm != null) firstTabField = otherFacForm.focusControl;
                        break;
                    default:
                        firstTabField = null;
                        break;
                }

                if (firstTabField != null) {
                    // Deferred so the focus call runs after the selected tab's content has been
                    // laid out and its controls can accept focus.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstTabField.Focus();
                    }));
                };
            }
        }  //MainWindow event: tabItem facility has been selected 

        //focus on controlField
        private void tabControl_physFac_tabItm_carePhys_TabSelected(object sender, RoutedEventArgs e) {
            // Like the sub tab handlers below, this reacts only to its own tab's Selected event
            // and only once the matching form exists; the focus call is deferred until after the
            // tab has rendered.
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_carePhys" && carePhysForm != null) {
                Control firstField = carePhysForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem care physician has been selected 

        //focus on controlField
        private void tabControl_physFac_tabItm_otherPhys_TabSelected(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_otherPhys" && otherPhysForm != null) {
                Control firstField = otherPhysForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem other physician has been selected 

        //focus on controlField
        private void tabControl_physFac_tabItm_collectionFac_TabSelected(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_collectionFac" && collectionFacForm != null) {
                Control firstField = collectionFacForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem collection facility has been selected 

        //focus on controlField
        private void tabControl_physFac_tabItm_analysisFac_TabSelected(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_analysisFac" && analysisFacForm != null) {
                Control firstField = analysisFacForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem analysis facility has been selected 

        //focus on controlField
        private void tabControl_physFac_tabItm_otherFac_TabSelected(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_otherFac" && otherFacForm != null) {
                Control firstField = otherFacForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem other facility has been selected 

        //populateForm from session
        private void tabControl_physFac_tabItm_reportingFac_TabSelected(object sender, RoutedEventArgs e) {
            // Selecting the reporting facility tab also brings the form back in line with the
            // facility stored in the session.
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_reportingFac" && reportingFacForm != null) {
                // A save is attempted first, and the form is repopulated only if it reports no
                // pending changes afterwards, so edits that could not be saved stay on screen.
                reportingFacForm.trySave_formState();

                if (!reportingFacForm.isChanged) {
                    // The session holds a usable facility only when both the id and the display
                    // name are non-empty. In that case the form reloads only when it currently
                    // shows a different id; otherwise it is reset to a blank new record.
                    if (!string.IsNullOrEmpty(session.facilityId) && !string.IsNullOrEmpty(session.facilityDisplayName)) {
                        if (reportingFacForm.getCurrentModel_Id() != session.facilityId) {
                            reportingFacForm.populateForm(session.facilityId);
                        }
                    }
                    else {
                        reportingFacForm.populateAsNew();
                    }
                }

                //focus control
                Control firstField = reportingFacForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: subTabItem reporting facility has been selected 

        //focus on controlField
        private void tabControl_tabItm_appUser_TabSelected(object sender, RoutedEventArgs e) {
            // appUserForm is used without a null check because the constructor always creates it
            // through loadAppUserForm.
            if (e.OriginalSource == sender && (sender as TabItem).Name == "tabItm_appUser") {
                Control firstField = appUserForm.focusControl;
                if (firstField != null) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        firstField.Focus();
                    }));
                }
            }
        }  //MainWindow event: tabItem appUser has been selected
        #endregion

        #region public methods
        /// <summary>
        /// InitializeComponent must run first, because the load methods and bindings below use
        /// named controls from the XAML. Each statusMessage assignment marks the step that is about
        /// to run.
        /// </summary>
        public MainWindow() {
            app.statusMessage = "Initializing user interface";

            InitializeComponent();

            app.statusMessage = "Creating user tables and forms";
            loadAppUserForm();
            dataBinding.BindAppUsers(dg_appUsers);

            app.statusMessage = "Creating physician / facility tables and forms";
            loadPhysicianFacilityForms();
            dataBinding.BindPhysiciansFacilities(dg_physFac);

            app.statusMessage = "Creating lab record tables and forms";
            // The lab record form is built after the physician/facility forms; both depend on the
            // session's record schema and region.
            loadLabRecordForm();

            app.statusMessage = "Loading most recent recordset";
            // This placeholder text remains in the labels when the session has no active record
            // set, and in that case the lab records grid is not bound.
            string recordSetName = "No RecordSet Loaded";
            if (session.activeRecordSet != null) {
                recordSetName = session.activeRecordSet.friendlyName.ParseToString(true);
                dataBinding.BindLabRecords(dg_labRecords);
            }

            app.statusMessage = "Initializing labels";
            txbl_stateAbbrev.Text = session.regionAbbrev;
            txbl_facilityName.Text = session.facilityDisplayName;
            txbl_recordSetName.Text = recordSetName;
            txbl_allRecords_title.Text = recordSetName;
            txbl_userName.Text = session.userDisplayName;

            app.statusMessage = "Application initialized";
        }  //constructor

        /// <summary>
        /// Runs after construction, once the window has loaded. The region is checked before the
        /// facility because the facility check does nothing useful until a region and schema exist.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            validateRegionSetup();
            validateFacilitySetup();
        }  //MainWindow event: Loaded

        //select tab navigation
        public void navigateToTab(int tabIndex) {
            // Counts the top-level tabs until the index matches, so navigateToTab(2) selects the
            // third tab. An index past the last tab selects nothing. The selection is posted to
            // the dispatcher, so it takes effect after the caller returns.
            int idx = 0;
            foreach (TabItem itm in tabControl.Items) {
                if (idx == tabIndex) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        itm.IsSelected = true;
                    }));
                    break;
                }
                idx++;
            }
        }
        /// <summary>
        /// Maps a model type to the name of its sub tab under the physician/facility tab. A type
        /// without a case leaves subTab empty.
        /// </summary>
        public void navigateToPhysFacSubTab(ModelType physFacType) {
            string subTab = string.Empty;

            switch (physFacType) {
                case ModelType.carePhysician:
                    subTab = "tabItm_carePhys";
                    break;
                case ModelType.otherPhysician:
                    subTab = "tabItm_otherPhys";
                    break;
                case ModelType.collectionFacility:
                    subTab = "tabItm_collectionFac";
                    break;
                case ModelType.analysisFacility:
                    subTab = "tabItm_analysisFac";
                    break;
                case ModelType.reportingFacility:
                    subTab = "tabItm_reportingFac";
                    break;
                case ModelType.otherFacility:
                    subTab = "tabItm_otherFac";
                    break;
                default:
                    break;
            }

            foreach (TabItem itm in this.tabControl_physFac.Items) {
                // A sub tab that is disabled is skipped even when its name matches. Only IsEnabled
                // is checked here, not Visibility.
                if (itm.IsEnabled && itm.Name == subTab) {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        itm.IsSelected = true;
                    }));
                    break;
                }
            }
        }

        //recreate the lab record form
        public void loadLabRecordForm() {
            // A new form instance is always assigned, but it is rendered and given blank new
            // content only once a record schema and region abbreviation exist. Otherwise the new
            // instance stays unrendered.
            labRecordForm = new labRecord_boundForm();

            if (session.recordSchema != null && !string.IsNullOrWhiteSpace(session.regionAbbrev)) {
                renderLabRecordForm();
                labRecordForm.populateAsNew();
            }
        }  //used to reload content after settings modifications
        /// <summary>
        /// Refills only the default below-detection value on the existing lab form, without
        /// rebuilding it.
        /// </summary>
        public void resetLabRecordForm_belowDetectionValue() {
            labRecordForm.populateDefaultBelowDetectionValue();
        }
        /// <summary>
        /// Refills only the default above-detection value on the existing lab form.
        /// </summary>
        public void resetLabRecordForm_aboveDetectionValue() {
            labRecordForm.populateDefaultAboveDetectionValue();
        }

        //loadPhysicianFacility
        public void loadPhysicianFacilityForms() {
            // Without a schema or region nothing is created or hidden, so the static form and list
            // fields keep whatever they held before: null on first load, or the previous instances
            // on reload.
            if (session.recordSchema != null && !string.IsNullOrWhiteSpace(session.regionAbbrev)) {
                //carePhysForm and tabItm_carePhys
                if (session.recordSchema.physicianFacilitySettings.carePhysician_data) {
                    // For each enabled type the tab is shown and titled with the schema's plural
                    // name, the form and selector list are created, the form is rendered, and it
                    // is then filled as a new record. The form field is assigned before
                    // renderPhysFacForm runs.
                    tabItm_carePhys.Visibility = Visibility.Visible;
                    carePhysForm = new physicianFacility_boundForm(ModelType.carePhysician);
                    carePhysList = new physicianFacilitySelector_viewModel(physicianFacilityType.CarePhysician);
                    tabItm_carePhys.Header = session.recordSchema.physicianFacilitySettings.carePhysician_pluralName;

                    renderPhysFacForm(physicianFacilityType.CarePhysician);

                    carePhysForm.populateAsNew();
                }
                else {
                    // Collapsing a disabled type's tab leaves its form and list fields untouched.
                    tabItm_carePhys.Visibility = Visibility.Collapsed;
                }

                //otherPhysForm and tabItm_otherPhys
                if (session.recordSchema.physicianFacilitySettings.otherPhysician_data) {
                    tabItm_otherPhys.Visibility = Visibility.Visible;
                    otherPhysForm = new physicianFacility_boundForm(ModelType.otherPhysician);
                    otherPhysList = new physicianFacilitySelector_viewModel(physicianFacilityType.OtherPhysician);
                    tabItm_otherPhys.Header = session.recordSchema.physicianFacilitySettings.otherPhysician_pluralName;

                    renderPhysFacForm(physicianFacilityType.OtherPhysician);

                    otherPhysForm.populateAsNew();
                }
                else {
                    tabItm_otherPhys.Visibility = Visibility.Collapsed;
                }

                //collectionFacForm and tabItm_collectionFac
                if (session.recordSchema.physicianFacilitySettings.collectionFacility_data) {
                    tabItm_collectionFac.Visibility = Visibility.Visible;
                    collectionFacForm = new physicianFacility_boundForm(ModelType.collectionFacility);
                    collectionFacList = new physicianFacilitySelector_viewModel(physicianFacilityType.CollectionFacility);
                    tabItm_collectionFac.Header = session.recordSchema.physicianFacilitySettings.collectionFacility_pluralName;

                    renderPhysFacForm(physicianFacilityType.CollectionFacility);

                    collectionFacForm.populateAsNew();
                }
                else {
                    tabItm_collectionFac.Visibility = Visibility.Collapsed;
                }

                //analysisFacForm and tabItm_analysisFac
                if (session.recordSchema.physicianFacilitySettings.analysisFacility_data) {
                    tabItm_analysisFac.Visibility = Visibility.Visible;
                    analysisFacForm = new physicianFacility_boundForm(ModelType.analysisFacility);
                    analysisFacList = new physicianFacilitySelector_viewModel(physicianFacilityType.AnalysisFacility);
                    tabItm_analysisFac.Header = session.recordSchema.physicianFacilitySettings.analysisFacility_pluralName;

                    renderPhysFacForm(physicianFacilityType.AnalysisFacility);

                    analysisFacForm.populateAsNew();
                }
                else {
                    tabItm_analysisFac.Visibility = Visibility.Collapsed;
                }

                //otherFacForm and tabItm_otherFac
                if (session.recordSchema.physicianFacilitySettings.otherFacility_data) {
                    tabItm_otherFac.Visibility = Visibility.Visible;
                    otherFacForm = new physicianFacility_boundForm(ModelType.otherFacility);
                    otherFacList = new physicianFacilitySelector_viewModel(physicianFacilityType.OtherFacility);
                    tabItm_otherFac.Header = session.recordSchema.physicianFacilitySettings.otherFacility_pluralName;

                    renderPhysFacForm(physicianFacilityType.OtherFacility);

                    otherFacForm.populateAsNew();
                }
                else {
                    tabItm_otherFac.Visibility = Visibility.Collapsed;
                }

                //reportingFacForm and tabItm_reportingFac
                reportingFacForm = new physicianFacility_boundForm(ModelType.reportingFacility);
                tabItm_reportingFac.Header = session.recordSchema.physicianFacilitySettings.reportingFacility_singularName;

                renderPhysFacForm(physicianFacilityType.ReportingFacility);

                //populate from session data - if available
                if (!string.IsNullOrEmpty(session.facilityId) && !string.IsNullOrEmpty(session.facilityDisplayName)) {
                    reportingFacForm.populateForm(session.facilityId);
                }
                else {
                    reportingFacForm.populateAsNew();
                }
            }
        }  //used to reload content after settings modifications

        //refreshPhysicianFacility - recreate the ViewModels
        public void refreshPhysicianFacilityList(ModelType physFacType) {
            // Reloads the selector list for a single type. The list field for that type is only
            // created when the type is enabled, and the reporting facility type has no list.
            switch (physFacType) {
                case ModelType.carePhysician:
                    carePhysList.populate_viewModel(physicianFacilityType.CarePhysician);
                    break;
                case ModelType.otherPhysician:
                    otherPhysList.populate_viewModel(physicianFacilityType.OtherPhysician);
                    break;
                case ModelType.collectionFacility:
                    collectionFacList.populate_viewModel(physicianFacilityType.CollectionFacility);
                    break;
                case ModelType.analysisFacility:
                    analysisFacList.populate_viewModel(physicianFacilityType.AnalysisFacility);
                    break;
                case ModelType.otherFacility:
                    otherFacList.populate_viewModel(physicianFacilityType.OtherFacility);
                    break;
                case ModelType.reportingFacility:
                    //no list for reportingFacility - restricted to single facility
                    break;
                default:
                    break;
            }
        }  //used to reload content after settings modifications

        /// <summary>
        /// Creates, renders and blanks the app user form in that order, replacing any earlier
        /// instance.
        /// </summary>
        public void loadAppUserForm() {
            appUserForm = new appUser_boundForm();

            renderAppUserForm();

            appUserForm.populateAsNew();
        }  //used to reload content after settings modifications
        #endregion

        #region private methods
        //open settings if region is not configured, navigate to tabControl[0] if configured
        private void validateRegionSetup() {
            // A blank region means the application is not yet configured, so the settings dialog
            // opens first.
            if (string.IsNullOrWhiteSpace(session.regionAbbrev)) {
                settingsDialog dlg = new settingsDialog();
                dlg.Owner = this;
                bool? result = dlg.ShowDialog();

                // The wait dialog runs and the first tab is selected only when every step
                // succeeds: the dialog is confirmed, the region changed to a non-blank
                // abbreviation, and the current lab record saved. If any step fails, no navigation
                // happens here.
                if (result == true) {
                    if (dlg.regionChanged) {
                        if (!string.IsNullOrWhiteSpace(dlg.newRegionAbbrev)) {
                            if (((MainWindow)Application.Current.MainWindow).TrySaveLabRecord(false)) {
                                //create a waitDialog, to carry out regionChanged instructions in MainWindow constructor
                                waitDialog newProgress = new waitDialog(
                                    dlg.regionChanged,
                                    dlg.belowDetectionValueChanged,
                                    dlg.newRegionAbbrev,
                                    dlg.newBelowDetectionValue
                                    );
                                newProgress.Owner = this;
                                newProgress.ShowDialog();

                                // Runs after the modal wait dialog has closed, so navigation
                                // follows completion of the region change.
                                navigateToTab(0); //begin on tabItem_allRecords
                            }
                        }
                    }
                }
            }
            else {
                navigateToTab(0); //begin on tabItem_allRecords
            }
        }

        //navigate to reporting facility if no value
        private void validateFacilitySetup() {
            // The facility check only applies once a region and schema are configured; otherwise
            // the user is sent to the first tab.
            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) && session.recordSchema != null) {
                // Setup is treated as incomplete when either the facility id or the display name
                // is empty.
                if (string.IsNullOrEmpty(session.facilityId) || string.IsNullOrEmpty(session.facilityDisplayName)) {
                    successDialog dlg = new successDialog(
                        "Enter Facility Data",
                        "Reporting Facility Data is Required",
                        "Enter your reporting facility data, on the next screen."
                        );
                    // This notice is shown modally without an Owner, and navigation waits until it
                    // is closed.
                    dlg.ShowDialog();

                    // Both navigations are posted to the dispatcher in this order, so the
                    // physicians/facilities tab is selected before its reporting facility sub tab.
                    navigateToTab(2); //tabItem_physFac 
                    navigateToPhysFacSubTab(ModelType.reportingFacility); //tabItm_reportingFac
                }
            }
            else {
                navigateToTab(0); //redirect to tabItem_allRecords
            }
        }
        private void validateUserSetup() {
            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) && session.recordSchema != null) {
                // The user id "system" is treated as the default user that still needs editing, so
                // the user is told why a user is required and sent to the user tab.
                if (session.userId == "system") {
                    bool requestUserData = false;
                    // User data is requested when the schema defines either recorder or reporter
                    // field identifiers.
                    if (session.recordSchema.fieldIdentifiers.has_recorder_fieldIDs || session.recordSchema.fieldIdentifiers.has_reporter_fieldIDs) {
                        requestUserData = true;
                    }

                    string regionMsg = string.Empty;
                    successDialog sucDlg;
                    if (requestUserData) {
                        regionMsg = "Your State requests Reporter (data-entry) or Submitter person information, in addition to any reporting facility information." + Environment.NewLine + Environment.NewLine;
                        regionMsg = regionMsg + "On the next screen, please edit the default user to your preferences, and be sure to save your changes.";

                        sucDlg = new successDialog(
                        "Create User",
                        "A User is Required",
                        regionMsg
                        );
                    }
                    else {
                        regionMsg = "Your State does not request information about individual data administrators, reporters or submitters." + Environment.NewLine + Environment.NewLine;
                        regionMsg = regionMsg + "You may choose to implement individual users, in order to maintain accurate data-entry or submitter information with your reported records." + Environment.NewLine;
                        regionMsg = regionMsg + "Although user data is not currently submitted to your State, a default user is required." + Environment.NewLine + Environment.NewLine;
                        regionMsg = regionMsg + "On the next screen, please edit the default user to your preferences, and be sure to save your changes.";

                        sucDlg = new successDialog(
                        "Create User",
                        "A User is Required",
                        regionMsg
                        );
                    }

                    sucDlg.ShowDialog();

                    // The form is loaded with the session user's record before the user tab is
                    // selected, so that tab opens showing that user.
                    appUserForm.populateForm(session.userId);

                    navigateToTab(3); //redirect to tabItem_appUser
                }
            }
            else {
                navigateToTab(0); //redirect to tabItem_allRecords
            }
        }
        #endregion
    }
}
