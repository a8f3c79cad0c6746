using System.Collections.ObjectModel;
using models;

namespace DorveDor
{
    /// <summary>
    /// An entry of a drop-down list: the value it stands for and the text it shows.
    /// </summary>
    public class valuedListItem
    {
        public string value { get; set; }
        public string text { get; set; }

        public valuedListItem(string value, string text)
        {
            this.value = value;
            this.text = text;
        }
    }

    /// <summary>
    /// A user as the switch-user list shows it.
    /// </summary>
    public class namedUser
    {
        public string id { get; set; }
        public string name { get; set; }

        public namedUser(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    /// <summary>
    /// A physician or facility as the lab record form's pickers show it.
    /// </summary>
    public class namedPhysicianFacility
    {
        public string id { get; set; }
        public string name { get; set; }

        public namedPhysicianFacility(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    /// <summary>
    /// The session's regions (states) after a first entry, for the settings dialog's state picker.
    /// </summary>
    public class geoRegion_viewModel : ObservableCollection<valuedListItem>
    {
        public geoRegion_viewModel(string value, string text)
        {
            this.Add(new valuedListItem(value, text));
            foreach (geoRegion region in sessionInstance.sessionData.allRegions)
            {
                this.Add(new valuedListItem(region.abbrev, region.name));
            }
        }
    }

    /// <summary>
    /// The session's users after a placeholder entry, for the switch-user dialog.
    /// </summary>
    public class userSelector_viewModel : ObservableCollection<namedUser>
    {
        public userSelector_viewModel(string placeholder)
        {
            this.Add(new namedUser(string.Empty, placeholder));
            foreach (appUser user in sessionInstance.sessionData.usersData.appUsers)
            {
                string name = user.person.name.fullName.ParseToString(true);
                this.Add(new namedUser(user.id, string.IsNullOrWhiteSpace(name) ? user.person.name.getFullNameFromParts() : name));
            }
        }
    }

    /// <summary>
    /// The session's physicians or facilities of one kind, for a lab record form picker: a placeholder entry first,
    /// and last the "edit" entry that takes the user to the physicians/facilities tab.
    /// </summary>
    public class physicianFacilitySelector_viewModel
    {
        public ObservableCollection<namedPhysicianFacility> observablePhysFacList { get; set; }
        public string lastSelectedId { get; set; }

        public physicianFacilitySelector_viewModel(physicianFacilityType physFacType)
        {
            this.observablePhysFacList = new ObservableCollection<namedPhysicianFacility>();
            this.lastSelectedId = string.Empty;
            this.populate_viewModel(physFacType);
        }

        /// <summary>
        /// Refill the same list in place, so that the pickers bound to it show the change.
        /// </summary>
        public void populate_viewModel(physicianFacilityType physFacType)
        {
            this.observablePhysFacList.Clear();
            this.observablePhysFacList.Add(new namedPhysicianFacility(string.Empty, "Please Select ..."));
            foreach (physicianFacility physFac in sessionInstance.sessionData.facilityData.physiciansFacilities)
            {
                bool? isOfType = null;
                switch (physFacType)
                {
                    case physicianFacilityType.CarePhysician: isOfType = physFac.isCarePhysician; break;
                    case physicianFacilityType.OtherPhysician: isOfType = physFac.isOtherPhysician; break;
                    case physicianFacilityType.CollectionFacility: isOfType = physFac.isCollectionFacility; break;
                    case physicianFacilityType.AnalysisFacility: isOfType = physFac.isAnalysisFacility; break;
                    case physicianFacilityType.ReportingFacility: isOfType = physFac.isReportingFacility; break;
                    case physicianFacilityType.OtherFacility: isOfType = physFac.isOtherFacility; break;
                }
                if (isOfType == true)
                {
                    this.observablePhysFacList.Add(new namedPhysicianFacility(physFac.id, physFac.getNameIdentifier()));
                }
            }
            this.observablePhysFacList.Add(new namedPhysicianFacility("edit", "Edit list ..."));
        }
    }
}
