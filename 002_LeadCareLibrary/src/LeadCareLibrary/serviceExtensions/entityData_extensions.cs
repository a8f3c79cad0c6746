/*
 * Converts appUser and physicianFacility objects to and from flat lists of formField name/value
 * pairs, and looks values up in such lists. Each getFlatFileFormFields method walks the object's
 * nested name, phone, fax, identifier, facility and free-form data parts and emits one entry per
 * value, named as a prefix plus a field key. Each setValue_byIdentifier overload splits such a
 * name at its underscores, lowercases it, creates any missing nested object and writes the value
 * into the matching member. Every key a getter emits lowercases to a label its matching setter
 * handles, so a list can be replayed field by field when the prefix is a single token such as the
 * defaults. Both getters and setters log exceptions instead of throwing them.
 */
using DorveDor;
using System;
using System.Collections.Generic;
using models;

namespace DorveDor
{
  /// <summary>
  /// Extension methods on formField lists, appUser and physicianFacility. The key strings in each
  /// getter and the switch labels in the matching setter must be changed together, or replayed
  /// lists will silently drop values.
  /// </summary>
  public static class entityData_extensions
  {
    /// <summary>
    /// Finds the first entry whose identifier matches ignoring case and returns its value passed
    /// through ParseToString(true). When nothing matches, it returns String.Empty rather than null,
    /// so callers cannot tell a missing field from an empty one.
    /// </summary>
    public static string getValue_byIdentifier(this List<formField> _formFields, string identifier)
    {
      // Both sides are lowercased, so "appUser_FirstName" matches an entry stored as
      // "appuser_firstname". Find stops at the first match, so with duplicate identifiers the
      // earlier entry wins.
      formField varFormVal = _formFields.Find(x => x.identifier.ToLower() == identifier.ToLower());
      if (varFormVal != null) { return varFormVal.value.ParseToString(true); }
      else { return String.Empty; }
    }

    /// <summary>
    /// Builds the flat list for an appUser. Each name, phone and fax member is added only when it
    /// is non-null, so absent values produce no entry rather than an empty one. A null user yields
    /// an empty list.
    /// </summary>
    public static List<formField> getFlatFileFormFields(this appUser _appUser, string _formPrefix)
    {
      List<formField> output = new List<formField>();

      // A null, empty or whitespace prefix falls back to "appUser_". With that prefix, a first
      // name of "X" becomes the pair ("appUser_firstName", "X").
      if (String.IsNullOrWhiteSpace(_formPrefix)) { _formPrefix = "appUser_"; }

      // The try covers the whole walk. On any exception, the partial list is discarded and
      // replaced with an empty one, and the failure is logged, so callers receive either every
      // field or none.
      if (_appUser != null) try
        {
          // The id is added without a null check, so every non-null user yields at least this one
          // entry, unlike the physicianFacility version.
          output.Add(new formField(_formPrefix + "id", _appUser.id));

          // Nested parts are checked level by level, so a person with no phone or fax still
          // contributes its name, title and email.
          if (_appUser.person != null)
          {
            if (_appUser.person.name != null)
            {
              if (_appUser.person.name.fullName != null) { output.Add(new formField(_formPrefix + "fullName", _appUser.person.name.fullName)); }
              if (_appUser.person.name.prefix != null) { output.Add(new formField(_formPrefix + "namePrefix", _appUser.person.name.prefix)); }
              if (_appUser.person.name.first != null) { output.Add(new formField(_formPrefix + "firstName", _appUser.person.name.first)); }
              if (_appUser.person.name.middle != null) { output.Add(new formField(_formPrefix + "middleName", _appUser.person.name.middle)); }
              if (_appUser.person.name.middleInitial != null) { output.Add(new formField(_formPrefix + "middleInit", _appUser.person.name.middleInitial)); }
              if (_appUser.person.name.last != null) { output.Add(new formField(_formPrefix + "lastName", _appUser.person.name.last)); }
              if (_appUser.person.name.suffix != null) { output.Add(new formField(_formPrefix + "nameSuffix", _appUser.person.name.suffix)); }
            }
            if (_appUser.person.title != null) { output.Add(new formField(_formPrefix + "title", _appUser.person.title)); }

            if (_appUser.person.phone != null)
            {
              // Phone keys here carry no "person" or "location" qualifier. The appUser setter
              // matches these short forms, such as "phoneareacode".
              if (_appUser.person.phone.dialPrefix != null) { output.Add(new formField(_formPrefix + "phonePrefix", _appUser.person.phone.dialPrefix)); }
              if (_appUser.person.phone.areaCode != null) { output.Add(new formField(_formPrefix + "phoneAreaCode", _appUser.person.phone.areaCode)); }
              if (_appUser.person.phone.localNumber != null) { output.Add(new formField(_formPrefix + "phoneNumber", _appUser.person.phone.localNumber)); }
              if (_appUser.person.phone.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "phoneWithAreaCode", _appUser.person.phone.phoneWithAreaCode)); }
              if (_appUser.person.phone.extension != null) { output.Add(new formField(_formPrefix + "phoneExtension", _appUser.person.phone.extension)); }
              if (_appUser.person.phone.notes != null) { output.Add(new formField(_formPrefix + "phoneNotes", _appUser.person.phone.notes)); }
            }

            if (_appUser.person.fax != null)
            {
              if (_appUser.person.fax.dialPrefix != null) { output.Add(new formField(_formPrefix + "faxPrefix", _appUser.person.fax.dialPrefix)); }
              if (_appUser.person.fax.areaCode != null) { output.Add(new formField(_formPrefix + "faxAreaCode", _appUser.person.fax.areaCode)); }
              if (_appUser.person.fax.localNumber != null) { output.Add(new formField(_formPrefix + "faxNumber", _appUser.person.fax.localNumber)); }
              if (_appUser.person.fax.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "faxWithAreaCode", _appUser.person.fax.phoneWithAreaCode)); }
              if (_appUser.person.fax.extension != null) { output.Add(new formField(_formPrefix + "faxExtension", _appUser.person.fax.extension)); }
              if (_appUser.person.fax.notes != null) { output.Add(new formField(_formPrefix + "faxNotes", _appUser.person.fax.notes)); }
            }

            if (_appUser.person.email != null) { output.Add(new formField(_formPrefix + "email", _appUser.person.email)); }
          }

          // Free-form entries are re-keyed as prefix + "data_" + identifier, so the setter can
          // route them back through its data branch. Entries whose identifier or value is null or
          // whitespace are skipped. For example, the entry ("color", "red") becomes
          // ("appUser_data_color", "red").
          if (_appUser.userData != null) { foreach (formField aFormField in _appUser.userData) if (!String.IsNullOrWhiteSpace(aFormField.identifier) && !String.IsNullOrWhiteSpace(aFormField.value)) { output.Add(new formField(_formPrefix + "data_" + aFormField.identifier, aFormField.value)); } }
        }
        catch (Exception ex) { output = new List<formField>(); logging.log_exception("entityData_extensions.getFlatFileFormFields() : Failure to parse appUser object.", ex); }

      return output;
    }

    /// <summary>
    /// Writes one value into an appUser from a flat key such as "appUser_lastName" or
    /// "appUser_data_color". Matching is case-insensitive, because the key is lowercased first.
    /// Keys that match no field are ignored. Any exception, including one from an empty key, is
    /// logged and leaves the object unchanged.
    /// </summary>
    public static void setValue_byIdentifier(this appUser _appUser, string identifier, string stringValue)
    {
      try
      {
        // Everything after this point compares against lowercase labels. Free-form data keys
        // therefore reach userData_insertUpdate in lowercase even if they were emitted with
        // capitals.
        identifier = identifier.ToLower().ParseToString(true);
        string objectPrefix = String.Empty;
        string objectCategory = String.Empty;
        string objectColumn = String.Empty;

        // Empty segments are dropped, so doubled underscores do not shift the tokens. An empty
        // identifier produces an empty array, and indexing [0] throws into the catch below.
        string[] splitArray = identifier.ToLower().Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        objectPrefix = splitArray[0] + "_";

        // Three or more tokens mean a category sits between the prefix and the column. For
        // "appuser_data_my_key", the tokens are [appuser, data, my, key], the category is
        // "appuser_data_" and the column is "my_key", so data keys may themselves contain
        // underscores. With two tokens, as in "appuser_email", only the prefix is removed, leaving
        // "email".
        if (splitArray.Length > 2)
        {
          objectCategory = objectPrefix + splitArray[1] + "_";
          objectColumn = identifier.Replace(objectCategory, "");
        }
        else { objectColumn = identifier.Replace(objectPrefix, ""); }

        // Only the second token is tested for "data". A prefix that contains its own underscore
        // therefore pushes "data" to the third token, and the key then falls through to the field
        // switch.
        if (objectCategory.EndsWith("_data_")) { _appUser.userData_insertUpdate(objectColumn, stringValue); return; }

        // The name, phone and fax objects are created on demand before the switch so its
        // assignments have somewhere to write. Columns outside these lists never create them.
        if (objectColumn == "fullname"
            || objectColumn == "nameprefix"
            || objectColumn == "firstname"
            || objectColumn == "middlename"
            || objectColumn == "middleinit"
            || objectColumn == "lastname"
            || objectColumn == "namesuffix") { if (_appUser.person.name == null) { _appUser.person.name = new personName(); } }

        if (objectColumn == "phoneprefix"
        || objectColumn == "phoneareacode"
        || objectColumn == "phonenumber"
        || objectColumn == "phonewithareacode"
        || objectColumn == "phoneextension"
        || objectColumn == "phonenotes") { if (_appUser.person.phone == null) { _appUser.person.phone = new phoneNumber(); } }

        if (objectColumn == "faxprefix"
        || objectColumn == "faxareacode"
        || objectColumn == "faxnumber"
        || objectColumn == "faxwithareacode"
        || objectColumn == "faxextension"
        || objectColumn == "faxnotes") { if (_appUser.person.fax == null) { _appUser.person.fax = new phoneNumber(); } }

        // Labels are the lowercased forms of the keys getFlatFileFormFields(appUser) emits, minus
        // the prefix.
        switch (objectColumn)
        {
          case "id": _appUser.id = stringValue; break;
          case "fullname": _appUser.person.name.fullName = stringValue; break;
          case "nameprefix": _appUser.person.name.prefix = stringValue; break;
          case "firstname": _appUser.person.name.first = stringValue; break;
          case "middlename": _appUser.person.name.middle = stringValue; break;
          case "middleinit": _appUser.person.name.middleInitial = stringValue; break;
          case "lastname": _appUser.person.name.last = stringValue; break;
          case "namesuffix": _appUser.person.name.suffix = stringValue; break;
          case "title": _appUser.person.title = stringValue; break;

          case "phoneprefix": _appUser.person.phone.dialPrefix = stringValue; break;
          case "phoneareacode": _appUser.person.phone.areaCode = stringValue; break;
          case "phonenumber": _appUser.person.phone.localNumber = stringValue; break;
          case "phonewithareacode": _appUser.person.phone.phoneWithAreaCode = stringValue; break;
          case "phoneextension": _appUser.person.phone.extension = stringValue; break;
          case "phonenotes": _appUser.person.phone.notes = stringValue; break;

          case "faxprefix": _appUser.person.fax.dialPrefix = stringValue; break;
          case "faxareacode": _appUser.person.fax.areaCode = stringValue; break;
          case "faxnumber": _appUser.person.fax.localNumber = stringValue; break;
          case "faxwithareacode": _appUser.person.fax.phoneWithAreaCode = stringValue; break;
          case "faxextension": _appUser.person.fax.extension = stringValue; break;
          case "faxnotes": _appUser.person.fax.notes = stringValue; break;

          case "email": _appUser.person.email = stringValue; break;
        }
      }
      catch (Exception ex) { DorveDor.logging.log_exception("entityData_extensions.setValue_byIdentifier() : Failure to update appUser object.", ex); }
    }

    /// <summary>
    /// Writes one value into a physicianFacility from a flat key. It uses the same
    /// prefix/category/column split as the appUser overload, but recognises two categories: "ident"
    /// for identifiers and "data" for free-form fields. Before the final switch, it creates
    /// whichever nested person, name, phone, fax, facility or identifiers object the column needs.
    /// </summary>
    public static void setValue_byIdentifier(this physicianFacility _physFac, string identifier, string stringValue)
    {
      try
      {
        identifier = identifier.ToLower().ParseToString(true);
        bool nameFound = false;
        string objectPrefix = String.Empty;
        string objectCategory = String.Empty;
        string objectColumn = String.Empty;

        // For "physfac_ident_npi", the tokens are [physfac, ident, npi], the category is
        // "physfac_ident_" and the column is "npi". For "physfac_city", the column is "city".
        string[] splitArray = identifier.ToLower().Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        objectPrefix = splitArray[0] + "_";

        if (splitArray.Length > 2)
        {
          objectCategory = objectPrefix + splitArray[1] + "_";
          objectColumn = identifier.Replace(objectCategory, "");
        }
        else { objectColumn = identifier.Replace(objectPrefix, ""); }

        // Identifier keys are handled entirely here and return early, so they never reach the
        // person or facility branches below. The identifiers object is created even when the
        // column matches none of the cases.
        if (objectCategory.EndsWith("_ident_"))
        {
          if (_physFac.identifiers == null) { _physFac.identifiers = new commonIdentifiers(); }

          switch (objectColumn)
          {
            case "licensenumber": _physFac.identifiers.licenseNumber = stringValue; break;
            case "providerid": _physFac.identifiers.providerId = stringValue; break;
            // The emitted key "ident_stateId" maps to the otherStateId member, not to a member
            // named stateId.
            case "stateid": _physFac.identifiers.otherStateId = stringValue; break;
            case "clia": _physFac.identifiers.CLIA = stringValue; break;
            case "npi": _physFac.identifiers.NPI = stringValue; break;
          }

          return;
        }
        // The list is created before the insert/update call so a facility with no free-form data
        // yet can still receive one.
        if (objectCategory.EndsWith("_data_"))
        {
          if (_physFac.facilityData == null) { _physFac.facilityData = new List<formField>(); }

          _physFac.facilityData_insertUpdate(objectColumn, stringValue);

          return;
        }

        // An empty column also lands here. That happens for a key that is only the prefix, such as
        // "physfac_", which creates an empty person and name but assigns nothing, since the switch
        // has no empty label.
        if (objectColumn == "fullname"
            || objectColumn == "nameprefix"
            || objectColumn == "firstname"
            || objectColumn == "middlename"
            || objectColumn == "middleinit"
            || objectColumn == "lastname"
            || objectColumn == "namesuffix"
            || objectColumn == "")
        {
          if (_physFac.person == null) { _physFac.person = new contact(); }
          if (_physFac.person.name == null) { _physFac.person.name = new personName(); }
          nameFound = true;
        }

        // The nameFound flag makes at most one creation branch run and tells the fallback below
        // whether any branch matched. Person phone and fax columns carry a "person" qualifier,
        // unlike the appUser keys.
        if (nameFound == false
        && (objectColumn == "personphoneprefix"
        || objectColumn == "personphoneareacode"
        || objectColumn == "personphonenumber"
        || objectColumn == "personphonewithareacode"
        || objectColumn == "personphoneextension"
        || objectColumn == "personphonenotes"))
        {
          if (_physFac.person == null) { _physFac.person = new contact(); }
          if (_physFac.person.phone == null) { _physFac.person.phone = new phoneNumber(); }
          nameFound = true;
        }

        if (nameFound == false
        && (objectColumn == "personfaxprefix"
        || objectColumn == "personfaxareacode"
        || objectColumn == "personfaxnumber"
        || objectColumn == "personfaxwithareacode"
        || objectColumn == "personfaxextension"
        || objectColumn == "personfaxnotes"))
        {
          if (_physFac.person == null) { _physFac.person = new contact(); }
          if (_physFac.person.fax == null) { _physFac.person.fax = new phoneNumber(); }
          nameFound = true;
        }

        // Location phone and fax live under facility, not person, so these branches create a
        // location object first.
        if (nameFound == false
        && (objectColumn == "locationphoneprefix"
        || objectColumn == "locationphoneareacode"
        || objectColumn == "locationphonenumber"
        || objectColumn == "locationphonewithareacode"
        || objectColumn == "locationphoneextension"
        || objectColumn == "locationphonenotes"))
        {
          if (_physFac.facility == null) { _physFac.facility = new location(); }
          if (_physFac.facility.locationPhone == null) { _physFac.facility.locationPhone = new phoneNumber(); }
          nameFound = true;
        }

        if (nameFound == false
        && (objectColumn == "locationfaxprefix"
        || objectColumn == "locationfaxareacode"
        || objectColumn == "locationfaxnumber"
        || objectColumn == "locationfaxwithareacode"
        || objectColumn == "locationfaxextension"
        || objectColumn == "locationfaxnotes"))
        {
          if (_physFac.facility == null) { _physFac.facility = new location(); }
          if (_physFac.facility.locationFax == null) { _physFac.facility.locationFax = new phoneNumber(); }
          nameFound = true;
        }

        // When no specific branch matched, email and title need a person, and everything else is
        // assumed to be a facility field. Because "id" and unknown columns also take the else
        // path, they create an empty facility location when none exists.
        if (nameFound == false)
        {
          if (objectColumn == "email" || objectColumn == "title") { if (_physFac.person == null) { _physFac.person = new contact(); } }
          else { if (_physFac.facility == null) { _physFac.facility = new location(); } }
        }

        // Every case relies on the creation steps above having run for its column, so a label
        // added here also needs its column added to the matching creation list or fallback.
        switch (objectColumn)
        {
          case "id": _physFac.id = stringValue; break;
          case "fullname": _physFac.person.name.fullName = stringValue; break;
          case "nameprefix": _physFac.person.name.prefix = stringValue; break;
          case "firstname": _physFac.person.name.first = stringValue; break;
          case "middlename": _physFac.person.name.middle = stringValue; break;
          case "middleinit": _physFac.person.name.middleInitial = stringValue; break;
          case "lastname": _physFac.person.name.last = stringValue; break;
          case "namesuffix": _physFac.person.name.suffix = stringValue; break;

          case "personphoneprefix": _physFac.person.phone.dialPrefix = stringValue; break;
          case "personphoneareacode": _physFac.person.phone.areaCode = stringValue; break;
          case "personphonenumber": _physFac.person.phone.localNumber = stringValue; break;
          case "personphonewithareacode": _physFac.person.phone.phoneWithAreaCode = stringValue; break;
          case "personphoneextension": _physFac.person.phone.extension = stringValue; break;
          case "personphonenotes": _physFac.person.phone.notes = stringValue; break;

          case "personfaxprefix": _physFac.person.fax.dialPrefix = stringValue; break;
          case "personfaxareacode": _physFac.person.fax.areaCode = stringValue; break;
          case "personfaxnumber": _physFac.person.fax.localNumber = stringValue; break;
          case "personfaxwithareacode": _physFac.person.fax.phoneWithAreaCode = stringValue; break;
          case "personfaxextension": _physFac.person.fax.extension = stringValue; break;
          case "personfaxnotes": _physFac.person.fax.notes = stringValue; break;

          case "email": _physFac.person.email = stringValue; break;
          case "title": _physFac.person.title = stringValue; break;

          // Facility keys use "facility" or "location" names that map onto differently named
          // location members, such as facilityName to locationName.
          case "facilityname": _physFac.facility.locationName = stringValue; break;

          case "locationphoneprefix": _physFac.facility.locationPhone.dialPrefix = stringValue; break;
          case "locationphoneareacode": _physFac.facility.locationPhone.areaCode = stringValue; break;
          case "locationphonenumber": _physFac.facility.locationPhone.localNumber = stringValue; break;
          case "locationphonewithareacode": _physFac.facility.locationPhone.phoneWithAreaCode = stringValue; break;
          case "locationphoneextension": _physFac.facility.locationPhone.extension = stringValue; break;
          case "locationphonenotes": _physFac.facility.locationPhone.notes = stringValue; break;

          case "locationfaxprefix": _physFac.facility.locationFax.dialPrefix = stringValue; break;
          case "locationfaxareacode": _physFac.facility.locationFax.areaCode = stringValue; break;
          case "locationfaxnumber": _physFac.facility.locationFax.localNumber = stringValue; break;
          case "locationfaxwithareacode": _physFac.facility.locationFax.phoneWithAreaCode = stringValue; break;
          case "locationfaxextension": _physFac.facility.locationFax.extension = stringValue; break;
          case "locationfaxnotes": _physFac.facility.locationFax.notes = stringValue; break;

          case "facilityemail": _physFac.facility.locationEmail = stringValue; break;
          case "facilitycontact": _physFac.facility.locationContact = stringValue; break;

          case "address1": _physFac.facility.address1 = stringValue; break;
          case "address2": _physFac.facility.address2 = stringValue; break;
          case "address3": _physFac.facility.address3 = stringValue; break;
          // The emitted key "aptNumber" is stored in the unit member.
          case "aptnumber": _physFac.facility.unit = stringValue; break;
          case "city": _physFac.facility.city = stringValue; break;

          case "countyname": _physFac.facility.countyName = stringValue; break;
          case "countycode": _physFac.facility.countyCode = stringValue; break;

          case "statename": _physFac.facility.stateName = stringValue; break;
          case "stateabbr": _physFac.facility.stateAbbr = stringValue; break;
          case "statecode": _physFac.facility.stateCode = stringValue; break;

          case "zipcode": _physFac.facility.zipcode = stringValue; break;
          case "zip4": _physFac.facility.zip4 = stringValue; break;
          case "zipplus4": _physFac.facility.zipPlus4 = stringValue; break;

          case "countryname": _physFac.facility.countryName = stringValue; break;
          case "countryiso2": _physFac.facility.countryISO2 = stringValue; break;
          case "countryiso3": _physFac.facility.countryISO3 = stringValue; break;
        }
      }
      catch (Exception ex) { DorveDor.logging.log_exception("entityData_extensions.setValue_byIdentifier() : Failure to update physicianFacility object.", ex); }
    }

    /// <summary>
    /// Builds the flat list for a physicianFacility, using a default "physFac_" prefix. Entries
    /// appear in a fixed order: id, identifiers, free-form data, person, then facility. Null
    /// members and null parts produce no entry. A null object yields an empty list, and any
    /// exception during the walk yields an empty list after logging.
    /// </summary>
    public static List<formField> getFlatFileFormFields(this physicianFacility _physFac, string _formPrefix)
    {
      List<formField> output = new List<formField>();

      if (String.IsNullOrWhiteSpace(_formPrefix)) { _formPrefix = "physFac_"; }

      // The try wraps only this if statement, so for a null object the method skips straight to
      // returning the empty list.
      if (_physFac != null) try
        {
          #region Basic Physician Facility Fields

          // Unlike the appUser version, the id is added only when present.
          if (_physFac.id != null) { output.Add(new formField(_formPrefix + "id", _physFac.id)); }

          #endregion
          #region Identifier Section

          // Identifier keys get an extra "ident_" segment, giving three underscore tokens, so the
          // setter's category check sends them to the identifiers object. For example,
          // "physFac_ident_NPI" round-trips to the npi case.
          if (_physFac.identifiers != null)
          {
            if (_physFac.identifiers.licenseNumber != null) { output.Add(new formField(_formPrefix + "ident_licenseNumber", _physFac.identifiers.licenseNumber)); }
            if (_physFac.identifiers.providerId != null) { output.Add(new formField(_formPrefix + "ident_providerId", _physFac.identifiers.providerId)); }
            if (_physFac.identifiers.otherStateId != null) { output.Add(new formField(_formPrefix + "ident_stateId", _physFac.identifiers.otherStateId)); }
            if (_physFac.identifiers.CLIA != null) { output.Add(new formField(_formPrefix + "ident_CLIA", _physFac.identifiers.CLIA)); }
            if (_physFac.identifiers.NPI != null) { output.Add(new formField(_formPrefix + "ident_NPI", _physFac.identifiers.NPI)); }
          }

          // Free-form entries with a blank identifier or value are skipped, and the rest are
          // re-keyed under "data_" so they return through the setter's data branch.
          if (_physFac.facilityData != null) { foreach (formField aFormField in _physFac.facilityData) if (!String.IsNullOrWhiteSpace(aFormField.identifier) && !String.IsNullOrWhiteSpace(aFormField.value)) { output.Add(new formField(_formPrefix + "data_" + aFormField.identifier, aFormField.value)); } }

          #endregion
          #region Person Section

          // Person keys mostly share their short names with the appUser getter, but phone and fax
          // keys carry a "person" prefix to keep them apart from the location phone and fax.
          if (_physFac.person != null)
          {
            if (_physFac.person.name != null)
            {
              if (_physFac.person.name.fullName != null) { output.Add(new formField(_formPrefix + "fullName", _physFac.person.name.fullName)); }
              if (_physFac.person.name.prefix != null) { output.Add(new formField(_formPrefix + "namePrefix", _physFac.person.name.prefix)); }
              if (_physFac.person.name.first != null) { output.Add(new formField(_formPrefix + "firstName", _physFac.person.name.first)); }
              if (_physFac.person.name.middle != null) { output.Add(new formField(_formPrefix + "middleName", _physFac.person.name.middle)); }
              if (_physFac.person.name.middleInitial != null) { output.Add(new formField(_formPrefix + "middleInit", _physFac.person.name.middleInitial)); }
              if (_physFac.person.name.last != null) { output.Add(new formField(_formPrefix + "lastName", _physFac.person.name.last)); }
              if (_physFac.person.name.suffix != null) { output.Add(new formField(_formPrefix + "nameSuffix", _physFac.person.name.suffix)); }
            }
            if (_physFac.person.title != null) { output.Add(new formField(_formPrefix + "title", _physFac.person.title)); }

            if (_physFac.person.phone != null)
            {
              // These keys lowercase to "personphoneprefix" and similar, matching the setter's
              // person phone labels.
              if (_physFac.person.phone.dialPrefix != null) { output.Add(new formField(_formPrefix + "personPhonePrefix", _physFac.person.phone.dialPrefix)); }
              if (_physFac.person.phone.areaCode != null) { output.Add(new formField(_formPrefix + "personPhoneAreaCode", _physFac.person.phone.areaCode)); }
              if (_physFac.person.phone.localNumber != null) { output.Add(new formField(_formPrefix + "personPhoneNumber", _physFac.person.phone.localNumber)); }
              if (_physFac.person.phone.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "personPhoneWithAreaCode", _physFac.person.phone.phoneWithAreaCode)); }
              if (_physFac.person.phone.extension != null) { output.Add(new formField(_formPrefix + "personPhoneExtension", _physFac.person.phone.extension)); }
              if (_physFac.person.phone.notes != null) { output.Add(new formField(_formPrefix + "personPhoneNotes", _physFac.person.phone.notes)); }
            }

            if (_physFac.person.fax != null)
            {
              if (_physFac.person.fax.dialPrefix != null) { output.Add(new formField(_formPrefix + "personFaxPrefix", _physFac.person.fax.dialPrefix)); }
              if (_physFac.person.fax.areaCode != null) { output.Add(new formField(_formPrefix + "personFaxAreaCode", _physFac.person.fax.areaCode)); }
              if (_physFac.person.fax.localNumber != null) { output.Add(new formField(_formPrefix + "personFaxNumber", _physFac.person.fax.localNumber)); }
              if (_physFac.person.fax.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "personFaxWithAreaCode", _physFac.person.fax.phoneWithAreaCode)); }
              if (_physFac.person.fax.extension != null) { output.Add(new formField(_formPrefix + "personFaxExtension", _physFac.person.fax.extension)); }
              if (_physFac.person.fax.notes != null) { output.Add(new formField(_formPrefix + "personFaxNotes", _physFac.person.fax.notes)); }
            }

            if (_physFac.person.email != null) { output.Add(new formField(_formPrefix + "email", _physFac.person.email)); }
          }

          #endregion
          #region Facility Section

          // Location fields are flattened without any category segment. The setter's fallback
          // therefore has to create the facility object for them.
          if (_physFac.facility != null)
          {
            if (_physFac.facility.locationName != null) { output.Add(new formField(_formPrefix + "facilityName", _physFac.facility.locationName)); }

            if (_physFac.facility.locationPhone != null)
            {
              if (_physFac.facility.locationPhone.dialPrefix != null) { output.Add(new formField(_formPrefix + "locationPhonePrefix", _physFac.facility.locationPhone.dialPrefix)); }
              if (_physFac.facility.locationPhone.areaCode != null) { output.Add(new formField(_formPrefix + "locationPhoneAreaCode", _physFac.facility.locationPhone.areaCode)); }
              if (_physFac.facility.locationPhone.localNumber != null) { output.Add(new formField(_formPrefix + "locationPhoneNumber", _physFac.facility.locationPhone.localNumber)); }
              if (_physFac.facility.locationPhone.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "locationPhoneWithAreaCode", _physFac.facility.locationPhone.phoneWithAreaCode)); }
              if (_physFac.facility.locationPhone.extension != null) { output.Add(new formField(_formPrefix + "locationPhoneExtension", _physFac.facility.locationPhone.extension)); }
              if (_physFac.facility.locationPhone.notes != null) { output.Add(new formField(_formPrefix + "locationPhoneNotes", _physFac.facility.locationPhone.notes)); }
            }

            if (_physFac.facility.locationFax != null)
            {
              if (_physFac.facility.locationFax.dialPrefix != null) { output.Add(new formField(_formPrefix + "locationFaxPrefix", _physFac.facility.locationFax.dialPrefix)); }
              if (_physFac.facility.locationFax.areaCode != null) { output.Add(new formField(_formPrefix + "locationFaxAreaCode", _physFac.facility.locationFax.areaCode)); }
              if (_physFac.facility.locationFax.localNumber != null) { output.Add(new formField(_formPrefix + "locationFaxNumber", _physFac.facility.locationFax.localNumber)); }
              if (_physFac.facility.locationFax.phoneWithAreaCode != null) { output.Add(new formField(_formPrefix + "locationFaxWithAreaCode", _physFac.facility.locationFax.phoneWithAreaCode)); }
              if (_physFac.facility.locationFax.extension != null) { output.Add(new formField(_formPrefix + "locationFaxExtension", _physFac.facility.locationFax.extension)); }
              if (_physFac.facility.locationFax.notes != null) { output.Add(new formField(_formPrefix + "locationFaxNotes", _physFac.facility.locationFax.notes)); }
            }

            if (_physFac.facility.locationEmail != null) { output.Add(new formField(_formPrefix + "facilityEmail", _physFac.facility.locationEmail)); }
            if (_physFac.facility.locationContact != null) { output.Add(new formField(_formPrefix + "facilityContact", _physFac.facility.locationContact)); }

            if (_physFac.facility.address1 != null) { output.Add(new formField(_formPrefix + "address1", _physFac.facility.address1)); }
            if (_physFac.facility.address2 != null) { output.Add(new formField(_formPrefix + "address2", _physFac.facility.address2)); }
            if (_physFac.facility.address3 != null) { output.Add(new formField(_formPrefix + "address3", _physFac.facility.address3)); }
            // The unit member is emitted as "aptNumber", matching the setter's "aptnumber" label.
            if (_physFac.facility.unit != null) { output.Add(new formField(_formPrefix + "aptNumber", _physFac.facility.unit)); }
            if (_physFac.facility.city != null) { output.Add(new formField(_formPrefix + "city", _physFac.facility.city)); }

            if (_physFac.facility.countyName != null) { output.Add(new formField(_formPrefix + "countyName", _physFac.facility.countyName)); }
            if (_physFac.facility.countyCode != null) { output.Add(new formField(_formPrefix + "countyCode", _physFac.facility.countyCode)); }

            if (_physFac.facility.stateName != null) { output.Add(new formField(_formPrefix + "stateName", _physFac.facility.stateName)); }
            if (_physFac.facility.stateAbbr != null) { output.Add(new formField(_formPrefix + "stateAbbr", _physFac.facility.stateAbbr)); }
            if (_physFac.facility.stateCode != null) { output.Add(new formField(_formPrefix + "stateCode", _physFac.facility.stateCode)); }

            if (_physFac.facility.zipcode != null) { output.Add(new formField(_formPrefix + "zipcode", _physFac.facility.zipcode)); }
            if (_physFac.facility.zip4 != null) { output.Add(new formField(_formPrefix + "zip4", _physFac.facility.zip4)); }
            if (_physFac.facility.zipPlus4 != null) { output.Add(new formField(_formPrefix + "zipPlus4", _physFac.facility.zipPlus4)); }

            if (_physFac.facility.countryName != null) { output.Add(new formField(_formPrefix + "countryName", _physFac.facility.countryName)); }
            if (_physFac.facility.countryISO2 != null) { output.Add(new formField(_formPrefix + "countryISO2", _physFac.facility.countryISO2)); }
            if (_physFac.facility.countryISO3 != null) { output.Add(new formField(_formPrefix + "countryISO3", _physFac.facility.countryISO3)); }
          }

          #endregion
        }
        catch (Exception ex) { output = new List<formField>(); DorveDor.logging.log_exception("entityData_extensions.getFlatFileFormFields() : Failure to parse physicianFacility object.", ex); }

      // The result is either the full set of present fields or, after a logged failure, an empty
      // list, never a partial one.
      return output;
    }
  }
}
