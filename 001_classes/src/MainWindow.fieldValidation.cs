/*
 * Validates and cleans the lab record form's fields against per-field rules in the session's
 * record schema, matched by comparing a control's lower-cased name with schema field identifiers.
 * formField_hasValidValue checks a control's value against length, prohibited text, numeric range
 * and decimal place rules, repairing the text in place where it can and returning false where it
 * cannot. The text-changed handler strips disallowed characters as the user types. The date
 * handlers compare a picker with related dates through isValidLabTestDate, which also sets the
 * field's border on labRecordForm. Exceptions inside each method's try block are logged rather
 * than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using static DorveDor.modelBinding;
using models;
using System.Text.RegularExpressions;

namespace DorveDor
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Returns whether the control's value passes its schema field's rules, and may rewrite the
        /// control's text along the way: prohibited strings are removed and numbers are reformatted
        /// to the decimal place limits. Each rule applies only when its limit is set and parses to
        /// more than zero. A control with no matching schema field passes. So does any control
        /// whose check throws, because the catch logs the error and returns true.
        /// </summary>
        public Boolean formField_hasValidValue(Control cntrl)
        {
            string fieldIdentifier = cntrl.Name.ToLower();
            // Tag must be non-null, because this ToString call sits outside the try block and an
            // exception here reaches the caller.
            string fieldTag = cntrl.Tag.ToString();

            try
            {
                labRecordField confgField;

                // Controls named "appuser_..." take their rules from the schema field with the
                // same suffix under "reporter_", falling back to "recorder_". For example,
                // "appuser_name" is looked up as "reporter_name", then "recorder_name". If neither
                // exists, confgField stays null and the control passes.
                if (fieldIdentifier.StartsWith("appuser_"))
                {
                    confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "reporter_"));
                    if (confgField == null)
                    {
                        confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier.Replace("appuser_", "recorder_"));
                    }
                }
                else 
                {
                    confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fieldIdentifier);
                }

                // The three lab test dates are checked against related dates on the form before
                // any schema rule. isValidLabTestDate also sets the field's border, so this call
                // has a visible effect even when the date passes.
                if (cntrl is DatePicker)
                {
                    if (fieldIdentifier == "testresult_collectiondate"
                        || fieldIdentifier == "testresult_analysisdate"
                        || fieldIdentifier == "testresult_reportingdate")
                    {
                        DatePicker dtpckrFld = (DatePicker)cntrl;
                        if (!isValidLabTestDate(dtpckrFld, fieldIdentifier))
                        {
                            return false;
                        }
                    }
                }

                if (confgField != null)
                {
                    // This test only gates entry. Each rule below repeats its own null check and
                    // also needs its limit to parse above zero, so a limit of zero or less is not
                    // enforced.
                    if (confgField.minimumLength != null
                        || !string.IsNullOrWhiteSpace(confgField.prohibitedStrings)
                        || confgField.minimumNumericValue != null 
                        || confgField.maximumNumericValue != null 
                        || confgField.minimumDecimalPlaces != null 
                        || confgField.maximumDecimalPlaces != null)
                    {

                        // A TextBox fails when it is shorter than the minimum. Controls other than
                        // TextBox and ComboBox are not length-checked.
                        if (confgField.minimumLength != null && confgField.minimumLength.Parse<int>() > 0)
                        {
                            if (cntrl is System.Windows.Controls.TextBox)
                            {
                                TextBox fldTextBox = (TextBox)cntrl;

                                if (fldTextBox.Text.Length < confgField.minimumLength)
                                {
                                    return false;
                                }
                            }
                            else if (cntrl is System.Windows.Controls.ComboBox)
                            {
                                ComboBox fldComboBox = (ComboBox)cntrl; string fldValue = fldComboBox.Text.Trim();

                                // A ComboBox fails when nothing is selected and its text is blank,
                                // when the trimmed text is shorter than the minimum, or when the
                                // text begins with "Please " or "Select ". Text of that last form
                                // therefore counts as no value.
                                if ((fldComboBox.SelectedItem == null && string.IsNullOrWhiteSpace(fldValue)) || fldValue.Length < confgField.minimumLength 
                                    || fldValue.StartsWith("Please ") || fldValue.StartsWith("Select "))
                                {
                                    return false;
                                }
                            }
                        }


                        // Prohibited strings are removed rather than rejected, so this rule never
                        // makes the method return false. Each entry of prohibitedStringsList is
                        // removed in turn. ComboBox text is re-read on each pass, so the removals
                        // accumulate. ComboBox text that is blank or starts with "Please " or
                        // "Select " is left alone.
                        if (!string.IsNullOrWhiteSpace(confgField.prohibitedStrings))
                        {
                            foreach (string prohibitedString in confgField.prohibitedStringsList)
                            {

                                if (cntrl is System.Windows.Controls.TextBox)
                                {
                                    TextBox fldTextBox = (TextBox)cntrl;
                                    // string.Replace with two strings is case-sensitive, so only
                                    // exact matches of the prohibited string are stripped.
                                    fldTextBox.Text = fldTextBox.Text.Replace(prohibitedString, "");
                                }

                                if (cntrl is System.Windows.Controls.ComboBox)
                                {
                                    ComboBox fldComboBox = (ComboBox)cntrl;
                                    string fldValue = fldComboBox.Text.Trim();

                                    if (!string.IsNullOrWhiteSpace(fldValue) 
                                        && !fldValue.StartsWith("Please ") && !fldValue.StartsWith("Select "))
                                    {
                                        fldComboBox.Text = fldValue.Replace(prohibitedString, "");
                                    }
                                }
                            }
                        }



                        // For a TextBox, text that does not parse as a double, or that parses
                        // below the minimum, fails. An empty box fails because TryParse returns
                        // false.
                        if (confgField.minimumNumericValue != null && confgField.minimumNumericValue.Parse<double>() > 0)
                        {
                            if (cntrl is System.Windows.Controls.TextBox)
                            {
                                TextBox fldTextBox = (TextBox)cntrl; bool isNumber = false; double numberValue = 0;
                                // double.TryParse uses the current culture, so the decimal and
                                // group separators it accepts depend on the machine's settings.
                                isNumber = double.TryParse(fldTextBox.Text, out numberValue);
                                if (!isNumber || numberValue < confgField.minimumNumericValue)
                                {
                                    return false;
                                }

                            }
                            else if (cntrl is System.Windows.Controls.ComboBox)
                            {
                                ComboBox fldComboBox = (ComboBox)cntrl; string fldValue = fldComboBox.Text.Trim();

                                bool isNumber = false; double numberValue = 0;
                                isNumber = double.TryParse(fldValue, out numberValue);

                                // A failed parse leaves numberValue at 0, which is below any
                                // minimum that reaches this branch, so unparseable ComboBox text
                                // fails too. For example, with minimum 5 the text "abc" gives 0 <
                                // 5.
                                if ((fldComboBox.SelectedItem == null && string.IsNullOrWhiteSpace(fldValue)) || numberValue < confgField.minimumNumericValue
                                    || fldValue.StartsWith("Please ") || fldValue.StartsWith("Select "))
                                {
                                    return false;
                                }
                            }
                        }


                        // For a TextBox the maximum check mirrors the minimum check: empty or
                        // non-numeric text fails.
                        if (confgField.maximumNumericValue != null && confgField.maximumNumericValue.Parse<double>() > 0)
                        {
                            if (cntrl is System.Windows.Controls.TextBox)
                            {
                                TextBox fldTextBox = (TextBox)cntrl; bool isNumber = false; Double numberValue = 0;
                                isNumber = double.TryParse(fldTextBox.Text, out numberValue);
                                if (!isNumber || numberValue > confgField.maximumNumericValue)
                                {
                                    return false;
                                }

                            }
                            else if (cntrl is System.Windows.Controls.ComboBox)
                            {
                                ComboBox fldComboBox = (ComboBox)cntrl; string fldValue = fldComboBox.Text.Trim();
                                // Blank ComboBox text skips the maximum check. Non-numeric text
                                // leaves numberValue at 0, which is not above a positive maximum,
                                // so it passes.
                                if (!string.IsNullOrWhiteSpace(fldValue))
                                {
                                    bool isNumber = false; Double numberValue = 0;
                                    isNumber = double.TryParse(fldValue, out numberValue);

                                    if ((fldComboBox.SelectedItem == null && string.IsNullOrWhiteSpace(fldValue)) || numberValue > confgField.maximumNumericValue)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }


                        // Too few decimal places are repaired rather than rejected: the number is
                        // reformatted with trailing zeros, and only non-numeric text fails.
                        if (confgField.minimumDecimalPlaces != null && confgField.minimumDecimalPlaces.Parse<int>() > 0)
                        {
                            if (cntrl is System.Windows.Controls.TextBox)
                            {
                                TextBox fldTextBox = (TextBox)cntrl; bool isNumber = false; Double numberValue = 0;
                                isNumber = double.TryParse(fldTextBox.Text, out numberValue);

                                // With minimumDecimalPlaces 2 the pattern is ^-?\d{0,}(\.\d{2,})$.
                                // It requires a period followed by at least two digits, so "3.5"
                                // and "3" both fail to match while "3.50" and "-.125" match.
                                string numDecPlaceRegExp = "^-?\\d{0,}(\\.\\d{" + confgField.minimumDecimalPlaces + ",})$";
                                Match numDecPlaceMatch = System.Text.RegularExpressions.Regex.Match(fldTextBox.Text, numDecPlaceRegExp);

                                if (!isNumber)
                                {
                                    return false;
                                }
                                else if (!numDecPlaceMatch.Success)
                                {
                                    // Builds one zero per required place, starting from a single
                                    // "0". A minimum of 2 gives "00" and the format "0.00", which
                                    // turns "3.5" into "3.50" and "3" into "3.00".
                                    string decZeroString = "0";
                                    while (decZeroString.Length < confgField.minimumDecimalPlaces)
                                    {
                                        decZeroString += "0";
                                    }
                                    fldTextBox.Text = numberValue.ToString("0." + decZeroString);
                                }
                                

                            }
                            else if (cntrl is System.Windows.Controls.ComboBox)
                            {
                                ComboBox fldComboBox = (ComboBox)cntrl; string fldValue = fldComboBox.Text.Trim();

                                bool isNumber = false; Double numberValue = 0;
                                isNumber = double.TryParse(fldValue, out numberValue);

                                string numDecPlaceRegExp = "^-?\\d{0,}(\\.\\d{" + confgField.minimumDecimalPlaces + ",})$";
                                Match numDecPlaceMatch = System.Text.RegularExpressions.Regex.Match(fldValue, numDecPlaceRegExp);

                                // A ComboBox fails when it is empty with nothing selected or when
                                // its trimmed text is not a number. Otherwise it is padded the
                                // same way as the TextBox.
                                if ((fldComboBox.SelectedItem == null && string.IsNullOrWhiteSpace(fldValue)) || !isNumber)
                                {
                                    return false;
                                }
                                else if (!numDecPlaceMatch.Success)
                                {
                                    string decZeroString = "0";
                                    while (decZeroString.Length < confgField.minimumDecimalPlaces)
                                    {
                                        decZeroString += "0";
                                    }
                                    // The padded value replaces the ComboBox text, so any
                                    // surrounding whitespace trimmed out of fldValue is gone.
                                    fldComboBox.Text = numberValue.ToString("0." + decZeroString);
                                }
                            }
                        }


                        // Extra decimal places are rounded away rather than rejected. Blank text
                        // is skipped, and only non-numeric text fails.
                        if (confgField.maximumDecimalPlaces != null && confgField.maximumDecimalPlaces.Parse<int>() > 0)
                        {
                            if (cntrl is System.Windows.Controls.TextBox)
                            {
                                TextBox fldTextBox = (System.Windows.Controls.TextBox)cntrl; 
                                if (!string.IsNullOrWhiteSpace(fldTextBox.Text))
                                {
                                    bool isNumber = false; Double numberValue = 0;
                                    isNumber = double.TryParse(fldTextBox.Text, out numberValue);
                                    if (!isNumber)
                                    {
                                        return false;
                                    }

                                    // Rounds to maximumDecimalPlaces with Math.Round's default
                                    // to-even rounding, then formats with minimumDecimalPlaces
                                    // fixed zeros followed by optional digits. For example, min 1
                                    // and max 3 give the format "0.0###": 2.34567 becomes "2.346"
                                    // and 5 becomes "5.0". This runs after the minimum step, so
                                    // padding made there is kept up to the maximum.
                                    fldTextBox.Text = Math.Round(numberValue, confgField.maximumDecimalPlaces.Value).ToString("0." + new string('0', confgField.minimumDecimalPlaces ?? 0) + new string('#', confgField.maximumDecimalPlaces.Value));
                                }
                            }
                            else if (cntrl is System.Windows.Controls.ComboBox)
                            {
                                ComboBox fldComboBox = (System.Windows.Controls.ComboBox)cntrl; string fldValue = fldComboBox.Text.Trim();
                                if (!string.IsNullOrWhiteSpace(fldValue))
                                {
                                    bool isNumber = false; Double numberValue = 0;
                                    isNumber = double.TryParse(fldValue, out numberValue);

                                    if ((fldComboBox.SelectedItem == null && string.IsNullOrWhiteSpace(fldValue)) || !isNumber)
                                    {
                                        return false;
                                    }

                                    // The ComboBox text is rewritten with the same rounding and
                                    // format as the TextBox branch.
                                    fldComboBox.Text = Math.Round(numberValue, confgField.maximumDecimalPlaces.Value).ToString("0." + new string('0', confgField.minimumDecimalPlaces ?? 0) + new string('#', confgField.maximumDecimalPlaces.Value));
                                }
                            }
                        }



                    }
                }

                // Reached when every applicable rule either passed or was repaired in place.
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged together with the field name, and the control is then
                // treated as valid.
                logging.log_exception("form_events.formField_hasValidValue : Failed on validating field \"" + fieldIdentifier + "\".", e);
                return true;
            }
        }


        /// <summary>
        /// Cleans a TextBox or editable ComboBox as the user types. It applies, in order, the
        /// maximum length and each character-class rule enabled on the control's schema field. A
        /// rule that finds offending characters removes them and sets the caret one place left of
        /// where it was before any edit. So when a single typed character is removed, the caret
        /// returns to where it was before typing. Assigning Text raises TextChanged again, so the
        /// handler re-enters with the text it just wrote.
        /// </summary>
        public void validateFormField_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            int selectionLngth = 0; string txtOrigRegExp = ""; string fldName = ((FrameworkElement)sender).Name; string orgTxt = "";

            Control cntrl = (Control)sender; TextBox fldTextBox = null;
            ComboBox fldComboBox = null; string fldValue = string.Empty;
            bool isCmboBxControl = false; bool isNumber = false; int intgrDecPlacesIndex = 0;

            try
            {
                if (cntrl is System.Windows.Controls.TextBox)
                {
                    // The flag is set for every TextBox, and below only for an editable ComboBox.
                    // There the typed text lives in the inner TextBox that raised the event
                    // (e.OriginalSource). A non-editable ComboBox gets no cleaning.
                    fldTextBox = (TextBox)sender; fldName = fldTextBox.Name; isCmboBxControl = true;
                }
                else if (cntrl is System.Windows.Controls.ComboBox)
                {
                    fldComboBox = (ComboBox)sender; fldName = fldComboBox.Name;
                    if(fldComboBox.IsEditable)
                    {
                        isCmboBxControl = true;
                        fldTextBox = (TextBox)e.OriginalSource;
                    }
                }

                // There is no "appuser_" mapping here, unlike formField_hasValidValue, so a
                // control is cleaned only when the schema has a field with its exact name,
                // compared case-insensitively.
                var confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fldName.ToLower());
                if (confgField != null && isCmboBxControl)
                {
                    // The caret position is taken before any rule edits the text. Every rule below
                    // restores the caret or derives it from this value, not from the caret left by
                    // earlier rules.
                    selectionLngth = fldTextBox.SelectionStart;


                    if (confgField.maximumLength != null)
                    {
                        // Text beyond maximumLength is cut off at the end and the caret is put
                        // back. For example, maximum 5 turns "abcdef" into "abcde".
                        if (fldTextBox.Text.Length > confgField.maximumLength.Value)
                        {
                            fldTextBox.Text = fldTextBox.Text.Substring(0, confgField.maximumLength.Value);
                            fldTextBox.SelectionStart = selectionLngth;
                        }

                    }

                    if (confgField.noSpaces == true && fldTextBox != null)
                    {
                        // Removes whitespace anywhere in the text, including tabs and line breaks.
                        txtOrigRegExp = "\\s";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.noNumbers == true && fldTextBox != null)
                    {
                        // Removes every run of digits, so "ab12c" becomes "abc".
                        txtOrigRegExp = "\\d+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersOnly == true && fldTextBox != null)
                    {
                        // Keeps only ASCII letters, so spaces, digits and accented letters are
                        // removed.
                        txtOrigRegExp = "[^a-zA-Z]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersNumbersOnly == true && fldTextBox != null)
                    {
                        // Keeps only ASCII letters and digits, so "ab-1 2" becomes "ab12".
                        txtOrigRegExp = "[^a-zA-Z0-9]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersNumbersSpacesOnly == true && fldTextBox != null)
                    {
                        // Keeps ASCII letters, digits and whitespace, removing punctuation such as
                        // "-" or ".".
                        txtOrigRegExp = "[^a-zA-Z0-9\\s]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersSpacesOnly == true && fldTextBox != null)
                    {
                        // Keeps ASCII letters and whitespace, so "Jo3 Ann" becomes "Jo Ann".
                        txtOrigRegExp = "[^a-zA-Z\\s]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersDashesOnly == true && fldTextBox != null)
                    {
                        // Keeps ASCII letters and hyphens, removing spaces and digits.
                        txtOrigRegExp = "[^a-zA-Z\\-]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersDashesSpacesOnly == true && fldTextBox != null)
                    {
                        // Keeps ASCII letters, hyphens and whitespace.
                        txtOrigRegExp = "[^a-zA-Z\\-\\s]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lettersDashesSpacesNumbersOnly == true && fldTextBox != null)
                    {
                        // Keeps ASCII letters, digits, hyphens and whitespace.
                        txtOrigRegExp = "[^a-zA-Z0-9\\-\\s]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.upperCaseOnly == true && fldTextBox != null)
                    {
                        // Lower-case letters are deleted, not converted, so "aBc" becomes "B".
                        txtOrigRegExp = "[a-z]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.lowerCaseOnly == true && fldTextBox != null)
                    {
                        // Upper-case letters are deleted in the same way, so "aBc" becomes "ac".
                        txtOrigRegExp = "[A-Z]+";
                        if (Regex.Match(fldTextBox.Text, txtOrigRegExp).Length > 0)
                        {
                            fldTextBox.Text = Regex.Replace(fldTextBox.Text, txtOrigRegExp, "");
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.integersOnly == true && fldTextBox != null)
                    {
                        isNumber = false;
                        orgTxt = fldTextBox.Text;
                        txtOrigRegExp = "^-?\\d{1,}$";
                        // Text is left alone when it already matches an optional minus followed by
                        // digits, when it is empty, or when it is a lone "-". That last case lets
                        // the user begin typing a negative number.
                        if (!Regex.Match(orgTxt, txtOrigRegExp).Success && orgTxt.Length > 0 && orgTxt != "-")
                        {
                            // isNumber records a leading minus before all non-digits are stripped,
                            // and the minus is put back afterwards. Only a leading minus survives:
                            // "-12a3" becomes "-123" and "1-2" becomes "12".
                            if (orgTxt.StartsWith("-"))
                            {
                                isNumber = true;
                            }

                            orgTxt = Regex.Replace(orgTxt, "[^\\d]+", "");

                            if (isNumber)
                            {
                                orgTxt = "-" + orgTxt;
                            }

                            fldTextBox.Text = orgTxt;
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }

                    if (confgField.integersAndPeriodOnly == true && fldTextBox != null)
                    {
                        isNumber = false; intgrDecPlacesIndex = 0;
                        orgTxt = fldTextBox.Text;
                        txtOrigRegExp = "^-?\\d{0,}(\\.\\d{0,})?$";
                        // Text is accepted as it stands when it has an optional minus, digits, and
                        // at most one period followed by digits. Partial input such as "3." or
                        // ".5" is therefore not touched.
                        if (!Regex.Match(orgTxt, txtOrigRegExp).Success && orgTxt.Length > 0 && orgTxt != "-")
                        {
                            if (orgTxt.StartsWith("-"))
                            {
                                isNumber = true;
                            }

                            // Keeps digits and periods, then restores a leading minus the same way
                            // as the integer rule.
                            orgTxt = Regex.Replace(orgTxt, "[^\\d.]+", "");

                            if (isNumber)
                            {
                                orgTxt = "-" + orgTxt;
                            }

                            // intgrDecPlacesIndex is the index just past the first period, or 0
                            // when there is none. Every later period is removed, so "1.2.3"
                            // becomes "1.23". With no period, the search from 0 finds nothing and
                            // the loop does not run. A later period found is always at index one
                            // or more, which the > 0 test relies on.
                            intgrDecPlacesIndex = orgTxt.IndexOf(".") + 1;
                            if (intgrDecPlacesIndex >= 0 && intgrDecPlacesIndex <= orgTxt.Length)
                            {
                                while (orgTxt.IndexOf(".", intgrDecPlacesIndex) > 0)
                                {
                                    orgTxt = orgTxt.Remove(orgTxt.IndexOf(".", intgrDecPlacesIndex), 1);
                                }
                            }

                            fldTextBox.Text = orgTxt;
                            if (selectionLngth > 0) { fldTextBox.SelectionStart = selectionLngth - 1; } else { fldTextBox.SelectionStart = selectionLngth; }
                        }
                    }


                }


            }
            catch (Exception f)
            {
                // Errors inside the try, such as an OriginalSource that is not a TextBox, are
                // logged with the field name and not rethrown.
                logging.log_exception("form_events.validateFormField_OnTextChanged : Failed on validating form field \"" + fldName + "\" on text changed.", f);
            }
        }


        /// <summary>
        /// Runs isValidLabTestDate for its effect of setting the changed picker's border and
        /// ignores the returned flag.
        /// </summary>
        public void validateLabTestDatePicker_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            Control cntrl = (Control)sender; DatePicker datePickerField = null;
            string fldName = ((FrameworkElement)sender).Name;

            try
            {
                if (cntrl is System.Windows.Controls.DatePicker)
                {
                    datePickerField = (DatePicker)sender; fldName = datePickerField.Name;
                    isValidLabTestDate(datePickerField, fldName);
                }
            }
            catch (Exception ex)
            {
                logging.log_exception("form_events.validateLabTestDatePicker_OnTextChanged : Failed on validating date field \"" + fldName + "\" on text changed.", ex);
            }
        }

        /// <summary>
        /// Checks a picker's selected date against related dates on labRecordForm, sets the field's
        /// border from the result and returns true when valid. Only fields present in the schema
        /// are checked; a schema field with no case below is valid but still has its border set.
        /// Comparisons use lifted nullable DateTime operators, which yield false when either side
        /// is null, so a missing picker or empty date never makes a field invalid.
        /// </summary>
        private bool isValidLabTestDate(DatePicker dtPckrField, string fldName)
        {
            bool isValid = true;


            // Lower-cased so that the schema lookup and the switch labels compare against
            // lower-case names.
            fldName = fldName.ToLower();

            string dobFldName = "patient_dateofbirth";
            string coldtFldName = "testresult_collectiondate";
            string taFldName = "testresult_analysisdate";

            DatePicker colDTPckrField = null; DatePicker dobDTPckrField = null; DatePicker taDTPckrField = null;


            try
            {

                var confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == fldName);


                if (confgField != null)
                {
                    switch (fldName)
                    {
                        case "patient_dateofbirth":

                            // A date of birth may be today but not later. DateTime.Now.Date is
                            // midnight today, so any later date fails.
                            if (dtPckrField.SelectedDate > DateTime.Now.Date)
                            {
                                isValid = false;
                            }
                            break;

                        case "patient_followupdate":

                            colDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(coldtFldName);
                            if (colDTPckrField != null && colDTPckrField.SelectedDate != null)
                            {
                                // The follow-up date must be strictly after the collection date,
                                // so the same day fails.
                                if (dtPckrField.SelectedDate != null && (dtPckrField.SelectedDate <= colDTPckrField.SelectedDate))
                                {
                                    isValid = false;
                                }
                            }
                            break;

                        case "testresult_collectiondate":

                            dobDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(dobFldName);
                            if (dobDTPckrField != null && dobDTPckrField.SelectedDate != null)
                            {
                                // Collection may not come before date of birth; the same day is
                                // allowed.
                                if (dtPckrField.SelectedDate != null && (dobDTPckrField.SelectedDate > dtPckrField.SelectedDate))
                                {
                                    isValid = false;
                                }
                            }
                            break;

                        case "testresult_analysisdate":

                            colDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(coldtFldName);
                            if (colDTPckrField != null && colDTPckrField.SelectedDate != null)
                            {
                                // Analysis must be on or after collection. Only when that holds is
                                // it also checked against date of birth, so the first failure
                                // stops further lookups.
                                if (dtPckrField.SelectedDate != null && (colDTPckrField.SelectedDate > dtPckrField.SelectedDate))
                                {
                                    isValid = false;
                                }
                            }

                            if (isValid)
                            {
                                dobDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(dobFldName);
                                if (dobDTPckrField != null && dobDTPckrField.SelectedDate != null)
                                {
                                    if (dtPckrField.SelectedDate != null && (dtPckrField.SelectedDate < dobDTPckrField.SelectedDate))
                                    {
                                        isValid = false;
                                    }
                                }
                            }
                            break;

                        case "testresult_reportingdate":

                            // Reporting is compared in turn with analysis, collection and date of
                            // birth, each step running only while the date is still valid, and it
                            // may equal any of them. For example, a reporting date one day before
                            // the analysis date fails at the first step.
                            taDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(taFldName);
                            if (taDTPckrField != null && taDTPckrField.SelectedDate != null)
                            {
                                if (dtPckrField.SelectedDate != null && (dtPckrField.SelectedDate < taDTPckrField.SelectedDate))
                                {
                                    isValid = false;
                                }
                            }

                            if (isValid)
                            {
                                colDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(coldtFldName);
                                if (colDTPckrField != null && colDTPckrField.SelectedDate != null)
                                {
                                    if (dtPckrField.SelectedDate != null && (dtPckrField.SelectedDate < colDTPckrField.SelectedDate))
                                    {
                                        isValid = false;
                                    }
                                }
                            }

                            if (isValid)
                            {
                                dobDTPckrField = labRecordForm.getDatePicker_Control_byIdentifier(dobFldName);
                                if (dobDTPckrField != null && dobDTPckrField.SelectedDate != null)
                                {
                                    if (dtPckrField.SelectedDate != null && (dtPckrField.SelectedDate < dobDTPckrField.SelectedDate))
                                    {
                                        isValid = false;
                                    }
                                }
                            }
                            break;

                        default:
                            break;
                    }

                    // The border setter is called with true for a valid date as well as false for
                    // an invalid one, so the border is updated in both directions.
                    labRecordForm.setRequiredField_Border_byChildControlIdentifier(ModelType.labRecord, fldName, isValid);
                }


            }
            catch (Exception e)
            {
                // On an exception the error is logged and the current isValid is returned. That
                // value is true unless a check had already failed.
                logging.log_exception("form_events.isValidLabTestDate : Failed on validating date field \"" + fldName + "\".", e);
            }
            return isValid;

        }

        /// <summary>
        /// Acts only when the schema marks the result value field as required (allowEmpty false).
        /// The "detected" radio enables the result value box and sets its border from whether the
        /// box holds text. Any other radio clears and disables the box. If the field is optional or
        /// missing from the schema, nothing changes.
        /// </summary>
        public void validateResultValueRadioBtn_OnChecked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = (RadioButton)sender; TextBox resltValTxtBx = null; string _resltTxtBx_Name = "testResult_resultValue";
            bool isResultValueRequired = false;

            try
            {
                resltValTxtBx = labRecordForm.getTextBox_Control_byIdentifier(_resltTxtBx_Name);
                var confgField = sessionInstance.sessionData.recordSchema.fields.Find(x => x.fieldIdentifier.ToLower() == _resltTxtBx_Name.ToLower());

                if (confgField != null)
                {
                    isResultValueRequired = !confgField.allowEmpty;
                }

                if (isResultValueRequired)
                {
                    // Radio names are compared in lower case with fixed identifiers, so renaming
                    // these radios on the form changes which branch runs.
                    if (radioBtn.Name.ToLower() == "testresult_resultdetected_true")
                    {
                        resltValTxtBx.IsEnabled = true;

                        if (string.IsNullOrWhiteSpace(resltValTxtBx.Text.Trim()))
                        {
                            labRecordForm.setRequiredField_Border_byChildControlIdentifier(ModelType.labRecord, _resltTxtBx_Name, false);
                        }
                        else
                        {
                            labRecordForm.setRequiredField_Border_byChildControlIdentifier(ModelType.labRecord, _resltTxtBx_Name, true);
                        }
                    }
                    else { resltValTxtBx.Text = string.Empty; resltValTxtBx.IsEnabled = false; 
                    
                        // The box is cleared and disabled for every radio other than "detected".
                        // Only the below-detection and above-detection radios then pass true to
                        // the border setter; any other radio name leaves the border as it was.
                        if (radioBtn.Name.ToLower() == "testresult_resultbelowdetection_true")
                        {
                            labRecordForm.setRequiredField_Border_byChildControlIdentifier(ModelType.labRecord, _resltTxtBx_Name, true);
                        }

                        if (radioBtn.Name.ToLower() == "testresult_resultabovedetection_true")
                        {
                            labRecordForm.setRequiredField_Border_byChildControlIdentifier(ModelType.labRecord, _resltTxtBx_Name, true);
                        }
                    }
                    
                }
            }
            catch (Exception exptn)
            {
                // Errors, including any raised while reading or changing the result value box, are
                // logged and not rethrown.
                logging.log_exception("form_events.validateResultValueRadioBtn_OnChecked : Failed on validating result value field.", exptn);
            }
        }

    }
}
