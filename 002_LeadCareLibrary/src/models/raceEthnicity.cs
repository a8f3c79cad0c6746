using System;
using System.Collections.Generic;

namespace models
{
    /// <summary>
    /// Race, national origin, Hispanic status, ethnicity and language answers. Extra values are
    /// kept by identifier in raceEthnicityData.
    /// </summary>
    public class raceEthnicity
    {
        // vvv public properties vvv
        public string race { get; set; } // value is a delimited list of integer IDs corresponding to the governing table listing
        public string raceOther { get; set; }
        public string nationalOrigin { get; set; } // value is a delimited list of integer IDs corresponding to the governing table listing
        public string nationalOriginOther { get; set; }
        public string isHispanic { get; set; } // value is either 0 for false or 1 for true as in into a Boolean type correlated field such as she_was_born_hispanic
        public string ethnicity { get; set; } // value is a delimited list of integer IDs corresponding to the governing table listing
        public string ethnicityOther { get; set; }
        public string language { get; set; } // value is an integer ID referring to the language field in the governing table
        public string languageOther { get; set; }
        public List<formField> raceEthnicityData { get; set; }
        // ^^^ public properties ^^^


        // vvv constructors vvv
        public raceEthnicity() { return; }
        // ^^^ constructors ^^^

        public string raceEthnicityData_get(string identifier)
        {

            // A null list is created here so that later inserts have somewhere to go. Nothing can
            // match yet, so the result is empty.
            if (raceEthnicityData == null)
            {
                raceEthnicityData = new List<formField>();
                return String.Empty;
            }
            foreach (formField f in raceEthnicityData)
            {
                // Identifiers match without regard to case. A null identifier, passed in or
                // stored, throws here.
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    return f.value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Sets the value of the first entry whose identifier matches without regard to case, or
        /// else appends a new entry. A stored identifier keeps the casing it had when first
        /// inserted.
        /// </summary>
        public void raceEthnicityData_insertUpdate(string identifier, string value)
        {
            if (raceEthnicityData == null)
            {
                raceEthnicityData = new List<formField>();
                raceEthnicityData.Add(new formField { identifier = identifier, value = value });
                return;
            }
            bool existingRecord = false;
            foreach (formField f in raceEthnicityData)
            {
                if (f.identifier.ToLower() == identifier.ToLower())
                {
                    existingRecord = true;
                    f.value = value;
                    break;
                }
            }
            if (!existingRecord)
            {
                raceEthnicityData.Add(new formField { identifier = identifier, value = value });
            }
        }
    }
}
