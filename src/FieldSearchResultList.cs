/*
 * A WinForms control that shows field search results in two views of one DataTable: a grid and a
 * multi-line preview list. Callers add rows with AddResults or AddResult, or replace the contents
 * with a single message row through SetInfoMessage. Each result row stores its IField beside the
 * display columns. ShowMoreDetails picks the visible view and carries selection and scroll
 * position across to it. Selection, double-click and reaching the end of either view are raised
 * again as SelectedResult, DoubleClickResult and NeedMoreData, the last so the owner can load
 * further results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;

using Talrotro.OfficeTools;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.Resources;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.FieldsSearchTool
{
  public class FieldSearchResultList : UserControl
  {
    public delegate void SelectedResultHandler(IField field);

    public delegate void NeedMoreDataHandler();

    /// <summary>
    /// Cap for _numberOfFieldTypesShown; the formatting and painting handlers both stop at the
    /// smaller of this cap and a row's type count.
    /// </summary>
    private const int MAX_NUMBER_OF_FIELD_TYPES_SHOWN = 2;

    private readonly string MSG_NOT_FOUND = Properties.Resources.NoMatchesFound;
    private readonly string MSG_MORE_FIELDS = Properties.Resources.MoreFields;
    private bool moreDetailsShown = false;

    /// <summary>
    /// Starts at zero, so no type icons or type text appear until NumberOfFieldTypesShown is
    /// called.
    /// </summary>
    private int _numberOfFieldTypesShown;
    /// <summary>
    /// GetFieldTypes reads this when a row is added, so changing the mode later leaves existing
    /// rows unchanged.
    /// </summary>
    private bool _fieldsSearchToolMode;

    /// <summary>
    /// Backing table shared by both views; a row index in either view is an index into its
    /// DefaultView.
    /// </summary>
    private DataTable _displayData = null;

    public FieldSearchResultList()
    {
      InitializeComponent();

      InitDisplayData();
      InitDataBindings();
    }


    // public properties
    public event EventHandler DoubleClickResult;

    public event SelectedResultHandler SelectedResult;

    public event NeedMoreDataHandler NeedMoreData;

    public bool MultiSelect
    {
      get
      {
        return dataGridView1.MultiSelect;
      }
      set
      {
        dataGridView1.MultiSelect = value;
      }
    }


    public bool ShowMoreDetails
    {
      get
      {
        return moreDetailsShown;
      }
      set
      {
        moreDetailsShown = value;

        // The inner assignment shows the preview list when details are on and gives the grid the
        // opposite visibility.
        dataGridView1.Visible = !(previewList.Visible = moreDetailsShown);

        // Basically on startup and when a render first occurs. 
        // These things aren't ready to be manipulated at this point.
        if (dataGridView1.FirstDisplayedScrollingRowIndex < 0 || previewList.TopIndex < 0)
          return;

        // Set focus to the correct control.
        if (moreDetailsShown)
        {
          // Both views list the same table rows in the same order, so grid row n and list item n
          // are the same result and selected indexes can be copied directly.
          previewList.SelectedIndices.Clear();
          foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            previewList.SelectedIndices.Add(row.Index);

          // Aligns the list's top item with the grid's first visible row so the switch does not
          // jump.
          previewList.TopIndex = dataGridView1.FirstDisplayedScrollingRowIndex;
          previewList.Focus();
        }
        else
        {
          // Reverse copy: list selection and scroll position are carried back to the grid.
          dataGridView1.ClearSelection();
          foreach (int index in previewList.SelectedIndices)
            dataGridView1.Rows[index].Selected = true;

          dataGridView1.FirstDisplayedScrollingRowIndex = previewList.TopIndex;
          dataGridView1.Focus();
        }
      }
    }

    /// <summary>
    /// Reads from whichever view is visible; rows with no IField, such as the message row from
    /// SetInfoMessage, are skipped.
    /// </summary>
    public IField[] SelectedFields
    {
      get
      {
        List<IField> fields = new List<IField>();
        if (moreDetailsShown)
          foreach (DataRowView item in previewList.SelectedItems)
          {
            if (item["IField"] is IField)
              fields.Add(item["IField"] as IField);
          }
        else
          foreach (DataGridViewRow row in dataGridView1.SelectedRows)
          {
            // The grid row index is mapped through DefaultView, the same view the grid is bound
            // to.
            if (_displayData.DefaultView[row.Index]["IField"] is IField)
              fields.Add(_displayData.DefaultView[row.Index]["IField"] as IField);
          }

        return fields.ToArray();
      }
    }

    public void NumberOfFieldTypesShown(int value)
    {
      // The value is capped at MAX_NUMBER_OF_FIELD_TYPES_SHOWN. The column gets 20 pixels per
      // icon, so a request for 5 gives 2 icons and a 40-pixel column. A zero or negative value
      // hides every icon and leaves the column at its minimum width.
      _numberOfFieldTypesShown = Math.Min(value, MAX_NUMBER_OF_FIELD_TYPES_SHOWN);
      ColFieldType.Width = Math.Max(ColFieldType.MinimumWidth, 20 * _numberOfFieldTypesShown);
    }

    #region Search Dialog UI specific settings
    /// <summary>
    /// Besides hiding the Value column, this lets GetFieldTypes add the Historical type for rows
    /// added from now on.
    /// </summary>
    public void SetFieldsSearchToolMode(bool value)
    {
      _fieldsSearchToolMode = value;

      dataGridView1.Columns["Value"].Visible = !value;
    }
    #endregion
    
    /// <summary>
    /// Replaces all results with one row showing the message; its IField cell stays DBNull, so
    /// selecting it raises SelectedResult with null.
    /// </summary>
    public void SetInfoMessage(string message)
    {
      ClearResults();
      DataRow dr = _displayData.NewRow();
      dr["DisplayTitle"] = message;
      dr["Name"] = message;
      _displayData.Rows.Add(dr);
    }

    public void SetNameColumnWidth(int width)
    {
      ColName.Width = width;
    }

    /// <summary>
    /// Only items whose Item is a FieldsSearchResponse are added and counted, so the return can be
    /// smaller than ResponseItems; a null ResponseItems returns 0. BeginLoadData and EndLoadData
    /// hold back notifications and index upkeep for the batch.
    /// </summary>
    public int AddResults(FieldsServiceDesktopResponse fieldSearchResult)
    {
      int count = 0;
      if (fieldSearchResult.ResponseItems != null)
      {
        _displayData.BeginLoadData();
        foreach (ResponseItem item in fieldSearchResult.ResponseItems)
        {
          if (item.Item is FieldsSearchResponse)
          {
            FieldsSearchResponse fsrp = item.Item as FieldsSearchResponse;
            AddResult(fsrp);
            ++count;
          }
        }
        _displayData.EndLoadData();
      }

      return count;
    }

    public void AddResult(FieldsSearchResponse fsrp)
    {
      string fieldName = fsrp.FieldInfo.Identity.Definition;
      string extendedDescription = fsrp.FieldInfo.ExtendedDescription;

      // Only the first datasource flag is checked. The "!" is written into the response object
      // itself, so adding the same response twice gives a "!!" prefix.
      if (fsrp.FieldInfo.Attributes.ApiDatasourceFlags != null &&
        fsrp.FieldInfo.Attributes.ApiDatasourceFlags.Length > 0 &&
        fsrp.FieldInfo.Attributes.ApiDatasourceFlags[0] == ApiDatasource.PERSONAL)
        fsrp.FieldInfo.Identity.Mnemonic = "!" + fsrp.FieldInfo.Identity.Mnemonic;

      // this is used for inserting into a sheet
      string fieldMnemonic = fsrp.FieldInfo.Identity.Mnemonic;
      IField fld = new FieldInfoField(fsrp.FieldInfo);

      DataRow dr = _displayData.NewRow();
      dr["Name"] = fieldName;
      dr["Mnemonic"] = fieldMnemonic;
      // For example, name "Last Price" with mnemonic "PX" gives "Last Price [PX]".
      dr["DisplayTitle"] = string.Format("{0} [{1}]", fieldName, fieldMnemonic);
      // A null value is stored as an empty string rather than DBNull.
      dr["Value"] = fsrp.FieldInfo.value ?? string.Empty;
      dr["Category"] = FieldCategoriesJoin(fsrp.CategoryInfo);
      dr["ExtendedDescription"] = extendedDescription;
      // Holds a list of type names, which the grid shows as icons through the CellPainting
      // handler.
      dr["FieldTypes"] = GetFieldTypes(fld);
      dr["IField"] = fld;

      _displayData.Rows.Add(dr);
    }

    public void ClearResults()
    {
      // Removes every row but keeps the columns, so AddResult can be called again at once.
      _displayData.Clear();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// These column names are the keys used by the bindings, the grid's DataPropertyName values and
    /// the IField lookups.
    /// </summary>
    private void InitDisplayData()
    {
      _displayData = new DataTable();
      _displayData.Columns.Add("Name", typeof(string));
      _displayData.Columns.Add("Mnemonic", typeof(string));
      _displayData.Columns.Add("Value", typeof(string));
      _displayData.Columns.Add("DisplayTitle", typeof(string));
      _displayData.Columns.Add("Category", typeof(string));
      _displayData.Columns.Add("ExtendedDescription", typeof(string));
      _displayData.Columns.Add("FieldTypes", typeof(List<string>));
      _displayData.Columns.Add("IField", typeof(IField));
    }

    private void InitDataBindings()
    {
      previewList.DataSource = _displayData;
      previewList.DisplayTitleMember = "DisplayTitle";
      previewList.DisplayAnnotationMember = "Category";
      previewList.DisplayDescriptionMember = "ExtendedDescription";
      previewList.ValueMember = "Mnemonic";

      // The grid gets its own BindingContext so its current position is tracked apart from the
      // preview list's inherited one; otherwise both views would share one position.
      dataGridView1.BindingContext = new BindingContext();
      // Turned off so only the designer columns appear, each bound by its DataPropertyName.
      dataGridView1.AutoGenerateColumns = false;
      dataGridView1.DataSource = _displayData;
    }

    /// <summary>
    /// Joins category definitions with a backslash; for example, "Equity" and "Price" give
    /// "Equity\Price". A null or empty array gives "".
    /// </summary>
    private string FieldCategoriesJoin(CategoryResponseInfo[] categories)
    {
      if (categories == null)
        return "";

      StringBuilder fieldCategories = new StringBuilder();
      for (int i = 0; i < categories.Length; ++i)
      {
        fieldCategories.Append(categories[i].Definition);
        if (i < categories.Length - 1)
          fieldCategories.Append("\\");
      }

      return fieldCategories.ToString();
    }

    /// <summary>
    /// Any type name other than these three returns null.
    /// </summary>
    private Image GetTypeImage(string fieldType)
    {
      switch(fieldType)
      {
        case "Realtime": return ResourceMan.GetImage(ImageIdentifier.RealtimeFieldType);
        case "Dataset":  return ResourceMan.GetImage(ImageIdentifier.DatasetFieldType);
        case "Historical":  return ResourceMan.GetImage(ImageIdentifier.HistoricalFieldType);
        default: return null;
      }
    }

    /// <summary>
    /// The order Realtime, Dataset, Historical decides which icons survive the cap of two; a field
    /// of all three types shows Realtime and Dataset. A null field returns null, and the painting
    /// handler then draws no icons.
    /// </summary>
    private List<string> GetFieldTypes(IField fld)
    {
      List<string> fieldTypes = new List<string>();

      if (fld == null)
        return null;

      if (fld.IsRealTime)
        fieldTypes.Add("Realtime");
      if (fld.IsBulkData)
        fieldTypes.Add("Dataset");
      if (_fieldsSearchToolMode && fld.IsHistorical)
        fieldTypes.Add("Historical");

      return fieldTypes;
    }

    /// <summary>
    /// Integer division of control height by row height; for example, 205 pixels with 20-pixel rows
    /// gives 10.
    /// </summary>
    private int VisibleGridRowCount
    {
      get
      {
        return dataGridView1.Height / dataGridView1.RowTemplate.Height;
      }
    }

    #region Event Handlers
    private void DoubleClickHandler(object sender, EventArgs e)
    {
      if (DoubleClickResult != null)
        DoubleClickResult(this, e);
    }

    /// <summary>
    /// Shared by both views. Position comes from the sender's own binding context. An out-of-range
    /// value such as -1 on an empty table is ignored.
    /// </summary>
    private void SelectedIndexChangedHandler(object sender, EventArgs e)
    {
      if (SelectedResult != null)
      {
        int index = ((Control)sender).BindingContext[_displayData].Position;

        if (index < 0 || index >= _displayData.Rows.Count)
          return;

        SelectedResult(_displayData.DefaultView[index]["IField"] as IField);
      }
    }

    /// <summary>
    /// Fires each time the top index changes while the last item is in view, so the owner can
    /// receive several requests in a row.
    /// </summary>
    private void previewList_TopIndexChanged(object sender, EventArgs e)
    {
      // Check to see if the user has scrolled to the bottom of the control.
      if (previewList.BottomIndex >= (previewList.Items.Count - 1))
        // Request More Data
        if (NeedMoreData != null)
          NeedMoreData.Invoke();
    }

    /// <summary>
    /// For example, with 45 rows, 10 visible and a new scroll value of 35, 35 + 10 &gt;= 45
    /// requests more data; an empty grid never does.
    /// </summary>
    private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
    {
      if (dataGridView1.Rows.Count > 0 && e.NewValue + VisibleGridRowCount >= dataGridView1.Rows.Count)
        if (NeedMoreData != null)
          NeedMoreData.Invoke();
    }

    #region Field types icons list
    /// <summary>
    /// Turns the type list into comma-separated text limited to the shown count; for example, three
    /// types with a cap of two give "Realtime, Dataset", and a cap of zero gives "".
    /// </summary>
    private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      if (dataGridView1.Columns[e.ColumnIndex].Name.Equals("ColFieldType") && e.RowIndex >= 0)
      {
        List<string> types = e.Value as List<string>;
        StringBuilder sb = new StringBuilder();
        if (types != null && Math.Min(types.Count, _numberOfFieldTypesShown) > 0)
        {
          sb.Append(types[0]);
          for (int i = 1; i < Math.Min(types.Count, _numberOfFieldTypesShown); i++)
            sb.AppendFormat(", {0}", types[i]);
        }

        e.Value = sb.ToString();
        e.FormattingApplied = true;
      }
    }

    private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (dataGridView1.Columns[e.ColumnIndex].Name.Equals("ColFieldType") && e.RowIndex >= 0)
      {
        // Paints the background, including the selection highlight, before the icons are drawn
        // over it.
        e.PaintBackground(e.ClipBounds, true);

        List<string> types = e.Value as List<string>;
        if (types != null)
        {
          // A 2-pixel margin; icon i goes at left + 2 + i * (width + 2), so 16-pixel icons start
          // at offsets 2 and 20.
          int w = 2;
          int h = 2;
          for (int i = 0; i < Math.Min(types.Count, _numberOfFieldTypesShown); i++)
          {
            Image img = GetTypeImage(types[i]);
            Point p = e.CellBounds.Location + new Size(w, h);
            p.X += i * (img.Width + w);
            e.Graphics.DrawImage(img, p);
          }
        }
        // Stops the default painting, so the formatted text is never drawn over the icons.
        e.Handled = true;
      }
    }
    #endregion
    #endregion

    #region Component Designer generated code
    private IContainer components;
    private ImageList _fieldsTypesImageList;
    private WizardControls.PreviewList previewList;
    private ImageList _fieldsSearchFieldTypesImageList;
    private DataGridView dataGridView1;
    private DataGridViewTextBoxColumn ColFieldType;
    private DataGridViewTextBoxColumn ColName;
    private DataGridViewTextBoxColumn ColMnemonic;
    private DataGridViewTextBoxColumn Value;

    /// <summary>
    /// Builds both views, the grid columns and the event wiring; both views are added, and
    /// ShowMoreDetails decides which one is visible.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FieldSearchResultList));
      this._fieldsTypesImageList = new ImageList(this.components);
      this._fieldsSearchFieldTypesImageList = new ImageList(this.components);
      this.dataGridView1 = new DataGridView();
      this.previewList = new WizardControls.PreviewList();
      this.Value = new DataGridViewTextBoxColumn();
      this.ColMnemonic = new DataGridViewTextBoxColumn();
      this.ColName = new DataGridViewTextBoxColumn();
      this.ColFieldType = new DataGridViewTextBoxColumn();
      ((ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.SuspendLayout();
      // 
      // _fieldsTypesImageList
      // 
      this._fieldsTypesImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("_fieldsTypesImageList.ImageStream")));
      this._fieldsTypesImageList.TransparentColor = Color.Transparent;
      this._fieldsTypesImageList.Images.SetKeyName(0, "Realtime");
      this._fieldsTypesImageList.Images.SetKeyName(1, "Historical");
      this._fieldsTypesImageList.Images.SetKeyName(2, "Dataset");
      this._fieldsTypesImageList.Images.SetKeyName(3, "Blank");
      this._fieldsTypesImageList.Images.SetKeyName(4, "Override");
      // 
      // _fieldsSearchFieldTypesImageList
      // 
      this._fieldsSearchFieldTypesImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("_fieldsSearchFieldTypesImageList.ImageStream")));
      this._fieldsSearchFieldTypesImageList.TransparentColor = Color.Transparent;
      this._fieldsSearchFieldTypesImageList.Images.SetKeyName(0, "Realtime");
      this._fieldsSearchFieldTypesImageList.Images.SetKeyName(1, "Historical");
      this._fieldsSearchFieldTypesImageList.Images.SetKeyName(2, "Dataset");
      this._fieldsSearchFieldTypesImageList.Images.SetKeyName(3, "Blank");
      this._fieldsSearchFieldTypesImageList.Images.SetKeyName(4, "Realtime_Historical");
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowUserToAddRows = false;
      this.dataGridView1.AllowUserToDeleteRows = false;
      this.dataGridView1.AllowUserToResizeRows = false;
      this.dataGridView1.BorderStyle = BorderStyle.None;
      this.dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
      resources.ApplyResources(this.dataGridView1, "dataGridView1");
      this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
        this.ColFieldType,
        this.ColName,
        this.ColMnemonic,
        this.Value});
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.ReadOnly = true;
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.RowTemplate.Height = 20;
      this.dataGridView1.RowTemplate.Resizable = DataGridViewTriState.False;
      this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView1.Scroll += new ScrollEventHandler(this.dataGridView1_Scroll);
      this.dataGridView1.DoubleClick += new EventHandler(this.DoubleClickHandler);
      this.dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
      this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
      this.dataGridView1.SelectionChanged += new EventHandler(this.SelectedIndexChangedHandler);
      // 
      // previewList
      // 
      this.previewList.BorderStyle = BorderStyle.None;
      this.previewList.DisplayAnnotationMember = null;
      this.previewList.DisplayDescriptionMember = null;
      this.previewList.DisplayTitleMember = null;
      resources.ApplyResources(this.previewList, "previewList");
      this.previewList.FormattingEnabled = true;
      this.previewList.Name = "previewList";
      this.previewList.SelectionMode = SelectionMode.MultiExtended;
      this.previewList.SelectedIndexChanged += new EventHandler(this.SelectedIndexChangedHandler);
      this.previewList.DoubleClick += new EventHandler(this.DoubleClickHandler);
      this.previewList.TopIndexChanged += new EventHandler(this.previewList_TopIndexChanged);
      this.previewList.ItemHeight = 48;
      // 
      // Value
      // 
      this.Value.DataPropertyName = "Value";
      resources.ApplyResources(this.Value, "Value");
      this.Value.Name = "Value";
      this.Value.ReadOnly = true;
      // 
      // ColMnemonic
      // 
      this.ColMnemonic.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.ColMnemonic.DataPropertyName = "Mnemonic";
      this.ColMnemonic.FillWeight = 25F;
      resources.ApplyResources(this.ColMnemonic, "ColMnemonic");
      this.ColMnemonic.Name = "ColMnemonic";
      this.ColMnemonic.ReadOnly = true;
      // 
      // ColName
      // 
      this.ColName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.ColName.DataPropertyName = "Name";
      this.ColName.FillWeight = 20F;
      resources.ApplyResources(this.ColName, "ColName");
      this.ColName.Name = "ColName";
      this.ColName.ReadOnly = true;
      // 
      // ColFieldType
      // 
      this.ColFieldType.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
      this.ColFieldType.DataPropertyName = "FieldTypes";
      this.ColFieldType.FillWeight = 40F;
      resources.ApplyResources(this.ColFieldType, "ColFieldType");
      this.ColFieldType.Name = "ColFieldType";
      this.ColFieldType.ReadOnly = true;
      this.ColFieldType.Resizable = DataGridViewTriState.False;
      // 
      // FieldSearchResultList
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.dataGridView1);
      this.Controls.Add(this.previewList);
      this.Name = "FieldSearchResultList";
      ((ISupportInitialize)(this.dataGridView1)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
