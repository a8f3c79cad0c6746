using static DorveDor.modelBinding;
using models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for saveDialog.xaml
    /// </summary>
    public partial class saveDialog : Window
    {
        ModelType modelType;
        Boolean missingNameFields;
        Boolean missingRequiredFields;

        public saveDialog()
        {
            InitializeComponent();
        }

        public saveDialog(ModelType modelType, Boolean missingNameFields = false, Boolean missingRequiredFields = false)
        {
            InitializeComponent();

            String qualified = String.Empty;
            this.modelType = modelType;
            this.missingNameFields = missingNameFields;
            this.missingRequiredFields = missingRequiredFields;

            //set the title and text strings, based on what model data we are specifically trying to save
            //the Save dialog is by default (and in XAML) tailored to just saving Lab Record Changes, although most aspects are applicable to saving physician/user/facility information
            this.Title = "Save Physician / Facility Changes";
            this.txbl_title_saveDialog.Text = "Save Physician / Facility Changes?";
            this.txbl_endText.Text = " requires a Name.";

            physicianFacilitySettings types = sessionInstance.sessionData.recordSchema.physicianFacilitySettings;

            switch (modelType)
            {
                case ModelType.carePhysician:
                    qualified = types.carePhysician_singularName + " : " + MainWindow.carePhysForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.carePhysForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;
                case ModelType.otherPhysician:
                    qualified = types.otherPhysician_singularName + " : " + MainWindow.otherPhysForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.otherPhysForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;

                case ModelType.collectionFacility:
                    qualified = types.collectionFacility_singularName + " : " + MainWindow.collectionFacForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.collectionFacForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;
                case ModelType.analysisFacility:
                    qualified = types.analysisFacility_singularName + " : " + MainWindow.analysisFacForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.analysisFacForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;
                case ModelType.reportingFacility:
                    qualified = types.reportingFacility_singularName + " : " + MainWindow.reportingFacForm.getCurrentModel_NameOrIdentifier();
                    break;
                case ModelType.otherFacility:
                    qualified = types.otherFacility_singularName + " : " + MainWindow.otherFacForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.otherFacForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;

                case ModelType.appUser:
                    this.Title = "Save User / Reporter Changes";
                    this.txbl_title_saveDialog.Text = "Save User / Reporter Changes?";
                    qualified = "User / Reporter : " + MainWindow.appUserForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.appUserForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    break;

                case ModelType.labRecord:
                default:
                    this.Title = "Save Lab Record Changes";
                    this.txbl_title_saveDialog.Text = "Save Lab Record Changes?";
                    qualified = "Lab Record : " + MainWindow.labRecordForm.getCurrentModel_NameOrIdentifier();
                    if (MainWindow.labRecordForm.dataEntryMode == FormEntryMode.New) { qualified = "New " + qualified; }
                    this.txbl_endText.Text = " requires a patient Name.";
                    break;
            }

            this.txbl_qualifiedText.Text = qualified;

            if (missingNameFields)
            {
                this.btn_saveIncomplete.Visibility = Visibility.Collapsed;
                this.btn_saveOrGoTo.IsDefault = true;
                this.btn_saveOrGoTo.Content = "Complete Fields";
            }

            if (missingRequiredFields)
            {
                this.txbl_endText.Text = " is missing required fields.";
                if (modelType != ModelType.labRecord)
                {
                    this.btn_saveIncomplete.Visibility = Visibility.Collapsed;
                    this.btn_saveOrGoTo.IsDefault = true;
                    this.btn_saveOrGoTo.Content = "Complete Fields";
                }
            }
        }

        private void btn_saveOrGoTo_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = ((MainWindow)Application.Current.MainWindow);
            if (this.missingRequiredFields || this.missingNameFields)
            {
                //we need to pull up the lab record/physician/user/facility form so that the user can complete the missing fields as necessary
                switch (modelType)
                {
                    case ModelType.labRecord:
                        main.navigateToTab(1);
                        break;
                    case ModelType.appUser:
                        main.navigateToTab(3);
                        break;
                    default:
                        main.navigateToTab(2);
                        main.navigateToPhysFacSubTab(modelType);
                        break;
                }
                this.DialogResult = true;
            }
            else
            {
                //have the Form.cs partial classes attempt to save whatever model we are trying to save
                //we know our record has all required data, and also has data in all required fields.

                //if we somehow can't save it, we must implement oopsDialog to at least notify the user what happened, and possibly give some indication why
                Boolean success = false;
                String oops = "There was an error saving the current physician/facility record.";

                switch (modelType)
                {
                    case ModelType.carePhysician:
                        success = MainWindow.carePhysForm.trySave_model();
                        break;
                    case ModelType.otherPhysician:
                        success = MainWindow.otherPhysForm.trySave_model();
                        break;

                    case ModelType.collectionFacility:
                        success = MainWindow.collectionFacForm.trySave_model();
                        break;
                    case ModelType.analysisFacility:
                        success = MainWindow.analysisFacForm.trySave_model();
                        break;
                    case ModelType.reportingFacility:
                        success = MainWindow.reportingFacForm.trySave_model();
                        break;
                    case ModelType.otherFacility:
                        success = MainWindow.otherFacForm.trySave_model();
                        break;

                    case ModelType.appUser:
                        oops = "There was an error saving the current user/reporter record.";
                        success = MainWindow.appUserForm.trySave_model();
                        break;

                    case ModelType.labRecord:
                    default:
                        oops = "There was an error saving the current Lab Record.";
                        success = MainWindow.labRecordForm.trySave_model();
                        break;
                }


                if (success == false)
                {
                    //Since this next button will just silently discard whatever changes to the model the user originally made, we need to add some sort of error message to an oopsDialog
                    oopsDialog saveError = new oopsDialog(oops, true, "") { Owner = this };
                    saveError.ShowDialog();
                }

                this.DialogResult = false;
            }
        }

        private void btn_saveIncomplete_Click(object sender, RoutedEventArgs e)
        {
            //have the LabRecordForm.cs partial class attempt to save the current lab record model
            if (MainWindow.labRecordForm.trySave_model() == false)
            {
                //Since this next button will just silently discard whatever changes to the model the user originally made, we need to add some sort of error message to an oopsDialog
                oopsDialog saveError = new oopsDialog("There was an error saving the current Lab Record.", true, "") { Owner = this };
                saveError.ShowDialog();
            }

            this.DialogResult = false;
        }

        private void btn_discard_Click(object sender, RoutedEventArgs e)
        {
            //have the Form.cs partial classes discard whatever model we are trying to discard
            switch (modelType)
            {
                case ModelType.carePhysician:
                    MainWindow.carePhysForm.populateAsNew();
                    break;
                case ModelType.otherPhysician:
                    MainWindow.otherPhysForm.populateAsNew();
                    break;

                case ModelType.collectionFacility:
                    MainWindow.collectionFacForm.populateAsNew();
                    break;
                case ModelType.analysisFacility:
                    MainWindow.analysisFacForm.populateAsNew();
                    break;
                case ModelType.reportingFacility:
                    if (!String.IsNullOrWhiteSpace(sessionInstance.sessionData.facilityId))
                    {
                        MainWindow.reportingFacForm.populateForm(sessionInstance.sessionData.facilityId);
                    }
                    else
                    {
                        MainWindow.reportingFacForm.populateAsNew();
                    }
                    break;
                case ModelType.otherFacility:
                    MainWindow.otherFacForm.populateAsNew();
                    break;

                case ModelType.appUser:
                    MainWindow.appUserForm.populateAsNew();
                    break;

                case ModelType.labRecord:
                default:
                    MainWindow.labRecordForm.populateAsNew();
                    break;
            }

            this.DialogResult = false;
        }
    }
}
