using Talrotro.OfficeTools.UIProcess;

namespace Talrotro.OfficeTools.FieldsSearchTool {
    partial class FieldSelectionControl {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList _fieldsTypesImageList;
        private WizardControls.WizardErrorProvider _errorProvider;
        private System.Windows.Forms.Panel _parentGroupBox;
        private System.Windows.Forms.Label _fieldsSourceLabel;
        private System.Windows.Forms.ComboBox _fieldsSourceDropList;
        private System.Windows.Forms.Panel fieldSourcePanel;
        private System.Windows.Forms.Panel selectedFieldsPanel;
        private System.Windows.Forms.Button _removeAllButton;
        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.Panel _spreadsheetPanel;
        private System.Windows.Forms.Label _rangeLabel;
        private System.Windows.Forms.Button _importButton;
        private WizardControls.RangePicker _rangePicker;
        private TalrotroFieldsControl talrotroFieldsControl;
        private SelectedFieldsTreeControl selectedFieldsTreeControl1;
        private System.Windows.Forms.ImageList _fieldsSearchFieldTypesImageList;
        private System.Windows.Forms.Button buttonAddToFavorites;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldSelectionControl));
            this._fieldsTypesImageList = new System.Windows.Forms.ImageList(this.components);
            this._errorProvider = new WizardControls.WizardErrorProvider();
            this._parentGroupBox = new System.Windows.Forms.Panel();
            this.buttonAddToFavorites = new System.Windows.Forms.Button();
            this._removeAllButton = new System.Windows.Forms.Button();
            this._removeButton = new System.Windows.Forms.Button();
            this.selectedFieldsPanel = new System.Windows.Forms.Panel();
            this.selectedFieldsTreeControl1 = new SelectedFieldsTreeControl();
            this.fieldSourcePanel = new System.Windows.Forms.Panel();
            this.talrotroFieldsControl = new TalrotroFieldsControl();
            this._spreadsheetPanel = new System.Windows.Forms.Panel();
            this._rangeLabel = new System.Windows.Forms.Label();
            this._importButton = new System.Windows.Forms.Button();
            this._rangePicker = new WizardControls.RangePicker();
            this._fieldsSourceDropList = new System.Windows.Forms.ComboBox();
            this._fieldsSourceLabel = new System.Windows.Forms.Label();
            this._fieldsSearchFieldTypesImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this._parentGroupBox.SuspendLayout();
            this.selectedFieldsPanel.SuspendLayout();
            this.fieldSourcePanel.SuspendLayout();
            this._spreadsheetPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _fieldsTypesImageList
            // 
            this._fieldsTypesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_fieldsTypesImageList.ImageStream")));
            this._fieldsTypesImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._fieldsTypesImageList.Images.SetKeyName(0, "Realtime");
            this._fieldsTypesImageList.Images.SetKeyName(1, "Historical");
            this._fieldsTypesImageList.Images.SetKeyName(2, "Dataset");
            this._fieldsTypesImageList.Images.SetKeyName(3, "Blank");
            this._fieldsTypesImageList.Images.SetKeyName(4, "Override");
            this._fieldsTypesImageList.Images.SetKeyName(5, "Loading");
            // 
            // _errorProvider
            // 
            ((System.Windows.Forms.ErrorProvider)(this._errorProvider)).ContainerControl = this;
            // 
            // _parentGroupBox
            // 
            this._parentGroupBox.Controls.Add(this.buttonAddToFavorites);
            this._parentGroupBox.Controls.Add(this._removeAllButton);
            this._parentGroupBox.Controls.Add(this._removeButton);
            this._parentGroupBox.Controls.Add(this.selectedFieldsPanel);
            this._parentGroupBox.Controls.Add(this.fieldSourcePanel);
            this._parentGroupBox.Controls.Add(this._fieldsSourceDropList);
            this._parentGroupBox.Controls.Add(this._fieldsSourceLabel);
            resources.ApplyResources(this._parentGroupBox, "_parentGroupBox");
            this._parentGroupBox.Name = "_parentGroupBox";
            // 
            // buttonAddToFavorites
            // 
            resources.ApplyResources(this.buttonAddToFavorites, "buttonAddToFavorites");
            this.buttonAddToFavorites.Name = "buttonAddToFavorites";
            this.buttonAddToFavorites.Click += new System.EventHandler(this.buttonAddToFavorites_Click);
            // 
            // _removeAllButton
            // 
            resources.ApplyResources(this._removeAllButton, "_removeAllButton");
            this._removeAllButton.Name = "_removeAllButton";
            this._removeAllButton.Click += new System.EventHandler(this._removeAllButton_Click);
            // 
            // _removeButton
            // 
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Name = "_removeButton";
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // selectedFieldsPanel
            // 
            this.selectedFieldsPanel.Controls.Add(this.selectedFieldsTreeControl1);
            resources.ApplyResources(this.selectedFieldsPanel, "selectedFieldsPanel");
            this.selectedFieldsPanel.Name = "selectedFieldsPanel";
            // 
            // selectedFieldsTreeControl1
            // 
            resources.ApplyResources(this.selectedFieldsTreeControl1, "selectedFieldsTreeControl1");
            this.selectedFieldsTreeControl1.MultiSecurityChartMode = false;
            this.selectedFieldsTreeControl1.Name = "selectedFieldsTreeControl1";
            this.selectedFieldsTreeControl1.SingleFieldSelectionMode = false;
            // 
            // fieldSourcePanel
            // 
            this.fieldSourcePanel.Controls.Add(this.talrotroFieldsControl);
            this.fieldSourcePanel.Controls.Add(this._spreadsheetPanel);
            resources.ApplyResources(this.fieldSourcePanel, "fieldSourcePanel");
            this.fieldSourcePanel.Name = "fieldSourcePanel";
            // 
            // talrotroFieldsControl
            // 
            resources.ApplyResources(this.talrotroFieldsControl, "talrotroFieldsControl");
            this.talrotroFieldsControl.Name = "talrotroFieldsControl";
            // 
            // _spreadsheetPanel
            // 
            this._spreadsheetPanel.Controls.Add(this._rangeLabel);
            this._spreadsheetPanel.Controls.Add(this._importButton);
            this._spreadsheetPanel.Controls.Add(this._rangePicker);
            resources.ApplyResources(this._spreadsheetPanel, "_spreadsheetPanel");
            this._spreadsheetPanel.Name = "_spreadsheetPanel";
            // 
            // _rangeLabel
            // 
            resources.ApplyResources(this._rangeLabel, "_rangeLabel");
            this._rangeLabel.Name = "_rangeLabel";
            // 
            // _importButton
            // 
            resources.ApplyResources(this._importButton, "_importButton");
            this._importButton.Name = "_importButton";
            this._importButton.Click += new System.EventHandler(this._importButton_Click);
            // 
            // _rangePicker
            // 
            this._rangePicker.EditingControlDataGridView = null;
            this._rangePicker.EditingControlFormattedValue = "";
            this._rangePicker.EditingControlRowIndex = 0;
            this._rangePicker.EditingControlValueChanged = false;
            resources.ApplyResources(this._rangePicker, "_rangePicker");
            ((System.Windows.Forms.Control)(this._rangePicker)).Name = "_rangePicker";
            this._rangePicker.Range = "";
            // 
            // _fieldsSourceDropList
            // 
            this._fieldsSourceDropList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._fieldsSourceDropList, "_fieldsSourceDropList");
            this._fieldsSourceDropList.Name = "_fieldsSourceDropList";
            this._fieldsSourceDropList.SelectedValueChanged += new System.EventHandler(this._fieldsSourceDropList_SelectedValueChanged);
            // 
            // _fieldsSourceLabel
            // 
            resources.ApplyResources(this._fieldsSourceLabel, "_fieldsSourceLabel");
            this._fieldsSourceLabel.Name = "_fieldsSourceLabel";
            // 
            // _fieldsSearchFieldTypesImageList
            // 
            this._fieldsSearchFieldTypesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_fieldsSearchFieldTypesImageList.ImageStream")));
            this._fieldsSearchFieldTypesImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(0, "Realtime");
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(1, "Historical");
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(2, "Dataset");
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(3, "Blank");
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(4, "Realtime_Historical");
            this._fieldsSearchFieldTypesImageList.Images.SetKeyName(5, "Loading");
            // 
            // FieldSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._parentGroupBox);
            this.Name = "FieldSelectionControl";
            this.Load += new System.EventHandler(this.FieldSelectionControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this._parentGroupBox.ResumeLayout(false);
            this._parentGroupBox.PerformLayout();
            this.selectedFieldsPanel.ResumeLayout(false);
            this.fieldSourcePanel.ResumeLayout(false);
            this._spreadsheetPanel.ResumeLayout(false);
            this._spreadsheetPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
