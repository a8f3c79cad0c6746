/*
 * Holds the patient record model and its insurance and employment parts. Each carries fixed
 * properties plus an open-ended list of formField identifier/value pairs. The three classes handle
 * those lists the same way: a getter returns an empty string when nothing matches, and an
 * insert-or-update writes to the first match ignoring case or appends a new pair, with both
 * creating the list when it is null. patientData also works out age in whole years and months from
 * dateOfBirth against the current local date.
 */
using DorveDor;
using System;
using System.Collections.Generic;

namespace models {
    public class patientData {

        public string id { get; set; }
        
        #region General Information

        public personName name { get; set; }

        public DateTime? dateOfBirth { get; set; }

        public string gender { get; set; }

        public raceEthnicity heritage { get; set; }

        public location physicalAddress { get; set; }

        public location mailingAddress { get; set; }

        public string socSecNumber { get; set; }

        public string hasMedicaid { get; set; }

        public string medicaidNumber { get; set; }
        
        #endregion

        #region Care-Related Information

        public List<formField> careData { get; set; }

        public string followUpIsScheduled { get; set; }
        public DateTime? followUpDate { get; set; }

        #endregion

        #region Advance Medical/Medical Proxy/Enduring Power of Attorney Information
        
        public string nextOfKinType { get; set; } 
        
        public string nextOfKinRelationship { get; set; }
        
        public contact nextOfKinContact { get; set; }

        public location nextOfKinAddress { get; set; }

        #endregion
        
        #region Fetal/Newborn Information

        public birthRecord birthData { get; set; }

        #endregion

        #region Insurance Coverage (if Has Insurance)

        public insuranceCoverage insurance { get; set; }

        #endregion

        #region Employment Data (if Employed)

        public employmentData employment { get; set; }

        #endregion

        public patientData() {
            // Only id and name are set here; every other reference property starts null, and
            // callers must create it before use.
            this.id = DorveDor.appInstance.getLongId_uniqueToMillisecond();
            this.name = new personName();
        }

        /// <summary>
        /// Counts completed months. ageInYears supplies whole years, and mod is this year's month
        /// difference, reduced by one when today's day of month is earlier than the birth day, with
        /// 12 added when it comes out negative. Example: born on day 20 of month 5, today is day 10
        /// of month 3 four calendar years later, so mod = 3-5-1 = -3, which becomes 9. ageInYears
        /// is 3, giving 3*12+9 = 45. A missing birth date gives 0.
        /// </summary>
        public int ageInMonths() {
            var age = 0;
            if (this.dateOfBirth.HasValue) {
                int dobM = this.dateOfBirth.Value.Month;
                var mod = DateTime.Now.Month - dobM;
                if (DateTime.Now.Day < this.dateOfBirth.Value.Day) { mod--; }
                if (mod >= 0) {
                    age = this.ageInYears() * 12;
                    age += mod;
                } else {
                    mod = mod + 12;
                    age = this.ageInYears() * 12;
                    age += mod;
                }
            }
            return age;
        }

        /// <summary>
        /// Subtracts calendar years, then takes off one if this year's birthday has not yet come,
        /// which it finds by checking whether the birth date falls after today moved back that many
        /// years. A birth date in the future is clamped to 0.
        /// </summary>
        public int ageInYears() {
            int age = 0;
            if (this.dateOfBirth.HasValue) {
                int dobY = this.dateOfBirth.Value.Year;
                age = DateTime.Now.Year - dobY;
                if (this.dateOfBirth.Value.Date > DateTime.Now.Date.AddYears(-age)) { age--; }
                if (age < 0) { age = 0; }
            }
            return age;
        }

        /// <summary>
        /// A null list is replaced with an empty one before returning, so even this read can change
        /// the object. Only the first identifier match, ignoring case, is returned.
        /// </summary>
        public string careData_get(string identifier) {
            if (this.careData == null) {
                this.careData = new List<formField>();
                return string.Empty;
            } else {
                foreach (var _data in this.careData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        return _data.value;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the value onto the first identifier match, ignoring case, and stops, so a later
        /// duplicate with the same identifier keeps its old value. With no match, a new pair is
        /// appended using the identifier exactly as given.
        /// </summary>
        public void careData_insertUpdate(string identifier, string value) {
            if (this.careData == null) {
                this.careData = new List<formField>();
                this.careData.Add(new formField {
                    identifier = identifier,
                    value = value
                });
            } else {
                var _existingRecord = false;
                foreach (var _data in this.careData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        _existingRecord = true;
                        _data.value = value;
                        break;
                    }
                }
                if (!_existingRecord) {
                    this.careData.Add(new formField {
                        identifier = identifier,
                        value = value
                    });
                }
            }
        }

    }
    
    /// <summary>
    /// Every property starts null, including insuranceData, which the two helper methods create
    /// when they need it.
    /// </summary>
    public class insuranceCoverage {

        public string insuranceName { get; set; }

        public personName subscriberName { get; set; }
        
        public string policyNumber { get; set; }
        
        public string policyName { get; set; }
        
        public string groupNumber { get; set; }
        
        public string groupName { get; set; }

        public List<formField> insuranceData { get; set; }
        public location insuranceLocation { get; set; }

        public insuranceCoverage() {
        }
        
        /// <summary>
        /// Same lookup rules as careData_get in patientData, applied to insuranceData.
        /// </summary>
        public string insuranceData_get(string identifier) {
            if (this.insuranceData == null) {
                this.insuranceData = new List<formField>();
                return string.Empty;
            } else {
                foreach (var _data in this.insuranceData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        return _data.value;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same insert-or-update rules as careData_insertUpdate: the first match is updated,
        /// otherwise a pair is appended.
        /// </summary>
        public void insuranceData_insertUpdate(string identifier, string value) {
            if (this.insuranceData == null) {
                this.insuranceData = new List<formField>();
                this.insuranceData.Add(new formField {
                    identifier = identifier,
                    value = value
                });
            } else {
                var _existingRecord = false;
                foreach (var _data in this.insuranceData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        _existingRecord = true;
                        _data.value = value;
                        break;
                    }
                }
                if (!_existingRecord) {
                    this.insuranceData.Add(new formField {
                        identifier = identifier,
                        value = value
                    });
                }
            }
        }
    }

    /// <summary>
    /// Every property starts null; employerData is created by the helper methods when they need it.
    /// </summary>
    public class employmentData {

        public string jobTitle { get; set; }

        public string jobDescription { get; set; }

        public string employerName { get; set; }
        
        public List<formField> employerData { get; set; }

        public location employerLocation { get; set; }

        public location worksiteLocation { get; set; }

        public employmentData() {
        }

        /// <summary>
        /// Same lookup and null handling as the other formField getters, applied to employerData.
        /// </summary>
        public string employerData_get(string identifier) {
            if (this.employerData == null) {
                this.employerData = new List<formField>();
                return string.Empty;
            } else {
                foreach (var _data in this.employerData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        return _data.value;
                    }
                }
                return string.Empty;
            }
        }

        public void employerData_insertUpdate(string identifier, string value) {
            if (this.employerData == null) {
                this.employerData = new List<formField>();
                this.employerData.Add(new formField {
                    identifier = identifier,
                    value = value
                });
            } else {
                var _existingRecord = false;
                foreach (var _data in this.employerData) {
                    if (_data.identifier.ToLower() == identifier.ToLower()) {
                        _existingRecord = true;
                        _data.value = value;
                        break;
                    }
                }
                if (!_existingRecord) {
                    this.employerData.Add(new formField {
                        identifier = identifier,
                        value = value
                    });
                }
            }
        }
        
    }
}
