/*
 * Builds labelled WPF form rows at run time and reads them back later through the visual tree. The
 * basic builders for text, name, phone, zip, date and combo fields each come in StackPanel,
 * DockPanel and Grid forms. The panel forms call get_FieldsGrid to find or create a three-column
 * layout grid, then pass control to the Grid form. A Grid form appends two rows at the current
 * RowDefinitions.Count: the label spans both rows, a required bar goes in column 1, the input sits
 * in a transparent _brdr Border in column 2 of the first row, and any hint goes below it. The geo,
 * facility and item-list combo builders start from add_ComboBoxField and then fill its items from
 * session data or MainWindow lists, while the utilities at the end search the visual tree to find
 * controls and collect TextBox values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;

namespace DorveDor
{
    /// <summary>
    /// Holds only static extension and helper methods and no fields. Each builder works on the grid
    /// or panel it is given, plus the main window's resources and whatever session data exists at
    /// the moment it is called.
    /// </summary>
    public static class DynamicFields
    {

        /// <summary>
        /// Selects which property of a geographic record is used. codeValue picks the code (ISO3
        /// for countries, regionCode, subregionCode), abbrev picks the short form (ISO2 for
        /// countries, abbrev for regions) and geoName picks the name. It picks the submitted value,
        /// and for regions it also picks the displayed one; sub-regions treat abbrev like geoName.
        /// </summary>
        public enum geoListValueType { codeValue, abbrev, geoName }

        /// <summary>
        /// Chooses the middle part built by add_BasicNameFields. NoMiddle builds only first and
        /// last boxes. MiddleInit adds a 20-wide box named middleInit with the caption MI, and
        /// MiddleName adds a 47-wide box named middleName with the caption Middle. The first and
        /// last widths shrink to match.
        /// </summary>
        public enum middleNameRenderType { NoMiddle, MiddleInit, MiddleName}

        #region TextBox fields

        /// <summary>
        /// Panel form: get_FieldsGrid returns the StackPanel's existing child grid whose name ends
        /// in _layoutGrid, or creates and appends one. Repeated calls on the same panel therefore
        /// keep stacking rows into one grid rather than adding a new grid per field.
        /// </summary>
        public static TextBox add_TextBoxField(this StackPanel stackPanel, string fieldId, int textBoxWidth, string labelText, string hintText, bool isRequired,
                                               string valueText = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            return add_TextBoxField(layoutGrid, fieldId, textBoxWidth, labelText, hintText, isRequired, valueText, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Same hand-off for a DockPanel. A grid created here is added to Children without any Dock
        /// value, so it gets DockPanel's default placement for a new child.
        /// </summary>
        public static TextBox add_TextBoxField(this DockPanel dockPanel, string fieldId, int textBoxWidth, string labelText, string hintText, bool isRequired,
                                               string valueText = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            return add_TextBoxField(layoutGrid, fieldId, textBoxWidth, labelText, hintText, isRequired, valueText, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Adds one labelled text box as two new rows at the bottom of layoutGrid and returns the
        /// TextBox so the caller can read Text or attach handlers. Children go into columns 0, 1
        /// and 2, so the grid needs the three columns that _createLayoutGrid sets up (label,
        /// required bar, input).
        /// </summary>
        public static TextBox add_TextBoxField(this Grid layoutGrid, string fieldId, int textBoxWidth, string labelText, string hintText, bool isRequired,
                                               string valueText=null, int labelWidth = 100, int maxFieldWidth=182)
        {
            // The blank test runs on the ParseToString result of hintText. A hint made only of
            // spaces counts as no hint: no hint TextBlock is created, although the hint row below
            // is still added.
            bool hasHint = (!String.IsNullOrWhiteSpace(hintText.ParseToString()));

            // Looked up on the main window at every call. Application.Current.MainWindow must
            // already be set, and FindResource throws if no resource with this key can be found.
            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            // The row count before adding is the index of this field's first row. For example,
            // with two fields already present (4 rows) this field uses rows 4 and 5.
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            // Row topGridRow holds the label, required bar and input at natural height. Row
            // topGridRow+1 holds the hint and keeps at least 8 units of height even when empty,
            // which leaves a gap before the next field.
            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; layoutGrid.RowDefinitions.Add(gridRow);

            if (hasHint) {
                TextBlock hintField = new TextBlock();
                // The -3 top margin pulls the hint up under the input. MaxWidth makes a long hint
                // wrap at maxFieldWidth; without it, the text would widen the Auto column 2 for
                // every row in the grid.
                hintField.FontSize = 10; hintField.Margin = new Thickness(3, -3, 0, 0); hintField.Padding = new Thickness(0);
                hintField.Foreground = brush_Med_BlueMetal; hintField.VerticalAlignment = VerticalAlignment.Top; hintField.HorizontalAlignment = HorizontalAlignment.Left;
                hintField.TextWrapping = TextWrapping.Wrap; hintField.MaxWidth = maxFieldWidth; hintField.Text = hintText;
                Grid.SetRow(hintField, topGridRow + 1);      Grid.SetColumn(hintField, 2);  layoutGrid.Children.Add(hintField);
            }

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            // The label spans both rows of the pair so wrapped label text can run down beside the
            // hint. Its fixed Width (labelWidth, default 100) makes the Auto column 0 as wide as
            // the widest label in the grid.
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0);  Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            // Required fields get a vertical bar: a Border with only a 3-unit left edge in the
            // 5-unit column 1. It stretches over the input row only, trimmed by 1 unit at top and
            // bottom, and not over the hint row.
            if (isRequired) {
                Border border1 = new Border();
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 1);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal; 
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region TextBox

            TextBox txtboxField = new TextBox();
            // Name is what findControl and FindChild match on and what get_FormFields reports as
            // identifier; WPF throws an ArgumentException if Name is not a valid identifier. Tag
            // carries the name of the layout grid the box was placed in.
            txtboxField.Name = fieldId; txtboxField.Tag = layoutGrid.Name; txtboxField.Height = 20;
            // If Parse<int>(0) does not turn textBoxWidth into a positive number, the width falls
            // back to maxFieldWidth; for example 0 gives 182 with the default. A positive width is
            // used as given, even when it is larger than maxFieldWidth.
            if (textBoxWidth.Parse<int>(0) > 0) {
                txtboxField.Width = textBoxWidth;
            } else { txtboxField.Width = maxFieldWidth; }
            txtboxField.FontSize = 12; txtboxField.Padding = new Thickness(0); txtboxField.Margin = new Thickness(0);
            txtboxField.VerticalAlignment = VerticalAlignment.Center; txtboxField.HorizontalAlignment = HorizontalAlignment.Left;
            txtboxField.TextWrapping = TextWrapping.NoWrap;
            // Only a non-empty valueText is copied in. Null or empty leaves the TextBox with its
            // default empty text.
            if (!String.IsNullOrEmpty(valueText)) { txtboxField.Text = valueText; }

            // display field border

            Border brdr = new Border(); brdr.Name = fieldId + "_brdr"; brdr.BorderThickness = new Thickness(1); 
            brdr.HorizontalAlignment = HorizontalAlignment.Left;
            // The Border, not the TextBox, is what occupies the grid cell. Its transparent 1-unit
            // edge is already part of the layout, so later code that finds it by its fieldId_brdr
            // name can set a visible BorderBrush to outline the field without moving anything.
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = txtboxField;
            Grid.SetRow(brdr, topGridRow); Grid.SetColumn(brdr, 2); layoutGrid.Children.Add(brdr);

            #endregion

            // Only the TextBox is returned. The label, hint, bar and Border stay in the grid and
            // are reached through it or by name.
            return txtboxField;
        }
        /// <summary>
        /// Panel form: finds or creates the panel's layout grid and returns the Grid form's control
        /// list unchanged.
        /// </summary>
        public static List<Control> add_BasicNameFields
          (this StackPanel stackPanel, string fieldsPrefix, string labelText, string hintText, middleNameRenderType middleNameType, bool isRequired,
           string firstValueText = null, string middleValueText=null, string lastValueText = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            return add_BasicNameFields(layoutGrid, fieldsPrefix, labelText, hintText, middleNameType, isRequired, firstValueText, middleValueText, lastValueText, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// DockPanel form of the same hand-off; the returned list is the Grid form's list.
        /// </summary>
        public static List<Control> add_BasicNameFields
          (this DockPanel dockPanel, string fieldsPrefix, string labelText, string hintText, middleNameRenderType middleNameType, bool isRequired,
           string firstValueText = null, string middleValueText = null, string lastValueText = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            return add_BasicNameFields(layoutGrid, fieldsPrefix, labelText, hintText, middleNameType, isRequired, firstValueText, middleValueText, lastValueText, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Builds first, optional middle and last name boxes side by side in a nested grid that
        /// fills column 2 of one field row, with a small caption under each box. The returned list
        /// is in left-to-right order: 2 boxes for NoMiddle, 3 otherwise. Names are fieldsPrefix
        /// plus firstName, middleInit or middleName, and lastName, each with a matching _brdr
        /// Border.
        /// </summary>
        public static List<Control> add_BasicNameFields
          (this Grid layoutGrid, string fieldsPrefix, string labelText, string hintText, middleNameRenderType middleNameType, bool isRequired,
           string firstValueText = null, string middleValueText=null, string lastValueText = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            // Collects the TextBoxes in the order they are created, which is also their visual
            // order.
            List<Control> controls = new List<Control>();

            bool hasHint = (!String.IsNullOrWhiteSpace(hintText.ParseToString()));

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            // The first outer row holds the label, bar and the whole nested grid, including its
            // caption row, at natural height.
            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition();
            // Unlike the single text box, the second outer row only gets height when there is a
            // hint. With no hint it is fixed at 0, so the only gap under the boxes is the nested
            // caption row.
            if (hasHint)
            {
                gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8;
                TextBlock hintField = new TextBlock();
                hintField.FontSize = 10; hintField.Margin = new Thickness(3, -3, 0, 0); hintField.Padding = new Thickness(0);
                hintField.Foreground = brush_Med_BlueMetal; hintField.VerticalAlignment = VerticalAlignment.Top; hintField.HorizontalAlignment = HorizontalAlignment.Left;
                hintField.TextWrapping = TextWrapping.Wrap; hintField.MaxWidth = maxFieldWidth; hintField.Text = hintText;
                Grid.SetRow(hintField, topGridRow + 1); Grid.SetColumn(hintField, 2); layoutGrid.Children.Add(hintField);
            }
            else
            {
                gridRow.Height = new GridLength(0);
            }
            layoutGrid.RowDefinitions.Add(gridRow);

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            // The label spans both outer rows. When the second row is 0 high, the label
            // effectively uses only the first.
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0); Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            if (isRequired)
            {
                Border border1 = new Border();
                // The bottom margin of 12 shortens the required bar. The outer row also contains
                // the nested caption row, so a bar stretched over the full row would otherwise run
                // down beside the First, Middle and Last captions.
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 12);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal;
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region composite control grid

            // Nested grid: row 0 holds the boxes and row 1 (MinHeight 8) holds the captions,
            // across three Auto columns. With NoMiddle, column 1 has no children and collapses to
            // zero width, so the last-name box sits directly beside the first.
            Grid compositeControlGrid = new Grid();


            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; compositeControlGrid.RowDefinitions.Add(gridRow);

            ColumnDefinition gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; compositeControlGrid.RowDefinitions.Add(gridRow);

            #region FirstName

            TextBox firstNameField = new TextBox();
            firstNameField.Name = fieldsPrefix + "firstName"; firstNameField.Tag = layoutGrid.Name; firstNameField.Height = 20;
            // First and last widths depend on the middle mode so the row keeps one overall width.
            // The boxes take 60+47+70, 70+20+87 or 89+90, that is 177, 177 or 179 units. Adding
            // each box's 1-unit border on both sides brings every mode to 183.
            if (middleNameType == middleNameRenderType.MiddleName)
            {
                firstNameField.Width = 60;
            }
            else if (middleNameType == middleNameRenderType.MiddleInit)
            {
                firstNameField.Width = 70;
            }
            else
            {
                firstNameField.Width = 89;
            }
            firstNameField.FontSize = 12; firstNameField.Padding = new Thickness(0); firstNameField.Margin = new Thickness(0);
            firstNameField.VerticalAlignment = VerticalAlignment.Center; firstNameField.HorizontalAlignment = HorizontalAlignment.Left;
            firstNameField.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(firstValueText)) { firstNameField.Text = firstValueText; }
            // Added before the middle and last boxes so that list order matches the columns left
            // to right.
            controls.Add(firstNameField);

            Border brdr = new Border(); brdr.Name = fieldsPrefix + "firstName_brdr"; brdr.BorderThickness = new Thickness(1);
            brdr.HorizontalAlignment = HorizontalAlignment.Left; brdr.BorderBrush = Brushes.Transparent; brdr.Child = firstNameField;
            // As in the single field, the _brdr Border is placed in the cell and the TextBox is
            // its child.
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 0);          compositeControlGrid.Children.Add(brdr);

            // Caption under the first box, styled like a hint (size 10, blue-metal, -3 top
            // margin), in row 1 of the nested grid.
            TextBlock spanLabelField = new TextBlock();
            spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
            spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
            spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
            spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.MaxWidth = maxFieldWidth; spanLabelField.Text = "First";
            Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 0);      compositeControlGrid.Children.Add(spanLabelField);

            #endregion

            #region MiddleName

            // Any mode other than NoMiddle builds a middle box. Its name, width, Border name and
            // caption all follow the choice between an initial (middleInit, 20, MI) and a full
            // name (middleName, 47, Middle).
            if (middleNameType != middleNameRenderType.NoMiddle)
            {
                TextBox middleNameField = new TextBox();
                if (middleNameType == middleNameRenderType.MiddleInit)
                {
                    middleNameField.Name = fieldsPrefix + "middleInit"; middleNameField.Width = 20;
                }
                else
                {
                    middleNameField.Name = fieldsPrefix + "middleName"; middleNameField.Width = 47;
                }
                middleNameField.Tag = layoutGrid.Name; middleNameField.Height = 20;
                middleNameField.FontSize = 12; middleNameField.Padding = new Thickness(0); middleNameField.Margin = new Thickness(0);
                middleNameField.VerticalAlignment = VerticalAlignment.Center; middleNameField.HorizontalAlignment = HorizontalAlignment.Left;
                middleNameField.TextWrapping = TextWrapping.NoWrap;
                // As with the other boxes, a null or empty middleValueText leaves the box empty.
                if (!String.IsNullOrEmpty(middleValueText)) { middleNameField.Text = middleValueText; }
                controls.Add(middleNameField);

                brdr = new Border();
                if (middleNameType == middleNameRenderType.MiddleInit) {
                    brdr.Name = fieldsPrefix + "middleInit_brdr";
                } else {
                    brdr.Name = fieldsPrefix + "middleName_brdr";
                }
                brdr.BorderThickness = new Thickness(1); brdr.HorizontalAlignment = HorizontalAlignment.Left;
                brdr.BorderBrush = Brushes.Transparent; brdr.Child = middleNameField;
                Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 1); compositeControlGrid.Children.Add(brdr);

                spanLabelField = new TextBlock();
                spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
                spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
                spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
                spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.MaxWidth = maxFieldWidth;
                if (middleNameType == middleNameRenderType.MiddleInit)
                {
                    spanLabelField.Text = "MI";
                }
                else
                {
                    spanLabelField.Text = "Middle";
                }
                Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 1); compositeControlGrid.Children.Add(spanLabelField);
            }

            #endregion

            #region LastName

            TextBox lastNameField = new TextBox();
            lastNameField.Name = fieldsPrefix + "lastName"; lastNameField.Tag = layoutGrid.Name; lastNameField.Height = 20;
            // The last-name width completes the same totals as the first-name width: 70 with
            // MiddleName, 87 with MiddleInit and 90 with NoMiddle.
            if (middleNameType == middleNameRenderType.MiddleName)
            {
                lastNameField.Width = 70;
            }
            else if (middleNameType == middleNameRenderType.MiddleInit)
            {
                lastNameField.Width = 87;
            }
            else
            {
                lastNameField.Width = 90;
            }
            lastNameField.FontSize = 12; lastNameField.Padding = new Thickness(0); lastNameField.Margin = new Thickness(0);
            lastNameField.VerticalAlignment = VerticalAlignment.Center; lastNameField.HorizontalAlignment = HorizontalAlignment.Left;
            lastNameField.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(lastValueText)) { lastNameField.Text = lastValueText; }
            controls.Add(lastNameField);

            brdr = new Border(); brdr.Name = fieldsPrefix + "lastName_brdr"; brdr.BorderThickness = new Thickness(1);
            brdr.HorizontalAlignment = HorizontalAlignment.Left; brdr.BorderBrush = Brushes.Transparent; brdr.Child = lastNameField;
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 2); compositeControlGrid.Children.Add(brdr);

            spanLabelField = new TextBlock();
            spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
            spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
            spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
            spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.MaxWidth = maxFieldWidth; spanLabelField.Text = "Last";
            Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 2); compositeControlGrid.Children.Add(spanLabelField);

            #endregion

            // The whole nested grid sits in column 2 of the field's first outer row. Any outer
            // hint sits in the row below it.
            Grid.SetRow(compositeControlGrid, topGridRow); Grid.SetColumn(compositeControlGrid, 2);
            layoutGrid.Children.Add(compositeControlGrid);

            #endregion

            return controls;
        }
        /// <summary>
        /// Phone panel forms build the same fields but return nothing. Callers that need the
        /// TextBoxes must use the Grid form or look them up by their prefixed names.
        /// </summary>
        public static void add_BasicPhoneFields
          (this StackPanel stackPanel, string fieldsPrefix, string labelText, bool addStandardHints, bool includeExtension, bool isRequired,
           string areaCode = null, string phoneNumber = null, string extension = null, int labelWidth = 100, int maxFieldWidth = 95)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            add_BasicPhoneFields(layoutGrid, fieldsPrefix, labelText, addStandardHints, includeExtension, isRequired, areaCode, phoneNumber, extension, labelWidth, maxFieldWidth);
        }
        public static void add_BasicPhoneFields
          (this DockPanel dockPanel, string fieldsPrefix, string labelText, bool addStandardHints, bool includeExtension, bool isRequired,
           string areaCode = null, string phoneNumber = null, string extension = null, int labelWidth = 100, int maxFieldWidth = 95)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            add_BasicPhoneFields(layoutGrid, fieldsPrefix, labelText, addStandardHints, includeExtension, isRequired, areaCode, phoneNumber, extension, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Builds an area code box and a local number box, plus an extension box when
        /// includeExtension is set, laid out as parentheses, area code, number and extension in a
        /// nested grid. Returns area code, number and, if built, extension in that order. No free
        /// hint text is taken; addStandardHints adds fixed captions under the parts instead.
        /// </summary>
        public static List<Control> add_BasicPhoneFields
          (this Grid layoutGrid, string fieldsPrefix, string labelText, bool addStandardHints, bool includeExtension, bool isRequired,
           string areaCode = null, string phoneNumber=null, string extension=null, int labelWidth = 100, int maxFieldWidth = 95)
        {
            List<Control> controls = new List<Control>();

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            // The second outer row is fixed at 0 height. The phone captions live only inside the
            // nested grid, and the next field starts right under them.
            gridRow = new RowDefinition(); gridRow.Height = new GridLength(0); layoutGrid.RowDefinitions.Add(gridRow);

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0); Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            if (isRequired)
            {
                Border border1 = new Border();
                // Bottom margin 3 trims the required bar slightly; the nested caption row is part
                // of this same outer row.
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 3);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal;
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region composite control grid

            Grid compositeControlGrid = new Grid();


            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; compositeControlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; compositeControlGrid.RowDefinitions.Add(gridRow);

            // Columns are 0 for the opening parenthesis, 1 for the area code, 2 for the closing
            // parenthesis, 3 for the local number and, only with includeExtension, 4 for the
            // extension. All are Auto, so each is as wide as its content.
            ColumnDefinition gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            if (includeExtension)
            {
                gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            }

            #region AreaCode

            TextBox areaCodeField = new TextBox();
            // The area code box is named fieldsPrefix plus AreaCode and is 30 units wide.
            areaCodeField.Name = fieldsPrefix + "AreaCode"; areaCodeField.Tag = layoutGrid.Name; areaCodeField.Height = 20; areaCodeField.Width = 30;
            areaCodeField.FontSize = 12; areaCodeField.Padding = new Thickness(0); areaCodeField.Margin = new Thickness(0);
            areaCodeField.VerticalAlignment = VerticalAlignment.Center; areaCodeField.HorizontalAlignment = HorizontalAlignment.Left;
            areaCodeField.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(areaCode)) { areaCodeField.Text = areaCode; }

            // display field border

            Border brdr = new Border();
            brdr.Name = fieldsPrefix + "AreaCode_brdr";
            brdr.BorderThickness = new Thickness(1); brdr.HorizontalAlignment = HorizontalAlignment.Left;
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = areaCodeField;
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 1);  compositeControlGrid.Children.Add(brdr);

            // The area code is always the first entry in the returned list.
            controls.Add(areaCodeField);  // add field to control collection

            #endregion

            #region Local Number

            TextBox numberField = new TextBox();
            numberField.Name = fieldsPrefix + "Number"; numberField.Tag = layoutGrid.Name; numberField.Height = 20; numberField.Width = 95;
            // WPF lets MaxWidth override Width. With the default maxFieldWidth of 95 the cap has
            // no effect; passing 80 makes the box 80 wide.
            numberField.MaxWidth = maxFieldWidth;
            numberField.FontSize = 12; numberField.Padding = new Thickness(0); numberField.Margin = new Thickness(0);
            numberField.VerticalAlignment = VerticalAlignment.Center; numberField.HorizontalAlignment = HorizontalAlignment.Left;
            numberField.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(phoneNumber)) { numberField.Text = phoneNumber; }

            // display field border

            brdr = new Border();
            brdr.Name = fieldsPrefix + "Number_brdr";
            brdr.BorderThickness = new Thickness(1); brdr.HorizontalAlignment = HorizontalAlignment.Left;
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = numberField;
            // The number goes in column 3, after the closing parenthesis.
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 3);  compositeControlGrid.Children.Add(brdr);

            controls.Add(numberField);  // add field to control collection

            #endregion

            #region syntax characters

            // The parentheses are plain TextBlocks, 7 units wide, in columns 0 and 2, slightly
            // larger (14) and demi-bold. The opening one is right-aligned so it hugs the area code
            // box; the closing one is centred in its column.
            TextBlock syntaxChar = new TextBlock();
            syntaxChar.Height = 20; syntaxChar.Width = 7;
            syntaxChar.FontSize = 14; syntaxChar.Padding = new Thickness(0); syntaxChar.Margin = new Thickness(0);
            syntaxChar.VerticalAlignment = VerticalAlignment.Top; syntaxChar.HorizontalAlignment = HorizontalAlignment.Right;
            syntaxChar.FontWeight = FontWeights.DemiBold;
            syntaxChar.Text = "(";
            Grid.SetRow(syntaxChar, 0); Grid.SetColumn(syntaxChar, 0); compositeControlGrid.Children.Add(syntaxChar);
            syntaxChar = new TextBlock();
            syntaxChar.Height = 20; syntaxChar.Width = 7;
            syntaxChar.FontSize = 14; syntaxChar.Padding = new Thickness(0); syntaxChar.Margin = new Thickness(0);
            syntaxChar.VerticalAlignment = VerticalAlignment.Top; syntaxChar.HorizontalAlignment = HorizontalAlignment.Center;
            syntaxChar.FontWeight = FontWeights.DemiBold;
            syntaxChar.Text = ")";
            Grid.SetRow(syntaxChar, 0); Grid.SetColumn(syntaxChar, 2); compositeControlGrid.Children.Add(syntaxChar);

            #endregion

            #region Extension

            // The extension box (40 wide, named fieldsPrefix plus Extension) and its column 4
            // exist only together; both depend on includeExtension.
            if (includeExtension)
            {
                TextBox extensionField = new TextBox();
                extensionField.Name = fieldsPrefix + "Extension"; extensionField.Tag = layoutGrid.Name; extensionField.Height = 20; extensionField.Width = 40;
                extensionField.FontSize = 12; extensionField.Padding = new Thickness(0); extensionField.Margin = new Thickness(0);
                extensionField.VerticalAlignment = VerticalAlignment.Center; extensionField.HorizontalAlignment = HorizontalAlignment.Left;
                extensionField.TextWrapping = TextWrapping.NoWrap;
                if (!String.IsNullOrEmpty(extension)) { extensionField.Text = extension; }

                // display field border

                brdr = new Border();
                brdr.Name = fieldsPrefix + "Extension_brdr";
                brdr.BorderThickness = new Thickness(1);  brdr.HorizontalAlignment = HorizontalAlignment.Left;
                brdr.BorderBrush = Brushes.Transparent; brdr.Child = extensionField;
                Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 4);  compositeControlGrid.Children.Add(brdr);

                controls.Add(extensionField);  // add field to control collection
            }

            #endregion

            #region hint labels

            // Captions are optional. AreaCode spans columns 0 to 2, under both parentheses and the
            // box. Local Number sits under column 3, and Ext. appears only when the extension
            // column exists.
            if (addStandardHints)
            {
                TextBlock spanLabelField = new TextBlock();
                spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
                spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
                spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
                spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.Text = "AreaCode";
                Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 0); Grid.SetColumnSpan(spanLabelField, 3);
                compositeControlGrid.Children.Add(spanLabelField);

                spanLabelField = new TextBlock();
                spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
                spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
                spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
                spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.Text = "Local Number";
                Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 3);  compositeControlGrid.Children.Add(spanLabelField);

                if (includeExtension) {
                    spanLabelField = new TextBlock();
                    spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
                    spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
                    spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
                    spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.Text = "Ext.";
                    Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 4);  compositeControlGrid.Children.Add(spanLabelField);
                }

            }
            // The nested grid fills column 2 of the first outer row, beside the label and required
            // bar.
            Grid.SetRow(compositeControlGrid, topGridRow); Grid.SetColumn(compositeControlGrid, 2);
            layoutGrid.Children.Add(compositeControlGrid);


            #endregion

            #endregion

            return controls;
        }
        /// <summary>
        /// Zip panel forms find or create the layout grid and return the Grid form's two-box list.
        /// </summary>
        public static List<Control> add_BasicZipCodeFields
          (this StackPanel stackPanel, string fieldsPrefix, string labelText, bool isRequired, bool includeZipPlus4, bool useStandardHints,
           string hintText=null, string postCodeValue = null, string zipPlus4Value=null,  int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            return add_BasicZipCodeFields(layoutGrid, fieldsPrefix, labelText, isRequired, includeZipPlus4, useStandardHints, hintText, postCodeValue, zipPlus4Value, labelWidth, maxFieldWidth);
        }
        public static List<Control> add_BasicZipCodeFields
          (this DockPanel dockPanel, string fieldsPrefix, string labelText, bool isRequired, bool includeZipPlus4, bool useStandardHints,
           string hintText = null, string postCodeValue = null, string zipPlus4Value = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            return add_BasicZipCodeFields(layoutGrid, fieldsPrefix, labelText, isRequired, includeZipPlus4, useStandardHints, hintText, postCodeValue, zipPlus4Value, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Builds a zip code box and a zip-plus-4 box, both 50 wide and named fieldsPrefix plus
        /// zipCode and zipPlus4, in a nested grid. Returns them in that order. The caption under
        /// the first box comes from useStandardHints (fixed text) or, failing that, from hintText.
        /// </summary>
        public static List<Control> add_BasicZipCodeFields
          (this Grid layoutGrid, string fieldsPrefix, string labelText, bool isRequired, bool includeZipPlus4, bool useStandardHints,
           string hintText=null, string postCodeValue = null, string zipPlus4Value=null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            List<Control> controls = new List<Control>();

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);

            // As with phone fields, the outer second row is 0 high and any caption lives inside
            // the nested grid.
            gridRow = new RowDefinition(); gridRow.Height = new GridLength(0); layoutGrid.RowDefinitions.Add(gridRow);

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0); Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            if (isRequired)
            {
                Border border1 = new Border();
                // Bottom margin 12 keeps the required bar beside the boxes rather than the nested
                // caption row, as in the name fields.
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 12);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal;
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region composite control grid

            Grid compositeControlGrid = new Grid();


            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; compositeControlGrid.RowDefinitions.Add(gridRow);

            // Three Auto columns: the zip code box in 0 and the plus-4 box in 2. Column 1 holds no
            // control of its own.
            ColumnDefinition gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; compositeControlGrid.ColumnDefinitions.Add(gridCol);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; compositeControlGrid.RowDefinitions.Add(gridRow);

            #region Zip Code

            TextBox zipCodeField = new TextBox();
            zipCodeField.Name = fieldsPrefix + "zipCode"; zipCodeField.Tag = layoutGrid.Name; zipCodeField.Height = 20; zipCodeField.Width = 50;
            zipCodeField.FontSize = 12; zipCodeField.Padding = new Thickness(0); zipCodeField.Margin = new Thickness(0);
            zipCodeField.VerticalAlignment = VerticalAlignment.Center; zipCodeField.HorizontalAlignment = HorizontalAlignment.Left;
            zipCodeField.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(postCodeValue)) { zipCodeField.Text = postCodeValue; }
            controls.Add(zipCodeField);

            // display field border

            Border brdr = new Border(); brdr.Name = fieldsPrefix + "zipCode_brdr"; brdr.BorderThickness = new Thickness(1);
            brdr.HorizontalAlignment = HorizontalAlignment.Left; brdr.BorderBrush = Brushes.Transparent; brdr.Child = zipCodeField;
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 0); compositeControlGrid.Children.Add(brdr);
            // This caption TextBlock is always added under the zip box, but its Text is set only
            // in the branch below. With neither standard hints nor a non-blank hintText it stays
            // empty, and the caption row still keeps its MinHeight of 8.
            TextBlock spanLabelField = new TextBlock();
            spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
            spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
            spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
            spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.MaxWidth = maxFieldWidth;
            Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 0); compositeControlGrid.Children.Add(spanLabelField);

            #endregion

            // Standard hints show ZipCode here and Zip Plus 4 under the second box. A custom
            // hintText is used only without standard hints, in this one caption, spanning columns
            // 0 and 1 and wrapping at maxFieldWidth.
            if (useStandardHints)
            {
                spanLabelField.Text = "ZipCode";
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(hintText))
                {
                    spanLabelField.Text = hintText;
                    Grid.SetColumnSpan(spanLabelField, 2);
                }
            }


            #region Zip Plus 4

            TextBox zipPlus4Field = new TextBox();
            zipPlus4Field.Name = fieldsPrefix + "zipPlus4"; zipPlus4Field.Tag = layoutGrid.Name; zipPlus4Field.Height = 20; zipPlus4Field.Width = 50;
            zipPlus4Field.FontSize = 12; zipPlus4Field.Padding = new Thickness(0); zipPlus4Field.Margin = new Thickness(0);
            zipPlus4Field.VerticalAlignment = VerticalAlignment.Center; zipPlus4Field.HorizontalAlignment = HorizontalAlignment.Left;
            zipPlus4Field.TextWrapping = TextWrapping.NoWrap;
            if (!String.IsNullOrEmpty(zipPlus4Value)) { zipPlus4Field.Text = zipPlus4Value; }

            // display field border

            brdr = new Border(); brdr.Name = fieldsPrefix + "zipPlus4_brdr"; brdr.BorderThickness = new Thickness(1);
            brdr.HorizontalAlignment = HorizontalAlignment.Left; brdr.BorderBrush = Brushes.Transparent; brdr.Child = zipPlus4Field;
            Grid.SetRow(brdr, 0); Grid.SetColumn(brdr, 2); compositeControlGrid.Children.Add(brdr);
            // Only standard hints put a caption under the plus-4 box; a custom hint never appears
            // there.
            if (useStandardHints)
            {
                spanLabelField = new TextBlock();
                spanLabelField.FontSize = 10; spanLabelField.Margin = new Thickness(3, -3, 0, 0); spanLabelField.Padding = new Thickness(0);
                spanLabelField.Foreground = brush_Med_BlueMetal; spanLabelField.VerticalAlignment = VerticalAlignment.Top;
                spanLabelField.HorizontalAlignment = HorizontalAlignment.Left;
                spanLabelField.TextWrapping = TextWrapping.Wrap; spanLabelField.MaxWidth = maxFieldWidth; spanLabelField.Text = "Zip Plus 4";
                Grid.SetRow(spanLabelField, 1); Grid.SetColumn(spanLabelField, 2); compositeControlGrid.Children.Add(spanLabelField);
            }

            #endregion

            // Added after the zip box, so index 0 of the result is the zip code and index 1 is the
            // plus-4 box.
            controls.Add(zipPlus4Field);

            Grid.SetRow(compositeControlGrid, topGridRow); Grid.SetColumn(compositeControlGrid, 2);
            layoutGrid.Children.Add(compositeControlGrid);

            #endregion

            return controls;
        }


        /// <summary>
        /// Builds a three-way lab-result choice: radio buttons for below detection, reported value
        /// and above detection, each with a label from settings and a text box beneath it. The
        /// buttons share GroupName fieldsPrefix plus resultDetection, so checking one clears the
        /// others, and the reported-value button starts checked. Returns six controls in visual
        /// order: below button, below value, reported button, result value, above button, above
        /// value.
        /// </summary>
        public static List<Control> add_BelowDetectionHandling_LabResultFields
          (this Grid layoutGrid, string fieldsPrefix, string labelText, string hintText, int labelWidth = 100)
        {
            List<Control> controls = new List<Control>();

            // Five settings are read at every call from the session settings. Two values prefill
            // the fixed below and above boxes; three texts label the choices.
            string belowDetectionValue = sessionInstance.sessionData.settingsData.getSetting("BelowDetectionValue");
            string aboveDetectionValue = sessionInstance.sessionData.settingsData.getSetting("AboveDetectionValue");
            string belowDetectionText = sessionInstance.sessionData.settingsData.getSetting("BelowDetectionText");
            string reportValueText = sessionInstance.sessionData.settingsData.getSetting("ReportedValueText");
            string aboveDetectionText = sessionInstance.sessionData.settingsData.getSetting("AboveDetectionText");

            // Blank test on the ParseToString result, as in the other builders.
            bool hasHint = (!String.IsNullOrWhiteSpace(hintText.ParseToString()));

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            // Same two-row pattern as add_TextBoxField: the hint row keeps a MinHeight of 8
            // whether or not a hint is shown.
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; layoutGrid.RowDefinitions.Add(gridRow);

            if (hasHint)
            {
                TextBlock hintField = new TextBlock();
                hintField.FontSize = 10; hintField.Margin = new Thickness(3, -3, 0, 0); hintField.Padding = new Thickness(0);
                hintField.Foreground = brush_Med_BlueMetal; hintField.VerticalAlignment = VerticalAlignment.Top; hintField.HorizontalAlignment = HorizontalAlignment.Left;
                // This hint has no MaxWidth, so its width is bounded only by the space column 2 is
                // given.
                hintField.TextWrapping = TextWrapping.Wrap; hintField.Text = hintText;
                Grid.SetRow(hintField, topGridRow + 1); Grid.SetColumn(hintField, 2); layoutGrid.Children.Add(hintField);
            }

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0); Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            // There is no isRequired parameter here; the required bar is always added, with 2-unit
            // margins at top and bottom.
            Border border1 = new Border();
            border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 2, 0, 2);
            border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
            border1.BorderBrush = brush_Med_BlueMetal;
            Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);

            #endregion

            #region control grid

            // Six Auto rows alternate between choice and value. Rows 0, 2 and 4 hold a radio
            // button in column 0 and its label in column 1; rows 1, 3 and 5 hold the matching text
            // box in column 1, under the label.
            Grid controlGrid = new Grid();

            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; controlGrid.RowDefinitions.Add(gridRow);

            ColumnDefinition gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; controlGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; controlGrid.ColumnDefinitions.Add(gridCol);

            #region Result - Below Detection

            RadioButton belowDetectionRB_field = new RadioButton();
            // Names end in _True and share fieldsPrefix, so a prefix of lead_ gives
            // lead_resultBelowDetection_True, lead_resultDetected_True and
            // lead_resultAboveDetection_True.
            belowDetectionRB_field.Name = fieldsPrefix + "resultBelowDetection_True";
            belowDetectionRB_field.GroupName = fieldsPrefix + "resultDetection";
            belowDetectionRB_field.IsChecked = false;
            belowDetectionRB_field.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Right alignment pushes each button against column 1, next to its label.
            belowDetectionRB_field.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Grid.SetRow(belowDetectionRB_field, 0); Grid.SetColumn(belowDetectionRB_field, 0); controlGrid.Children.Add(belowDetectionRB_field);
            controls.Add(belowDetectionRB_field);

            TextBlock labelField_below = new TextBlock();
            labelField_below.Height = 18; labelField_below.FontSize = 12;
            labelField_below.Padding = new Thickness(0); labelField_below.Margin = new Thickness(4, 0, 0, 0);
            labelField_below.VerticalAlignment = VerticalAlignment.Top; labelField_below.HorizontalAlignment = HorizontalAlignment.Left;
            labelField_below.Text = belowDetectionText;
            Grid.SetRow(labelField_below, 0); Grid.SetColumn(labelField_below, 1); controlGrid.Children.Add(labelField_below);

            TextBox belowDetectionResult = new TextBox();
            belowDetectionResult.Name = fieldsPrefix + "belowDetectionValue";   belowDetectionResult.Tag = layoutGrid.Name;
            belowDetectionResult.Height = 20; belowDetectionResult.Width = 40;
            // Left margin 11 lines up this box's edge with the result value box below. That box
            // gets a margin of 10 on its Border plus the Border's 1-unit edge.
            belowDetectionResult.FontSize = 12; belowDetectionResult.Padding = new Thickness(0); belowDetectionResult.Margin = new Thickness(11, 0, 0, 0);
            belowDetectionResult.VerticalAlignment = VerticalAlignment.Center; belowDetectionResult.HorizontalAlignment = HorizontalAlignment.Left;
            belowDetectionResult.TextWrapping = TextWrapping.NoWrap;
            belowDetectionResult.Text = belowDetectionValue;
            // Prefilled from the setting and disabled with a Gainsboro background, so it shows the
            // configured value but cannot be edited. It is placed in the grid directly, with no
            // _brdr Border.
            belowDetectionResult.IsEnabled = false;
            belowDetectionResult.Background = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro); // for styling of below detection fields set to grey
            Grid.SetRow(belowDetectionResult, 1); Grid.SetColumn(belowDetectionResult, 1); controlGrid.Children.Add(belowDetectionResult);
            controls.Add(belowDetectionResult);

            #endregion

            #region Result - Within Range

            RadioButton withinRangeRB_field = new RadioButton();
            withinRangeRB_field.Name = fieldsPrefix + "resultDetected_True";
            withinRangeRB_field.GroupName = fieldsPrefix + "resultDetection";
            // The reported-value choice is the initial selection; the other two buttons start
            // unchecked.
            withinRangeRB_field.IsChecked = true;
            withinRangeRB_field.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            withinRangeRB_field.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Grid.SetRow(withinRangeRB_field, 2); Grid.SetColumn(withinRangeRB_field, 0); controlGrid.Children.Add(withinRangeRB_field);
            controls.Add(withinRangeRB_field);

            TextBlock labelField_within = new TextBlock();
            labelField_within.Height = 18; labelField_within.FontSize = 12;
            labelField_within.Padding = new Thickness(0); labelField_within.Margin = new Thickness(4, 0, 0, 0);
            labelField_within.VerticalAlignment = VerticalAlignment.Top; labelField_within.HorizontalAlignment = HorizontalAlignment.Left;
            labelField_within.Text = reportValueText;
            Grid.SetRow(labelField_within, 2); Grid.SetColumn(labelField_within, 1); controlGrid.Children.Add(labelField_within);

            TextBox withinRangeResult = new TextBox();
            withinRangeResult.Name = fieldsPrefix + "resultValue";   withinRangeResult.Tag = layoutGrid.Name;
            withinRangeResult.Height = 20; withinRangeResult.Width = 40;
            withinRangeResult.FontSize = 12; withinRangeResult.Padding = new Thickness(0); withinRangeResult.Margin = new Thickness(0, 0, 0, 0);
            withinRangeResult.VerticalAlignment = VerticalAlignment.Center; withinRangeResult.HorizontalAlignment = HorizontalAlignment.Left;
            withinRangeResult.TextWrapping = TextWrapping.NoWrap;
            // Only the reported-value box is enabled and wrapped in a _brdr Border, which is the
            // pattern the single-field builders use.
            withinRangeResult.IsEnabled = true;

            // display field border

            Border brdr = new Border();
            brdr.Name = fieldsPrefix + "resultValue_brdr";
            // 10 units of margin plus the Border's 1-unit edge give the same 11-unit indent as the
            // disabled boxes.
            brdr.Margin = new Thickness(10, 0, 0, 0);
            brdr.BorderThickness = new Thickness(1); brdr.HorizontalAlignment = HorizontalAlignment.Left;
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = withinRangeResult;
            // The TextBox itself goes into the list, even though its Border is what is placed in
            // the grid.
            controls.Add(withinRangeResult);
            Grid.SetRow(brdr, 3); Grid.SetColumn(brdr, 1); controlGrid.Children.Add(brdr);

            #endregion

            #region Result - Above Detection

            RadioButton aboveDetectionRB_field = new RadioButton();
            aboveDetectionRB_field.Name = fieldsPrefix + "resultAboveDetection_True";
            aboveDetectionRB_field.GroupName = fieldsPrefix + "resultDetection";
            aboveDetectionRB_field.IsChecked = false;
            aboveDetectionRB_field.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            aboveDetectionRB_field.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Grid.SetRow(aboveDetectionRB_field, 4); Grid.SetColumn(aboveDetectionRB_field, 0); controlGrid.Children.Add(aboveDetectionRB_field);
            controls.Add(aboveDetectionRB_field);

            TextBlock labelField_above = new TextBlock();
            labelField_above.Height = 18; labelField_above.FontSize = 12;
            labelField_above.Padding = new Thickness(0); labelField_above.Margin = new Thickness(4, 0, 0, 0);
            labelField_above.VerticalAlignment = VerticalAlignment.Top; labelField_above.HorizontalAlignment = HorizontalAlignment.Left;
            labelField_above.Text = aboveDetectionText;
            Grid.SetRow(labelField_above, 4); Grid.SetColumn(labelField_above, 1); controlGrid.Children.Add(labelField_above);

            TextBox aboveDetectionResult = new TextBox();
            aboveDetectionResult.Name = fieldsPrefix + "aboveDetectionValue";   aboveDetectionResult.Tag = layoutGrid.Name;
            aboveDetectionResult.Height = 20; aboveDetectionResult.Width = 40;
            aboveDetectionResult.FontSize = 12; aboveDetectionResult.Padding = new Thickness(0); aboveDetectionResult.Margin = new Thickness(11, 0, 0, 0);
            aboveDetectionResult.VerticalAlignment = VerticalAlignment.Center; aboveDetectionResult.HorizontalAlignment = HorizontalAlignment.Left;
            aboveDetectionResult.TextWrapping = TextWrapping.NoWrap;
            // Prefilled and disabled the same way as the below-detection box, from the
            // AboveDetectionValue setting.
            aboveDetectionResult.Text = aboveDetectionValue;
            aboveDetectionResult.IsEnabled = false;
            aboveDetectionResult.Background = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro); // for styling of above detection fields set to grey 
            Grid.SetRow(aboveDetectionResult, 5); Grid.SetColumn(aboveDetectionResult, 1); controlGrid.Children.Add(aboveDetectionResult);
            controls.Add(aboveDetectionResult);

            #endregion

            // The six-row control grid fills column 2 of the first outer row; the outer hint, if
            // any, is in the row after it.
            Grid.SetRow(controlGrid, topGridRow); Grid.SetColumn(controlGrid, 2);
            layoutGrid.Children.Add(controlGrid);

            #endregion

            return controls;
        }

        #endregion

        #region DatePicker field

        /// <summary>
        /// DatePicker panel form: finds or creates the panel's layout grid and returns the Grid
        /// form's picker.
        /// </summary>
        public static DatePicker add_DatePickerField(this StackPanel stackPanel, string fieldId, int datePickerWidth, string labelText, string hintText, bool isRequired,
                                                     DateTime? valueDateTime = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            return add_DatePickerField(layoutGrid, fieldId, datePickerWidth, labelText, hintText, isRequired, valueDateTime, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// DockPanel form of the same hand-off.
        /// </summary>
        public static DatePicker add_DatePickerField(this DockPanel dockPanel, string fieldId, int datePickerWidth, string labelText, string hintText, bool isRequired,
                                                     DateTime? valueDateTime = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            return add_DatePickerField(layoutGrid, fieldId, datePickerWidth, labelText, hintText, isRequired, valueDateTime, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Same two-row layout as add_TextBoxField, with a DatePicker as the input, returned so the
        /// caller can read SelectedDate.
        /// </summary>
        public static DatePicker add_DatePickerField(this Grid layoutGrid, string fieldId, int datePickerWidth, string labelText, string hintText, bool isRequired,
                                                     DateTime? valueDateTime = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            bool hasHint = (!String.IsNullOrWhiteSpace(hintText.ParseToString()));

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; layoutGrid.RowDefinitions.Add(gridRow);

            if (hasHint)
            {
                TextBlock hintField = new TextBlock();
                hintField.FontSize = 10; hintField.Margin = new Thickness(3, -3, 0, 0); hintField.Padding = new Thickness(0);
                hintField.Foreground = brush_Med_BlueMetal; hintField.VerticalAlignment = VerticalAlignment.Top; hintField.HorizontalAlignment = HorizontalAlignment.Left;
                hintField.TextWrapping = TextWrapping.Wrap; hintField.MaxWidth = maxFieldWidth; hintField.Text = hintText;
                Grid.SetRow(hintField, topGridRow + 1); Grid.SetColumn(hintField, 2); layoutGrid.Children.Add(hintField);
            }

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0); Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            if (isRequired)
            {
                Border border1 = new Border();
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 1);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal; 
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region DatePicker

            DatePicker datePickerField = new DatePicker();
            datePickerField.Name = fieldId; datePickerField.Tag = layoutGrid.Name; datePickerField.Height = 20; 
            // The picker is always 111 wide and 20 high.
            datePickerField.Width = 111;
            datePickerField.FontSize = 12; datePickerField.Padding = new Thickness(0,1,0,0); datePickerField.Margin = new Thickness(0);
            datePickerField.VerticalAlignment = VerticalAlignment.Center; datePickerField.HorizontalAlignment = HorizontalAlignment.Left;
            // Only a value that is present is assigned to SelectedDate; null leaves the picker
            // with no date selected.
            if (valueDateTime.HasValue) { datePickerField.SelectedDate = valueDateTime.Value; }

            // display field border

            Border brdr = new Border(); brdr.Name = fieldId + "_brdr"; brdr.BorderThickness = new Thickness(1); 
            brdr.HorizontalAlignment = HorizontalAlignment.Left;
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = datePickerField;
            // As with text boxes, the picker sits inside a transparent fieldId_brdr Border in
            // column 2.
            Grid.SetRow(brdr, topGridRow); Grid.SetColumn(brdr, 2); layoutGrid.Children.Add(brdr);

            #endregion

            return datePickerField;
        }

        #endregion

        #region ComboBox field

        /// <summary>
        /// ComboBox panel form: finds or creates the layout grid and returns the Grid form's combo.
        /// </summary>
        public static ComboBox add_ComboBoxField(this StackPanel stackPanel, string fieldId, int dropdownWidth, string labelText, string hintText, bool isRequired,
                                                 string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = stackPanel.get_FieldsGrid();

            return add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
        }
        public static ComboBox add_ComboBoxField(this DockPanel dockPanel, string fieldId, int dropdownWidth, string labelText, string hintText, bool isRequired,
                                                 string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            Grid layoutGrid = dockPanel.get_FieldsGrid();

            return add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
        }
        /// <summary>
        /// Creates an empty ComboBox in the standard two-row layout and returns it. No items are
        /// supplied here: the caller, or one of the geo, facility or item-list builders below
        /// (which all start from this method), fills ItemsSource.
        /// </summary>
        public static ComboBox add_ComboBoxField(this Grid layoutGrid, string fieldId, int dropdownWidth, string labelText, string hintText, bool isRequired,
                                                 string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            bool hasHint = (!String.IsNullOrWhiteSpace(hintText.ParseToString()));

            Brush brush_Med_BlueMetal = (Brush)Application.Current.MainWindow.FindResource("br_Med_BlueMetal");
            int topGridRow = layoutGrid.RowDefinitions.Count;

            #region Grid layout

            RowDefinition gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; layoutGrid.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition(); gridRow.Height = GridLength.Auto; gridRow.MinHeight = 8; layoutGrid.RowDefinitions.Add(gridRow);

            if (hasHint)
            {
                TextBlock hintField = new TextBlock();
                hintField.FontSize = 10; hintField.Margin = new Thickness(3, -3, 0, 0); hintField.Padding = new Thickness(0);
                hintField.Foreground = brush_Med_BlueMetal;  hintField.VerticalAlignment = VerticalAlignment.Top; hintField.HorizontalAlignment = HorizontalAlignment.Left;
                hintField.TextWrapping = TextWrapping.Wrap; hintField.MaxWidth = maxFieldWidth; hintField.Text = hintText;
                Grid.SetRow(hintField, topGridRow + 1); Grid.SetColumn(hintField, 2); layoutGrid.Children.Add(hintField);
            }

            TextBlock labelField = new TextBlock();
            labelField.FontSize = 12; labelField.VerticalAlignment = VerticalAlignment.Top;
            labelField.HorizontalAlignment = HorizontalAlignment.Left; labelField.Padding = new Thickness(0, 1, 3, 0);
            labelField.TextWrapping = TextWrapping.Wrap; labelField.Width = labelWidth; labelField.Text = labelText;
            Grid.SetRow(labelField, topGridRow); Grid.SetColumn(labelField, 0);  Grid.SetRowSpan(labelField, 2);
            layoutGrid.Children.Add(labelField);

            if (isRequired)
            {
                Border border1 = new Border();
                border1.BorderThickness = new Thickness(3, 0, 0, 0); border1.Margin = new Thickness(0, 1, 0, 1);
                border1.VerticalAlignment = VerticalAlignment.Stretch; border1.HorizontalAlignment = HorizontalAlignment.Left;
                border1.BorderBrush = brush_Med_BlueMetal; 
                Grid.SetRow(border1, topGridRow); Grid.SetColumn(border1, 1); layoutGrid.Children.Add(border1);
            }

            #endregion

            #region ComboBox

            ComboBox combBxField = new ComboBox();
            combBxField.Name = fieldId; combBxField.Tag = layoutGrid.Name; combBxField.Height = 20;
            // Same width rule as text boxes: a dropdownWidth that does not come out positive falls
            // back to maxFieldWidth.
            if (dropdownWidth.Parse<int>(0) > 0) {
                combBxField.Width = dropdownWidth;
            } else { combBxField.Width = maxFieldWidth; }
            // Padding 3 left and 2 top offsets the selected text inside the 20-unit-high box.
            combBxField.FontSize = 12; combBxField.Padding = new Thickness(3,2,0,0); combBxField.Margin = new Thickness(0);
            combBxField.VerticalAlignment = VerticalAlignment.Center; combBxField.HorizontalAlignment = HorizontalAlignment.Left;
            // SelectedValue is set here before the combo has any items. The builders below set it
            // again after ItemsSource and SelectedValuePath are in place, so it can be matched
            // against item values.
            if (!String.IsNullOrEmpty(selectedValue)) { combBxField.SelectedValue = selectedValue; }

            // display field border

            Border brdr = new Border(); brdr.Name = fieldId + "_brdr"; brdr.BorderThickness = new Thickness(1); brdr.HorizontalAlignment = HorizontalAlignment.Left;
            brdr.BorderBrush = Brushes.Transparent; brdr.Child = combBxField;
            Grid.SetRow(brdr, topGridRow); Grid.SetColumn(brdr, 2); layoutGrid.Children.Add(brdr);

            #endregion

            return combBxField;
        }

        #region geoLocation

        /// <summary>
        /// Country dropdown built on add_ComboBoxField. It holds an empty-valued placeholder, then
        /// one item per country in session order, each shown by name. submittedValueType picks the
        /// value behind each item: codeValue gives ISO3, abbrev gives ISO2, geoName gives the name
        /// itself.
        /// </summary>
        public static ComboBox add_geoCountry_ComboBoxField(this Grid layoutGrid, string fieldId, bool isEditable, geoListValueType submittedValueType, int dropdownWidth,
                                                            string labelText, string hintText, bool isRequired, string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
            List<valuedListItem> dropdownList = new List<valuedListItem>();

            dropdownList.Add(new valuedListItem("", "Please Select ..."));
            // The session's country collection is read at call time; the items form a new list and
            // are not refreshed if that collection changes later.
            foreach(models.geoCountry nxtCountry in sessionInstance.sessionData.allCountries.countries) {
                if (submittedValueType==geoListValueType.codeValue) {
                    dropdownList.Add(new valuedListItem(nxtCountry.ISO3, nxtCountry.name));
                } else if (submittedValueType == geoListValueType.abbrev) {
                    dropdownList.Add(new valuedListItem(nxtCountry.ISO2, nxtCountry.name));
                } else {
                    dropdownList.Add(new valuedListItem(nxtCountry.name, nxtCountry.name));
                }
            }
            combBxField.ItemsSource = dropdownList;
            combBxField.SelectedValuePath = "value";
            // Items are shown through their text property and selected through value. A
            // selectedValue must be in the submitted form, for example an ISO3 code when codeValue
            // is used.
            combBxField.DisplayMemberPath = "text";
            // A blank selectedValue selects index 0, which is always the empty-valued placeholder.
            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                combBxField.SelectedValue = selectedValue;
            }
            // isEditable lets the user type into the box, and StaysOpenOnEdit keeps the drop-down
            // open while typing. Both are set only after the selection.
            if (isEditable) {
                combBxField.IsEditable = true;
                combBxField.StaysOpenOnEdit = true;
            }
            return combBxField;
        }

        /// <summary>
        /// Region dropdown over every region in the session, with displayed text and submitted
        /// value chosen independently. For example, displayed abbrev with submitted codeValue gives
        /// items whose text is the abbreviation and whose value is regionCode.
        /// </summary>
        public static ComboBox add_geoRegion_ComboBoxField(this Grid layoutGrid, string fieldId, bool isEditable,  geoListValueType displayedValueType, 
                                                           geoListValueType submittedValueType, int dropdownWidth, string labelText, string hintText, bool isRequired,
                                                           string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
            List<valuedListItem> dropdownList = new List<valuedListItem>();
            // With abbreviations displayed, the placeholder shows blank text; for codes or names
            // it shows Please Select .... Its value is empty in both cases.
            if (displayedValueType==geoListValueType.abbrev) {
                dropdownList.Add(new valuedListItem("", ""));
            } else {
                dropdownList.Add(new valuedListItem("", "Please Select ..."));
            }
            // Both strings are reassigned on every pass through the loop, so nothing carries over
            // from one region to the next.
            string displayedValue = string.Empty;
            string submittedValue = string.Empty;
            foreach (models.geoRegion nxtRegion in sessionInstance.sessionData.allRegions) {
                if (displayedValueType == geoListValueType.codeValue) {
                    displayedValue = nxtRegion.regionCode;
                } else if (displayedValueType == geoListValueType.abbrev) {
                    displayedValue = nxtRegion.abbrev;
                } else {
                    displayedValue = nxtRegion.name;
                }
                if (submittedValueType == geoListValueType.codeValue) {
                    submittedValue = nxtRegion.regionCode;
                } else if (submittedValueType == geoListValueType.abbrev) {
                    submittedValue = nxtRegion.abbrev;
                } else {
                    submittedValue = nxtRegion.name;
                }
                dropdownList.Add(new valuedListItem(submittedValue, displayedValue));
            }
            combBxField.ItemsSource = dropdownList;
            combBxField.SelectedValuePath = "value";
            combBxField.DisplayMemberPath = "text";
            // Blank selectedValue picks the placeholder at index 0; otherwise the item whose value
            // matches, in the submittedValueType form.
            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                combBxField.SelectedValue = selectedValue;
            }
            if (isEditable) {
                combBxField.IsEditable = true;
                combBxField.StaysOpenOnEdit = true;
            }
            return combBxField;
        }

        /// <summary>
        /// Sub-region dropdown fed from the session's active region at call time, so it lists only
        /// that region's sub-regions and is not rebuilt if the active region changes later.
        /// codeValue submits subregionCode; any other value type, abbrev included, submits the
        /// name.
        /// </summary>
        public static ComboBox add_geoSubRegion_ComboBoxField(this Grid layoutGrid, string fieldId, bool isEditable, geoListValueType submittedValueType,
                                                              int dropdownWidth, string labelText, string hintText,
                                                              bool isRequired, string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
            List<valuedListItem> dropdownList = new List<valuedListItem>();

            dropdownList.Add(new valuedListItem("", "Please Select ..."));
            // activeRegion must be set before this call, since its subregions are read directly.
            foreach (models.geoSubRegion nxtSubRegion in sessionInstance.sessionData.activeRegion.subregions) {
                if (submittedValueType == geoListValueType.codeValue) {
                    dropdownList.Add(new valuedListItem(nxtSubRegion.subregionCode, nxtSubRegion.name));
                } else {
                    dropdownList.Add(new valuedListItem(nxtSubRegion.name, nxtSubRegion.name));
                }
            }
            combBxField.ItemsSource = dropdownList;
            combBxField.SelectedValuePath = "value";
            combBxField.DisplayMemberPath = "text";

            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                combBxField.SelectedValue = selectedValue;
            }
            if (isEditable) {
                combBxField.IsEditable = true;
                combBxField.StaysOpenOnEdit = true;
            }
            return combBxField;
        }

        /// <summary>
        /// City dropdown from the active region's cities, shown and submitted by name. Repeated
        /// names are skipped, keeping the first. The comparison is exact and case-sensitive, so Oak
        /// and oak would both appear.
        /// </summary>
        public static ComboBox add_geoCity_ComboBoxField(this Grid layoutGrid, string fieldId, bool isEditable,  int dropdownWidth, string labelText, string hintText,
                                                         bool isRequired, string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
            List<valuedListItem> dropdownList = new List<valuedListItem>();

            dropdownList.Add(new valuedListItem("", "Please Select ..."));
            // Tracks names already added; only the first city with a given name produces an item.
            List<string> existingCities = new List<string>();
            foreach (models.geoCity nxtCity in sessionInstance.sessionData.activeRegion.cities) {
                if (!existingCities.Contains(nxtCity.name)) {
                    dropdownList.Add(new valuedListItem(nxtCity.name, nxtCity.name));
                    existingCities.Add(nxtCity.name);
                }
            }
            combBxField.ItemsSource = dropdownList;
            combBxField.SelectedValuePath = "value";
            combBxField.DisplayMemberPath = "text";

            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                // A given selection is applied through Text rather than SelectedValue.
                combBxField.Text = selectedValue;
            }
            if (isEditable) {
                combBxField.IsEditable = true;
                combBxField.StaysOpenOnEdit = true;
            }
            return combBxField;
        }

        /// <summary>
        /// Postal code dropdown from the active region's postcodes strings. Each string is both
        /// text and value, and repeated strings are dropped as for cities.
        /// </summary>
        public static ComboBox add_geoPostalCode_ComboBoxField(this Grid layoutGrid, string fieldId, bool isEditable, int dropdownWidth, string labelText, string hintText,
                                                               bool isRequired, string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);
            List<valuedListItem> dropdownList = new List<valuedListItem>();

            dropdownList.Add(new valuedListItem("", "Please Select ..."));
            List<string> existingPostalCodes = new List<string>();
            foreach (string nxtPostalCode in sessionInstance.sessionData.activeRegion.postcodes) {
                if (!existingPostalCodes.Contains(nxtPostalCode)) {
                    dropdownList.Add(new valuedListItem(nxtPostalCode, nxtPostalCode));
                    existingPostalCodes.Add(nxtPostalCode);
                }
            }
            combBxField.ItemsSource = dropdownList;
            combBxField.SelectedValuePath = "value";
            combBxField.DisplayMemberPath = "text";
            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                // As with cities, a given postal code is applied through Text.
                combBxField.Text = selectedValue;
            }
            if (isEditable) {
                combBxField.IsEditable = true;
                combBxField.StaysOpenOnEdit = true;
            }
            return combBxField;
        }

        #endregion

        #region physicianFacility

        /// <summary>
        /// Builds a physician or facility dropdown whose control name comes from the type rather
        /// than the caller; for example CarePhysician always gives carePhysician_id. Items come
        /// from a selector view model's list, shown by name and selected by id. LostFocus is hooked
        /// to the main window's validation handler.
        /// </summary>
        public static ComboBox add_physicianFacility_ComboBoxField(this Grid layoutGrid, models.physicianFacilityType physFacType, int dropdownWidth,
                                                         string labelText, string hintText, bool isRequired,
                                                         string selectedValue = null, int labelWidth = 100, int maxFieldWidth = 182)
        {
            string controlName = string.Empty;
            switch (physFacType) {
                case models.physicianFacilityType.CarePhysician: controlName = "carePhysician_id"; break;
                case models.physicianFacilityType.OtherPhysician: controlName = "otherPhysician_id"; break;
                case models.physicianFacilityType.CollectionFacility: controlName = "collectionFacility_id"; break;
                case models.physicianFacilityType.AnalysisFacility: controlName = "analysisFacility_id"; break;
                case models.physicianFacilityType.OtherFacility: controlName = "otherFacility_id"; break;
                case models.physicianFacilityType.ReportingFacility: controlName = "reportingFacility_id"; break;
                // A type not listed above gets a new ComboBox that is returned without adding rows
                // or any control to layoutGrid.
                default:
                    return new ComboBox();
            }
            
            ComboBox combBxField = add_ComboBoxField(layoutGrid, controlName,  dropdownWidth, labelText, hintText, isRequired, selectedValue, labelWidth, maxFieldWidth);

            // Each listed type reuses a list held on the MainWindow type, so every combo of that
            // type shares one source. ReportingFacility instead gets a new view model at each
            // call.
            physicianFacilitySelector_viewModel selector;
            switch (physFacType) {
                case models.physicianFacilityType.CarePhysician:    selector = MainWindow.carePhysList; break;
                case models.physicianFacilityType.OtherPhysician:   selector = MainWindow.otherPhysList; break;
                case models.physicianFacilityType.CollectionFacility: selector = MainWindow.collectionFacList; break;
                case models.physicianFacilityType.AnalysisFacility: selector = MainWindow.analysisFacList; break;
                case models.physicianFacilityType.OtherFacility: selector = MainWindow.otherFacList; break;
                default: selector = new physicianFacilitySelector_viewModel(models.physicianFacilityType.ReportingFacility); break;
            }

            Binding bindToSource = new Binding();
            bindToSource.Source = selector.observablePhysFacList;
            // With OneTime the binding reads observablePhysFacList once when applied and keeps
            // that collection object as ItemsSource, without re-reading the property afterward.
            bindToSource.Mode = System.Windows.Data.BindingMode.OneTime;
            combBxField.SetBinding(ComboBox.ItemsSourceProperty, bindToSource);
            combBxField.SelectedValuePath = "id";
            combBxField.DisplayMemberPath = "name";
            // Blank selectedValue selects the first item of the bound list. Otherwise the combo
            // looks for the item whose id equals selectedValue.
            if (String.IsNullOrWhiteSpace(selectedValue)) {
                combBxField.SelectedIndex = 0;
            } else {
                combBxField.SelectedValue = selectedValue;
            }

            // The cast requires the application's main window to be a MainWindow. The handler is
            // attached to this new combo each time the method runs.
            MainWindow thisWindow = (MainWindow)Application.Current.MainWindow;
            combBxField.LostFocus += thisWindow.validateFormField_OnLostFocus;  // handle validation syncronization for backing data object

            return combBxField;
        }

        #endregion

        #region itemList based

        /// <summary>
        /// Builds a dropdown from a named list in session list data. Names are matched
        /// case-insensitively by lowering both, so listIdentifier must not be null. When no list
        /// matches, the empty ComboBox from add_ComboBoxField is returned with no items.
        /// </summary>
        public static ComboBox add_itemList_ComboBoxField(this Grid layoutGrid, string fieldId, string listIdentifier, int dropdownWidth,
                                                          string labelText, string hintText, bool isRequired, int labelWidth = 100, int maxFieldWidth = 182)
        {
            // Null is passed as the selected value: selection here comes only from the list's
            // default flag.
            ComboBox combBxField = add_ComboBoxField(layoutGrid, fieldId, dropdownWidth, labelText, hintText, isRequired, null, labelWidth, maxFieldWidth);
            models.itemList matchingList = sessionInstance.sessionData.listData.lists.FirstOrDefault(x => x.listName.ToLower() == listIdentifier.ToLower());
            if (matchingList != null) {
                List<valuedListItem> dropdownList = new List<valuedListItem>();
                int? selectedItem = null;
                int itemCount = 0;
                // The first pass records the index of the default item. If several items are
                // marked default, the last one wins.
                foreach (models.listItem listItem in matchingList.items) {
                    if (listItem.isDefault == true) selectedItem = itemCount;
                    itemCount += 1;
                }
                // A placeholder is added only when no item is a default, which keeps the recorded
                // index valid. With items A, B (default), C, the list is A, B, C and index 1
                // selects B. With no default, the list is placeholder, A, B, C and index 0 selects
                // the placeholder.
                if (!selectedItem.HasValue) dropdownList.Add(new valuedListItem("", "Please Select ..."));
                foreach (models.listItem listItem in matchingList.items) {
                    dropdownList.Add(new valuedListItem(listItem.value, listItem.text));
                }
                combBxField.ItemsSource = dropdownList;
                combBxField.SelectedValuePath = "value";
                combBxField.DisplayMemberPath = "text";
                if (!selectedItem.HasValue) {
                    combBxField.SelectedIndex = 0;
                } else {
                    combBxField.SelectedIndex = selectedItem.Parse<int>(0);
                }

            }
            return combBxField;
        }

        #endregion

        #endregion

        #region utils

        /// <summary>
        /// Reads back every TextBox under the panel, at any depth, as identifier/value pairs taken
        /// from Name and Text. Only TextBox objects are collected, including subclasses and any
        /// TextBox inside an applied control template, in the depth-first order of findControls.
        /// </summary>
        public static List<models.formField> get_FormFields(this StackPanel stackPanel)
        {
            List<models.formField> formFields = new List<models.formField>();
            foreach (TextBox nxtTextBox in findControls<TextBox>(stackPanel)) {
                formFields.Add(new models.formField() { identifier=nxtTextBox.Name, value=nxtTextBox.Text });
            }
            return formFields;
        }

        public static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent is valid.
            if (parent == null) { return null; }
            // Stays null unless a match is found; it is also null when the search ends without a
            // match.
            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                // A child that is not a T is searched recursively, and the loop stops as soon as
                // that search returns a match. A T with the wrong name is skipped without looking
                // inside it. An empty or null childName accepts the first T found.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // If the child's name is set for search string
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is of the request name
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if found, cast child (note this will return an object of type T)
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found. return first matching instance
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }

        public static T findControl<T>(DependencyObject depObj, string controlName) where T : DependencyObject
        {
            // return first control found in nested hierarchy

            T foundControl = null;
            // A null or blank name returns null without searching. The name is lowered once here
            // and compared against each candidate's lowered Name, so the match ignores case.
            if (!string.IsNullOrWhiteSpace(controlName)) {
                controlName = controlName.ToLower();
                if (depObj != null) {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++) {
                        DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                        if (child != null && child is T) {
                            // Matching children are cast to FrameworkElement to read Name, so T
                            // must be a FrameworkElement type. A T whose name differs is not
                            // searched inside; only non-T children are descended into.
                            if (((FrameworkElement)child).Name.ToLower() == controlName) {
                                foundControl = (T)child; 
                                break;
                            }
                        } else {
                            foundControl = findControl<T>(child, controlName); 
                            if (foundControl != null) break;                    // return control found
                        }
                    }
                }
            }
            return foundControl;
        }

        /// <summary>
        /// Lazy depth-first iterator that yields every T under depObj, parent before its children.
        /// Unlike the single-result searches, it also descends into children that are themselves T,
        /// so nested matches are returned too. Nothing is walked until the result is enumerated.
        /// </summary>
        public static IEnumerable<T> findControls<T>(DependencyObject depObj) where T : DependencyObject
        {
            // return controls found in nested hierarchy

            if (depObj != null) {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++) {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T) {
                        yield return (T)child;
                    }
                    // Each child's own matches are yielded before the loop moves to the next
                    // sibling.
                    foreach (T childOfChild in findControls<T>(child)) {
                        yield return childOfChild;
                    }
                }
            }
        }

        //retrieve first visual child of parent
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Returns the first T in depth-first order: each child is tested, then searched,
            // before the next sibling is checked. Returns default(T), which is null, when nothing
            // matches. Each child is cast to Visual, so the tree under parent must contain only
            // Visual objects.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static Grid get_FieldsGrid(this StackPanel stackPanel)
        {
            // Looks only at direct visual children for a Grid whose Name ends with _layoutGrid,
            // and uses the first such grid found.
            Grid fieldsGrid = null;

            string layoutGridSuffix = "_layoutGrid";
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(stackPanel); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(stackPanel, i);
                if (child != null && child is Grid) {
                    fieldsGrid = (Grid)child;
                    if (fieldsGrid.Name.EndsWith(layoutGridSuffix)) {
                        break;
                    } else {
                        // Grids that do not match are cleared, so the result stays null unless a
                        // matching grid is found.
                        fieldsGrid = null;
                    }
                }
            }
            if (fieldsGrid == null) {
                // If no grid matches, a new one named after the panel plus _layoutGrid is created
                // and appended, so a panel named contact gets contact_layoutGrid. An unnamed panel
                // gives a grid named _layoutGrid.
                fieldsGrid = _createLayoutGrid(stackPanel.Name + layoutGridSuffix);
                stackPanel.Children.Add(fieldsGrid);
            }
            return fieldsGrid;
        }

        /// <summary>
        /// Same search and create-on-miss logic as the StackPanel form, applied to a DockPanel's
        /// direct children.
        /// </summary>
        public static Grid get_FieldsGrid(this DockPanel dockPanel)
        {
            Grid fieldsGrid = null;

            string layoutGridSuffix = "_layoutGrid";
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dockPanel); i++) {
                DependencyObject child = VisualTreeHelper.GetChild(dockPanel, i);
                if (child != null && child is Grid) {
                    fieldsGrid = (Grid)child;
                    if (fieldsGrid.Name.EndsWith(layoutGridSuffix)) {
                        break;
                    } else {
                        fieldsGrid = null;
                    }
                }
            }
            if (fieldsGrid == null) {
                fieldsGrid = _createLayoutGrid(dockPanel.Name + layoutGridSuffix);
                dockPanel.Children.Add(fieldsGrid);
            }
            return fieldsGrid;
        }

        /// <summary>
        /// Finds or creates a field grid inside one cell of a parent grid. The suffix carries the
        /// cell, so row 2 column 1 gives _layoutGrid_2_1; each cell gets its own layout grid, and
        /// repeated calls for the same cell reuse it.
        /// </summary>
        public static Grid get_FieldsGrid(this Grid parentGrid, int parentGridRow, int parentGridColumn)
        {
            Grid fieldsGrid = null;

            string layoutGridSuffix = "_layoutGrid_" + parentGridRow.ToString() + "_" + parentGridColumn.ToString();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parentGrid); i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parentGrid, i);
                if (child != null && child is Grid) {
                    fieldsGrid = (Grid)child;
                    if (fieldsGrid.Name.EndsWith(layoutGridSuffix)) {
                        break;
                    } else {
                        fieldsGrid = null;
                    }
                }
            }
            if (fieldsGrid == null) {
                fieldsGrid = _createLayoutGrid(parentGrid.Name + layoutGridSuffix);
                // A new grid is placed in the requested cell before it is added, so the search
                // above finds it there next time by name.
                Grid.SetRow(fieldsGrid, parentGridRow); Grid.SetColumn(fieldsGrid, parentGridColumn);
                parentGrid.Children.Add(fieldsGrid);
            }
            return fieldsGrid;
        }

        /// <summary>
        /// Every layout grid starts with three columns and no rows: Auto for labels, a fixed 5 for
        /// the required bar, and Auto for inputs. The builders add rows themselves and rely on this
        /// column order, 0, 1 and 2.
        /// </summary>
        static Grid _createLayoutGrid(string gridId)
        {
            // Top-left alignment makes the grid take only the size its rows and columns need
            // rather than stretching to fill the panel.
            Grid newGrid = new Grid() { Name = gridId, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top };
            ColumnDefinition gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; newGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = new GridLength(5); newGrid.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition(); gridCol.Width = GridLength.Auto; newGrid.ColumnDefinitions.Add(gridCol);
            return newGrid;
        }
        #endregion
    }
}
