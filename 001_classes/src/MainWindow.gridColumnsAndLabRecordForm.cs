using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using static DorveDor.MainWindow;

namespace DorveDor
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Runs once per generated column. The try/catch around the whole body logs any failure and
    /// lets generation go on, so a column can end up only partly styled.
    /// </summary>
    private void dg_appUsers_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      try
      {
        var headerStyle = new Style();

        // Read before Width changes, so MinWidth stops the column from shrinking below the width
        // it has at this point once it becomes star-sized.
        double actWidth = e.Column.ActualWidth;

        switch (e.PropertyName)
        {
          case ("id"):
            {
              e.Column.Visibility = Visibility.Hidden;
              break;
            }
          case "Full Name":
            {
              headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));

              e.Column.HeaderStyle = headerStyle;

              e.Column.MinWidth = actWidth;
              // Star widths split spare space by ratio. With Full Name at 2* and each extension
              // column at 0.5*, Full Name gets four times an extension column's share.
              e.Column.Width = new DataGridLength(2, DataGridLengthUnitType.Star);
              break;
            }

          case "Phone Number":
          case "Fax Number":
            {
              headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));

              e.Column.HeaderStyle = headerStyle;

              // The resource named rightAlignCell must exist. The cast below expects a text
              // column. The pattern lays out ten digits, so a numeric 5551234567 shows as (555)
              // 123-4567.
              e.Column.CellStyle = FindResource("rightAlignCell") as System.Windows.Style;

              (e.Column as DataGridTextColumn).Binding.StringFormat = "(000) 000-0000";

              break;
            }
          case "Ext.":
          case "Fax Ext.":
            {
              headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));

              e.Column.HeaderStyle = headerStyle;

              e.Column.CellStyle = FindResource("rightAlignCell") as Style;

              e.Column.MinWidth = actWidth;
              e.Column.Width = new DataGridLength(0.5, DataGridLengthUnitType.Star);
              break;
            }

        }
      }
      catch(Exception err) { logging.log_exception("MainWindow.dg_appUsers_OnAutoGeneratingColumn() : Column Formatting Error.",err); }
    }
    //
    private void dg_physFac_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      try
      {
        // Every bool property is hidden before the name switch, so no case below ever sees a bool
        // column.
        if (e.PropertyType == typeof(bool))
        {
          e.Column.Visibility = Visibility.Hidden;
        }
        else
        {
          var headerStyle = new Style();

          double actWidth = e.Column.ActualWidth;

          switch (e.PropertyName)
          {
            case ("id"):
            case ("physFacType"):
              {
                e.Column.Visibility = Visibility.Hidden;
                break;
              }
            case "PhysicianContact":
              {
                headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
                e.Column.HeaderStyle = headerStyle;
                // Only the header text changes; the switch and the binding still use the property
                // name.
                e.Column.Header = "Physician / Contact";
                e.Column.MinWidth = actWidth;
                e.Column.Width = new DataGridLength(2, DataGridLengthUnitType.Star);
                break;
              }
            case "Facility":
              {
                headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
                e.Column.HeaderStyle = headerStyle;
                e.Column.MinWidth = actWidth;
                e.Column.Width = new DataGridLength(2, DataGridLengthUnitType.Star);
                break;
              }

            case "Phone Number":
              {
                headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
                e.Column.HeaderStyle = headerStyle;
                e.Column.MinWidth = actWidth;
                e.Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                e.Column.CellStyle = FindResource("rightAlignCell") as System.Windows.Style;
                (e.Column as DataGridTextColumn).Binding.StringFormat = "(000) 000-0000";
                break;
              }
            case "State":
              {
                e.Column.MinWidth = actWidth;
                e.Column.Width = new DataGridLength(0.5, DataGridLengthUnitType.Star);
                break;
              }
            // Columns that aren't listed get 1*, the same share as Phone Number. State at 0.5*
            // gets half of that.
            default:
              {
                e.Column.MinWidth = actWidth;
                e.Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                break;
              }
          }
        }
      }
      catch(Exception err) { logging.log_exception("MainWindow.dg_physFac_OnAutoGeneratingColumn() : Column Formatting Error.",err); }
    }
    //
    private void dg_labRecords_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      // Identifier columns are hidden and return at once, so they skip the schema lookup and
      // formatting below.
      switch (e.PropertyName)
      {
        //TABLE/ XML FILE IDENTIFIERS
        case ("id"):
          {
            e.Column.Visibility = Visibility.Hidden;
            return;
          }
        case ("isComplete"):
          {
            e.Column.Visibility = Visibility.Hidden;
            return;
          }
      }
      // Finds the schema field whose outputName equals the generated property name. Columns with
      // no match keep default styling.
      var field = sessionInstance.sessionData.recordSchema.fields.Find(x => x.outputName == e.PropertyName);
      if (field != null)
      {
        // Required fields get a header in the br_Med_BlueMetal brush and demibold weight. This
        // handler has no try/catch, so a missing resource throws to the caller.
        if (field.allowEmpty == false)
        {
          Style hStyle = new Style();
          System.Windows.Media.Brush foreColor = (System.Windows.Media.Brush)this.FindResource("br_Med_BlueMetal");
          hStyle.Setters.Add(new Setter(Control.ForegroundProperty, foreColor));
          hStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.DemiBold));
          e.Column.HeaderStyle = hStyle;
        }
        if (field.fieldType == models.fieldDataType.numeric) {
          e.Column.CellStyle = FindResource("rightAlignCell") as System.Windows.Style;
        }
      }
      // Only DateTime columns that match a schema field get the month/day/four-digit-year format.
      if (e.PropertyType == typeof(DateTime))
      {
        if (field != null)
        {
          ((DataGridTextColumn)e.Column).Binding.StringFormat = "MM/dd/yyyy";
        }

      }
    }
    //
    public void renderLabRecordForm()
    {
      // Clearing the children and the row and column definitions of all three grids lets repeated
      // calls rebuild the form without leftover controls.
      labRec_grid_formFields_1.Children.Clear();
      labRec_grid_formFields_1.RowDefinitions.Clear();
      labRec_grid_formFields_1.ColumnDefinitions.Clear();

      labRec_grid_formFields_2.Children.Clear();
      labRec_grid_formFields_2.RowDefinitions.Clear();
      labRec_grid_formFields_2.ColumnDefinitions.Clear();

      labRec_grid_formFields_3.Children.Clear();
      labRec_grid_formFields_3.RowDefinitions.Clear();
      labRec_grid_formFields_3.ColumnDefinitions.Clear();

      // True only until the first field is rendered, which marks that field's control to receive
      // focus.
      bool setAsFocusControl = true;

      // All six flags start false on each render and pass by ref to every renderLabRecordField
      // call, so a value set for one field is seen when later fields render.
      bool aliquotOneHasFirstRun = false;
      bool aliquotOneHasSecondRun = false;
      bool aliquotOneHasThirdRun = false;

      bool aliquotTwoHasFirstRun = false;
      bool aliquotTwoHasSecondRun = false;
      bool aliquotTwoHasThirdRun = false;

      //ASCERTAIN ORDER FOR FIELD DISPLAY
      List<models.labRecordField> fl = session.recordSchema.fields;
      // Sorts the schema's own list in place, by displayColumn and then by displayOrder. For
      // example, column 1 order 5 comes before column 2 order 1. Fields with the same column and
      // order have no fixed relative order.
      fl.Sort(delegate (models.labRecordField lr1, models.labRecordField lr2) {
        var z = lr1.displayColumn.CompareTo(lr2.displayColumn);
        if (z != 0)
          return z;
        else 
        return lr1.displayOrder.CompareTo(lr2.displayOrder);
      });
      //SEASON TO TASTE
      foreach (models.labRecordField field in fl) {
              // Fields with a zero or negative column or order are left off the form.
              if (field.displayColumn > 0 && field.displayOrder > 0)
              {
                renderLabRecordField(field, ref setAsFocusControl, ref aliquotOneHasFirstRun, ref aliquotOneHasSecondRun, ref aliquotOneHasThirdRun, ref aliquotTwoHasFirstRun, ref aliquotTwoHasSecondRun, ref aliquotTwoHasThirdRun);
                // Set to false after the first rendered field, whatever the callee did with it, so
                // only one field per render is flagged for focus.
                if (setAsFocusControl == true) { setAsFocusControl = false; }
              }
      }

    }
  }
}
