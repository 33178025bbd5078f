using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;
using Talrotro.Api.FavoriteFieldsProxyService;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;
using WizardControls;
using Talrotro.OfficeTools.Resources;
using Talrotro.OfficeTools.FieldsSearchTool.Properties;
using NLog;

namespace Talrotro.OfficeTools.FieldsSearchTool {
    public partial class FieldSelectionControl : UserControl, IRangePicker {
        #region Logger

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        #endregion

        private const string FieldSelectionControl_LOG = "FieldSelectionControl:";

        public delegate void CollapsedWindowHandler(bool collapsed);

        private FieldList selectedFieldList;

        // The active controller for the selected fields
        private ISelectedFieldsController selectedFieldsController;

        // business model
        private FavoriteFieldsModel _favoriteFieldsModel;

        //copy from FieldsWizValuesV2
        private bool _fieldsSearchToolMode;

        public FieldSelectionControl()
            : this(false) {
        }

        public FieldSelectionControl(bool fieldsSearchToolMode) {
            InitializeComponent();

            InitializeFieldSourceDropList();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Talrotro.OfficeTools.FieldsSearchTool.FieldSelectionControl));
				
            // The resource size is read only to log it beside the actual client size.
            Size orgSize = (Size)resources.GetObject("talrotroFieldsControl.Size");
            LOGGER.Trace(FieldSelectionControl_LOG + "talrotroFieldsControl size ({0},{1})", talrotroFieldsControl.ClientSize.Width, talrotroFieldsControl.ClientSize.Height);
            LOGGER.Trace(FieldSelectionControl_LOG + "talrotroFieldsControl size from resource ({0},{1})", orgSize.Width, orgSize.Height);
            // Initialize the 'Field Source' drop down.
            // Set this to Talrotro Fields before attaching an event handler, so that the event handler won't get invoked upon instantiation.
            _fieldsSourceDropList.SelectedValueChanged -= _fieldsSourceDropList_SelectedValueChanged;
            // The designer already attaches this handler. Detaching it first keeps this initial
            // SelectedIndex assignment from switching panels before the fields control is set up.
            // Re-adding it afterwards leaves exactly one subscription, so each later change runs
            // the handler once.
            _fieldsSourceDropList.SelectedIndex = 0;
            _fieldsSourceDropList.SelectedValueChanged += _fieldsSourceDropList_SelectedValueChanged;

            // Attach event handlers to the AddFields and RemoveFavorite events in the TalrotroFieldsControl
            talrotroFieldsControl.AddFields += AddFieldsToSelected;
            talrotroFieldsControl.RemoveFavorite += talrotroFieldsControl_RemoveFavorite;
            // Attach even handler to the UpdateInfo
            talrotroFieldsControl.UpdateFieldInfo += talrotroFieldsControl_UpdateFieldInfo;

            //copy from FieldsWizValuesV2, in this case the selectedFieldsController is the SelectedFieldsTreeControl
            FieldsSearchToolMode = fieldsSearchToolMode;
            if (_fieldsSearchToolMode) {
                selectedFieldsTreeControl1.Initialize(_fieldsSearchFieldTypesImageList, this);
            } else {
                selectedFieldsTreeControl1.Initialize(_fieldsTypesImageList, this);
            }
            SetSelectedFieldsController(selectedFieldsTreeControl1);

            talrotroFieldsControl.InitializeUI(_fieldsTypesImageList);

            _favoriteFieldsModel = new FavoriteFieldsModel();
            talrotroFieldsControl.RegisterFavoriteFieldsModel(_favoriteFieldsModel);

            //reset default to disable Add to Favorite button
            buttonAddToFavorites.Enabled=false;

            //Initialize size
            this.Size = new Size(672, 432);
        }

        private void talrotroFieldsControl_RemoveFavorite(string categoryName, string mnemonic) {
            // A null mnemonic means the whole category was removed.
            if (mnemonic == null) //the whole category has been removed
                _favoriteFieldsModel.RemoveCategory(categoryName);
            else
                _favoriteFieldsModel.RemoveField(categoryName, mnemonic);
        }

        /// <summary>
        /// Initialize the 'Field Source' drop down.
        /// </summary>
        private void InitializeFieldSourceDropList() {
            DisplayItem<string>[] fieldSources = new DisplayItem<string>[] {
				new DisplayItem<string>("TalrotroFields", Talrotro.OfficeTools.FieldsSearchTool.Properties.Resources.FieldSourceDropDownTextTalrotroFields),
				new DisplayItem<string>("Spreadsheet", Talrotro.OfficeTools.FieldsSearchTool.Properties.Resources.FieldSourceDropDownTextSpreadsheet),
            };
            _fieldsSourceDropList.Items.AddRange(fieldSources);
        }

        public void SetDefaultSelectedFieldsController() {
            SelectedFieldsTreeControl selectedFieldsTreeControl = new SelectedFieldsTreeControl();
            if (_fieldsSearchToolMode) {
                selectedFieldsTreeControl.Initialize(_fieldsSearchFieldTypesImageList, this);
            } else {
                selectedFieldsTreeControl.Initialize(_fieldsTypesImageList, this);
            }
            SetSelectedFieldsController(selectedFieldsTreeControl);
        }

        public bool SingleFieldSelectionMode {
            get {
                return selectedFieldsTreeControl1.SingleFieldSelectionMode;
            }
            set {
                selectedFieldsTreeControl1.SingleFieldSelectionMode = value;
            }
        }

        // Allow external objects to set the active selected fields control.
        public ISelectedFieldsController SelectedFieldsController {
            set {
                SetSelectedFieldsController(value);
            }
        }

        private void SetSelectedFieldsController(ISelectedFieldsController controller) {
            // Cleanly remove the existing controller
            if (selectedFieldsController != null) {
                Control dropTarget = selectedFieldsController.DropTarget;
                dropTarget.DragOver -= SelectedFieldsDragOver;
                dropTarget.DragDrop -= SelectedFieldsDragDrop;
                dropTarget.KeyUp -= SelectedFieldsKeyUp;

                selectedFieldsPanel.Controls.Remove(selectedFieldsController.Control);
            }

            // Tell the new controller where to receive drop events.
            Control newDropTarget = controller.DropTarget;
            newDropTarget.DragOver += SelectedFieldsDragOver;
            newDropTarget.DragDrop += SelectedFieldsDragDrop;
            newDropTarget.KeyUp += SelectedFieldsKeyUp;

            // Initialize and display the new controller widget.
            Control widget = controller.Control;
            // The designer already placed selectedFieldsTreeControl1 in this panel. The check
            // keeps it from being added twice and keeps its designer layout.
            if (!selectedFieldsPanel.Controls.Contains(widget)) {
                widget.Dock = DockStyle.Fill;
                selectedFieldsPanel.Controls.Add(widget);
            }

            // A model may have been set before the new controller, so update the new controller.
            if (selectedFieldList != null)
                controller.Model = selectedFieldList;

            // This is stored last, so the removal branch above always works on the previous
            // controller.
            selectedFieldsController = controller;
            // A swapped-in tree control becomes the one the duplicate check, lookups and favourites read.
            selectedFieldsTreeControl1 = controller as SelectedFieldsTreeControl ?? selectedFieldsTreeControl1;
        }

        public event EventHandler StateUpdate;

        public Talrotro.OfficeTools.FieldsSearchTool.TalrotroFieldsControl.WIZARD_PATH WizardPath {
            get {
                return talrotroFieldsControl.GetWizardPath();
            }
            set {
                talrotroFieldsControl.SetWizardPath(value);
            }
        }

        public bool FieldsSearchToolMode {
            get {
                return _fieldsSearchToolMode;
            }
            set {
                talrotroFieldsControl.SetFieldsSearchToolMode(value);
                _fieldsSearchToolMode = value;
                if (_fieldsSearchToolMode) {
                    this._fieldsSourceLabel.Visible = false;
                    _fieldsSourceDropList.SelectedIndex = 0;
                    // The handler is called directly because SelectedIndex may already be 0, and
                    // then no change event fires. It ignores sender and e, so nulls are fine.
                    _fieldsSourceDropList_SelectedValueChanged(null, null);
                    _fieldsSourceDropList.Visible = false;
                } else {
                    this._fieldsSourceLabel.Visible = true;
                    _fieldsSourceDropList.SelectedIndex = 0;
                    // Same direct call as above, so the Talrotro fields panel is shown even when
                    // the index did not change.
                    _fieldsSourceDropList_SelectedValueChanged(null, null);
                    _fieldsSourceDropList.Visible = true;
                }
            }
        }

        public int NumberOfFieldTypesShown {
            get {
                return talrotroFieldsControl.NumberOfFieldTypesShown();
            }
            set {
                talrotroFieldsControl.NumberOfFieldTypesShown(value);
            }
        }

        public IField[] SelectedFields {
            get {
                return selectedFieldList.Fields;
            }
        }

        // The fields the shown controller lists: the tree control's own list, which in chart mode
        // is the current security's, or else the selection model.
        private IField[] ShownFields {
            get {
                return selectedFieldsController == selectedFieldsTreeControl1 ? selectedFieldsTreeControl1.Fields : selectedFieldList.Fields;
            }
        }

        /// <summary>
        /// handler to previously registered when view was activated
        /// will be invoked upon WizardPane.Focus().
        /// </summary>
        public void ViewActivated() {
            // This only enables the button; an empty selection leaves its current state unchanged.
            if (SelectedFields.Length != 0) {
                buttonAddToFavorites.Enabled = true;
            }
            _errorProvider.ContainerControlActivated();
            talrotroFieldsControl.ActivateUI();
        }

         public void DisableMarketDropDownButton() {
             talrotroFieldsControl.DisableMarketDropDownButton();
         }
   
        public void GetBusinessModel(SortedList contentFilter, SortedList yellowKeys, IField[] fields) {
            talrotroFieldsControl.InitializeModel(contentFilter, yellowKeys);
            // Each call replaces the selection with a new list and clears any chart model left
            // from an earlier edit.
            selectedFieldList = new FieldList(fields);
            selectedFieldsController.Model = selectedFieldList;
            //clear any existing chart support
            selectedFieldsController.ChartsModel = null;

            // Update cached field info given the imported fields by document
            List<string> mnemonics = new List<string>();
            foreach (IField eachField in fields) {
                // FieldInfoField entries are left out of the lookup; only the other field types
                // are sent by mnemonic.
                if(!(eachField is FieldInfoField))
                    mnemonics.Add(eachField.Mnemonic);
            }
            DoFieldLookUp(mnemonics);
        }

        /// <summary>
        /// retrieve chart configuration data from XML to prepare edit mode
        /// </summary>
        /// <param name="chartsModel"></param>
        /// <param name="fields"></param>
        public void GetBusinessModel(SortedList contentFilter, SortedList yellowKeys, IField[] fields, IChartsModel chartsModel) {
            talrotroFieldsControl.InitializeModel(contentFilter, yellowKeys);
            //set chart mode
            if (chartsModel is MultipleSecurityChartsModel || chartsModel is TwoSecuritySpreadRatioModel 
                || chartsModel is MultiSecurityNoSpreadRatioChartsModel) {                 
                ((SelectedFieldsTreeControl)selectedFieldsController).MultiSecurityChartMode = true;
            }

            //fill charts with data
            selectedFieldsController.ChartsModel = chartsModel;
            // An existing selection is kept as is. The fields argument is used only when no list
            // has been set yet.
            if (selectedFieldList == null) {
                selectedFieldList = new FieldList(fields);
                selectedFieldsController.Model = selectedFieldList;
            }
            // This compares the underlying integer values of two different enums, so it depends on
            // how the Period members are numbered relative to ChartPeriod.PM6.
            if (chartsModel is MultiSecurityNoSpreadRatioChartsModel &&
                (int)((MultiSecurityNoSpreadRatioChartsModel)chartsModel).ChartPeriod > (int)ChartPeriod.PM6) {
                //if the chart period is more than 6 months, change the range specified customization
                if (((MultiSecurityNoSpreadRatioChartsModel)chartsModel).ChartPeriod == MultiSecurityNoSpreadRatioChartsModel.Period.CUSTOM_RANGE_TICK_DAYS)
                    this.talrotroFieldsControl.ChartsCustomizationId = "MultipleSecurityChartTick";                
                else
                    this.talrotroFieldsControl.ChartsCustomizationId = "MultipleSecurityChartIntraday";                
            }
        }

        public void ResetUI(SortedList contentFilter, SortedList yellowKeys) {
            _fieldsSourceDropList_SelectedValueChanged(null, null);
            talrotroFieldsControl.ResetUI(contentFilter, yellowKeys);
        }

        public void ResetUI(SortedList contentFilter, SortedList yellowKeys, bool disabledFilter) {
            _fieldsSourceDropList_SelectedValueChanged(null, null);
            talrotroFieldsControl.ResetBEstUI(contentFilter, yellowKeys, disabledFilter);
        }

        /// <summary>
        /// set new filters in the UI when user clicks 'back'
        /// </summary>
        /// <param name="contentFilter">Content filter List</param>
        /// <param name="yellowKeys">Exchange filter List</param>
        public void SetNewFilters(SortedList contentFilter, SortedList yellowKeys) {
            talrotroFieldsControl.SetNewFilters(contentFilter, yellowKeys);
        }

        public void PlaceImportedFields(List<string> fields) {
            if (fields != null && fields.Count > 0) {
                // Get the mnemonics from the spreadsheet and add them to the
                // selected fields panel.		
                List<string> mnemonics = new List<string>();

                foreach (string mnemonic in fields) {
                    if ((mnemonic != string.Empty) && mnemonic.Length > 0) {
                        IField fieldItem = new MnemonicOnlyField(mnemonic);

                        // Since the data can come from user provided data we must
                        // have the same formatting as in the FieldList object name_mnemonic
                        string key = fieldItem.Mnemonic;
                        AddSelectedFieldNode(fieldItem);

                        // The lookup uses the same mnemonic key as the added node, so a returned
                        // detail can be matched back to that node.
                        mnemonics.Add(key);
                    }
                }
                DoFieldLookUp(mnemonics);
                UpdateState();
            }
        }

        public void InitializeController(RangeController rangeController, String viewName) {
            IRangePickerSelector selector = new DataWizardRangeSelector(rangeController, viewName);
            _rangePicker.Init(selector, this, _parentGroupBox, _errorProvider);
        }

        public void InitializeSecurityList(SecurityList securityList) {
            talrotroFieldsControl.InitializeSecurityList(securityList);
        }

        /// <summary>
        /// tell wizard to refresh the GetValuesNextButton text
        /// i.e. 'Refresh', 'Retrieve'
        /// </summary>
        public void UpdateState() {
            // Listeners receive null sender and args, so they must not rely on them.
            if (StateUpdate != null)
                StateUpdate(null, null);
        }

        private void AddSelectedFieldNode(IField fld) {
            // make sure there are no duplicates
            IField newField = fld;
            // Other field types are wrapped as MnemonicOnlyField only for the duplicate check, so
            // Equals compares by mnemonic. The original fld, not the wrapper, is what gets added.
            if (!(newField is MnemonicOnlyField) && !(newField is FieldInfoField) && !(newField is FieldIdentityField)) {
                newField = new MnemonicOnlyField(newField.Mnemonic);
            }

            //check if it exists already, same IField would base on mnemonic for
            //MnemonicOnlyFiled, FieldInfoField and FieldIdentityField to check equality
            if (Array.Exists<IField>(ShownFields, newField.Equals) == true) {
                return;
            }
            // The favorites button is enabled here only when a new field is actually added; a
            // duplicate returns before this.
            buttonAddToFavorites.Enabled = true;

            selectedFieldsController.Add(fld);
        }

        private void AddFieldsToSelected(params IField[] fields) {
            // The button is enabled even when every incoming field is a duplicate.
            buttonAddToFavorites.Enabled = true;
            ClearError();
            List<string> mnemonics = new List<string>();
            foreach (IField fld in fields) {
                AddSelectedFieldNode(fld);
                if(!(fld is FieldInfoField))
                    mnemonics.Add(fld.Mnemonic);
            }
            DoFieldLookUp(mnemonics);
            UpdateState();
        }

        private void RemoveSelectedFields() {
            ClearError();
            selectedFieldsController.RemoveSelected();
            UpdateState();
            //disable add to favorite button as needed
            if(selectedFieldList.Fields.Length==0)
                buttonAddToFavorites.Enabled=false;            
        }

        private void RemoveAllFields() {
            // Removing all fields always leaves nothing to save, so the button is disabled without
            // checking.
            buttonAddToFavorites.Enabled = false;
            ClearError();
            selectedFieldsController.RemoveAll();
            UpdateState();
        }

        private void ClearError() {
            // An empty message clears the error indicator on the controller's label.
            _errorProvider.SetError(selectedFieldsController.Label, "");
        }

        private void _removeButton_Click(object sender, EventArgs e) {
            RemoveSelectedFields();
        }

        private void _removeAllButton_Click(object sender, EventArgs e) {
            RemoveAllFields();
        }

        private void _fieldsSourceDropList_SelectedValueChanged(object sender, EventArgs e) {
            // DisplayObject holds the key string, not the localized text, so these cases match
            // whatever the display language. Any other key leaves the panels unchanged.
            string selection = ((DisplayItem<string>)_fieldsSourceDropList.SelectedItem).DisplayObject;
            switch (selection) {
                case "TalrotroFields":
                    talrotroFieldsControl.Visible = true;
                    talrotroFieldsControl.BringToFront();					
                    _spreadsheetPanel.Visible = false;
                    break;
                case "Spreadsheet":                    
                    talrotroFieldsControl.Visible = false;
                    _spreadsheetPanel.Visible = true;
                    _spreadsheetPanel.BringToFront();
                    break;
            }
        }

        private void SelectedFieldsDragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(string))) {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                // Tab, carriage return and line feed. Cells copied from a spreadsheet arrive
                // tab-separated within a row and CR LF between rows. For example,
                // "PX_LAST\tPX_OPEN\r\nVOLUME" splits into "PX_LAST", "PX_OPEN", "", "VOLUME".
                Char[] separators = asciiEncoding.GetChars(new Byte[] { 0x09, 0x0D, 0x0A });
                String[] fldInfo = ((String)e.Data.GetData(typeof(String))).Split(separators);

                // Get the mnemonics from the spreadsheet and add them to the
                // selected fields panel.				
                List<string> mnemonics = new List<string>();

                for (int i = 0; i < fldInfo.Length; i++) {
                    // Empty entries, such as the one between CR and LF, are skipped.
                    if (fldInfo[i] != string.Empty && fldInfo[i].Length > 0) {
                        IField fieldItem = new MnemonicOnlyField(fldInfo[i]);

                        // Since the data can come from user provided data we must
                        // have the same formatting as in the FieldList object name_mnemonic
                        string key = fieldItem.Mnemonic;
                        AddSelectedFieldNode(fieldItem);

                        mnemonics.Add(key);
                    }
                }
                DoFieldLookUp(mnemonics);
                UpdateState(); //refresh the GetValues button text
            }
        }

        private void SelectedFieldsDragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(String))) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void SelectedFieldsKeyUp(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete) {
                RemoveSelectedFields();
            }
        }

        private void _importButton_Click(object sender, EventArgs e) {
            ClearError();
            _rangePicker.HostImportButton_Click(new RangeImportedHandler(this.ParseFields));
            //embedded charts linkage
            if (this.selectedFieldsController.ChartsModel != null && this.selectedFieldsController.ChartsModel is MultiSecurityNoSpreadRatioChartsModel)
                ((MultiSecurityNoSpreadRatioChartsModel)this.selectedFieldsController.ChartsModel).FieldLinkedCellRange = _rangePicker.Range;
        }

        private void FieldSelectionControl_Load(object sender, EventArgs e) {
            LOGGER.Trace(FieldSelectionControl_LOG + "FieldSelectionControl_Load: client size ({0},{1})", this.ClientSize.Width, this.ClientSize.Height);
        }

        /// <summary>
        /// Final step when the imported spreadsheet required fields
        /// are loaded
        /// </summary>
        /// <param name="fields">List of mnemonics</param>
        private void ParseFields(string[] fields) {
            if (fields != null) {
                int count = fields.Length;
                List<string> mnemonics = new List<string>();
                // Starting at 1 drops the first entry of the range. A one-cell range therefore
                // yields nothing, and PlaceImportedFields then does nothing.
                for (int i = 1; i < count; i++)  //use 1 to skip the first row entry
                    mnemonics.Add(fields[i].ToUpper()); //make mnemonic upper-case                    
                PlaceImportedFields(mnemonics);
            }
        }

        /// <summary>
        /// update favorite field dialog, pops up dialog for users to enter or select existing favorite
        /// folders.
        /// </summary>
        private void buttonAddToFavorites_Click(object sender, EventArgs e) {
            talrotroFieldsControl.SelectFavoritesTab();
            FavoriteFieldsDialog ffDialog = new FavoriteFieldsDialog(_favoriteFieldsModel, ShownFields.Length);
            if (ffDialog.ShowDialog() == DialogResult.OK) {
                IField[] selectedFields = ShownFields;
                //create a list of selected fields to save as favorite
                List<FieldInfo> fieldInfoList = new List<FieldInfo>();
                foreach (IField field in selectedFields) {
                    FieldInfo fieldInfo = new FieldInfo();
                    fieldInfo.mnemonic = field.Mnemonic;
                    fieldInfo.description = field.Description;
                    fieldInfoList.Add(fieldInfo);
                }
                //check if selected 'favorite' folder already exists 
                if (!_favoriteFieldsModel.AddCategory(ffDialog.SelectedFavorite, fieldInfoList))
                    _favoriteFieldsModel.AddFields(ffDialog.SelectedFavorite, fieldInfoList, true);
            }
            // The dialog is closed and disposed after either result, whether OK or cancelled.
            ffDialog.Close();
            ffDialog.Dispose();
        }

        private void DoFieldLookUp(List<string> mnemonics) {
            // An empty list sends no lookup request.
            if (mnemonics.Count > 0) {
                // for fields lookup
                talrotroFieldsControl.DoFieldLookUp(ItemChoiceType.MNEMONIC, mnemonics.ToArray());
            }
        }

        private void talrotroFieldsControl_UpdateFieldInfo(params IField[] field) {
            // Updated details go to the shown tree control, or straight to the model when the wizard
            // shows its own controller, and then refresh the wizard's button text.
            if (selectedFieldsController == selectedFieldsTreeControl1)
                selectedFieldsTreeControl1.UpdateFieldInfo(field);
            else
                Array.ForEach(field, selectedFieldList.Update);
            UpdateState();
        }
    }
}
