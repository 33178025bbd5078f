namespace Talrotro.OfficeTools.FieldsSearchTool
{
    partial class TalrotroFieldsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (_desktopProxy != null)
                    _desktopProxy.Dispose();
                if (_favoriteFieldsProxy != null)
                    _favoriteFieldsProxy.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalrotroFieldsControl));
			this._talrotroFieldsPanel = new System.Windows.Forms.Panel();
			this.buttonRemove = new System.Windows.Forms.Button();
			this._addAllButton = new System.Windows.Forms.Button();
			this._vistaBugPanel = new System.Windows.Forms.Panel();
			this._extendedDescriptionText = new System.Windows.Forms.TextBox();
			this._multiYellowKeyPicker = new WizardControls.MultiYellowKeyPicker();
			this.tabControlSearchResult = new WizardControls.TransparentTabControl();
			this.tabPageCategory = new System.Windows.Forms.TabPage();
			this._categorizedFieldsTree = new System.Windows.Forms.TreeView();
			this.tabPageList = new System.Windows.Forms.TabPage();
			this.fieldSearchResultList1 = new Talrotro.OfficeTools.FieldsSearchTool.FieldSearchResultList();
			this.tabPageFavorites = new System.Windows.Forms.TabPage();
			this.treeViewFavorites = new System.Windows.Forms.TreeView();
			this._moreDetailsButton = new System.Windows.Forms.CheckBox();
			this._lookForLabel = new System.Windows.Forms.Label();
			this._addButton = new System.Windows.Forms.Button();
			this._searchText = new System.Windows.Forms.TextBox();
			this._searchButton = new System.Windows.Forms.Button();
			this._resetButton = new System.Windows.Forms.Button();
			this._marketsLabel = new System.Windows.Forms.Label();
			this._marketDropDownButton = new System.Windows.Forms.Button();
			this.comboBoxSecurity = new System.Windows.Forms.ComboBox();
			this._valuesLabel = new System.Windows.Forms.Label();
			this.panelTabControl = new System.Windows.Forms.Panel();
			this._talrotroFieldsPanel.SuspendLayout();
			this._vistaBugPanel.SuspendLayout();
			this.tabControlSearchResult.SuspendLayout();
			this.tabPageCategory.SuspendLayout();
			this.tabPageList.SuspendLayout();
			this.tabPageFavorites.SuspendLayout();
			this.panelTabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// _talrotroFieldsPanel
			// 
			this._talrotroFieldsPanel.Controls.Add(this._vistaBugPanel);
			this._talrotroFieldsPanel.Controls.Add(this.panelTabControl);
			this._talrotroFieldsPanel.Controls.Add(this.buttonRemove);
			this._talrotroFieldsPanel.Controls.Add(this._addAllButton);
			this._talrotroFieldsPanel.Controls.Add(this._multiYellowKeyPicker);
			this._talrotroFieldsPanel.Controls.Add(this._moreDetailsButton);
			this._talrotroFieldsPanel.Controls.Add(this._lookForLabel);
			this._talrotroFieldsPanel.Controls.Add(this._addButton);
			this._talrotroFieldsPanel.Controls.Add(this._searchText);
			this._talrotroFieldsPanel.Controls.Add(this._searchButton);
			this._talrotroFieldsPanel.Controls.Add(this._resetButton);
			this._talrotroFieldsPanel.Controls.Add(this._marketsLabel);
			this._talrotroFieldsPanel.Controls.Add(this._marketDropDownButton);
			this._talrotroFieldsPanel.Controls.Add(this.comboBoxSecurity);
			this._talrotroFieldsPanel.Controls.Add(this._valuesLabel);
			resources.ApplyResources(this._talrotroFieldsPanel, "_talrotroFieldsPanel");
			this._talrotroFieldsPanel.Name = "_talrotroFieldsPanel";
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// _addAllButton
			// 
			resources.ApplyResources(this._addAllButton, "_addAllButton");
			this._addAllButton.Name = "_addAllButton";
			this._addAllButton.Click += new System.EventHandler(this._addAllButton_Click);
			// 
			// _vistaBugPanel
			// 
			this._vistaBugPanel.BackColor = System.Drawing.SystemColors.Control;
			this._vistaBugPanel.Controls.Add(this._extendedDescriptionText);
			resources.ApplyResources(this._vistaBugPanel, "_vistaBugPanel");
			this._vistaBugPanel.Name = "_vistaBugPanel";
			// 
			// _extendedDescriptionText
			// 
			resources.ApplyResources(this._extendedDescriptionText, "_extendedDescriptionText");
			this._extendedDescriptionText.Name = "_extendedDescriptionText";
			this._extendedDescriptionText.ReadOnly = true;
			// 
			// _multiYellowKeyPicker
			// 
			this._multiYellowKeyPicker.AvailableFieldTypes = null;
			this._multiYellowKeyPicker.AvailableYellowKeys = null;
			resources.ApplyResources(this._multiYellowKeyPicker, "_multiYellowKeyPicker");
			this._multiYellowKeyPicker.Name = "_multiYellowKeyPicker";
			this._multiYellowKeyPicker.MarketSectorsUpdated += new WizardControls.MarketSectorsUpdatedEvent(this._multiYellowKeyPicker_MarketSectorsUpdated);
			this._multiYellowKeyPicker.FieldTypeUpdated += new WizardControls.FieldTypeUpdatedEvent(this._multiYellowKeyPicker_FieldTypeUpdated);
			// 
			// tabControlSearchResult
			// 
			this.tabControlSearchResult.Controls.Add(this.tabPageCategory);
			this.tabControlSearchResult.Controls.Add(this.tabPageList);
			this.tabControlSearchResult.Controls.Add(this.tabPageFavorites);
			resources.ApplyResources(this.tabControlSearchResult, "tabControlSearchResult");
			this.tabControlSearchResult.Name = "tabControlSearchResult";
			this.tabControlSearchResult.SelectedIndex = 0;
			this.tabControlSearchResult.SelectedIndexChanged += new System.EventHandler(this.tabControlSearchResult_SelectedIndexChanged);
			// 
			// tabPageCategory
			// 
			this.tabPageCategory.Controls.Add(this._categorizedFieldsTree);
			resources.ApplyResources(this.tabPageCategory, "tabPageCategory");
			this.tabPageCategory.Name = "tabPageCategory";
			this.tabPageCategory.UseVisualStyleBackColor = true;
			// 
			// _categorizedFieldsTree
			// 
			this._categorizedFieldsTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this._categorizedFieldsTree, "_categorizedFieldsTree");
			this._categorizedFieldsTree.HideSelection = false;
			this._categorizedFieldsTree.Name = "_categorizedFieldsTree";
			this._categorizedFieldsTree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this._categorizedFieldsTree_AfterExpand);
			this._categorizedFieldsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._categorizedFieldsTree_AfterSelect);
			this._categorizedFieldsTree.DoubleClick += new System.EventHandler(this._categorizedFieldsTree_DoubleClick);
			this._categorizedFieldsTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this._categorizedFieldsTree_MouseDown);
			// 
			// tabPageList
			// 
			this.tabPageList.Controls.Add(this.fieldSearchResultList1);
			resources.ApplyResources(this.tabPageList, "tabPageList");
			this.tabPageList.Name = "tabPageList";
			this.tabPageList.UseVisualStyleBackColor = true;
			// 
			// fieldSearchResultList1
			// 
			resources.ApplyResources(this.fieldSearchResultList1, "fieldSearchResultList1");
			this.fieldSearchResultList1.MultiSelect = true;
			this.fieldSearchResultList1.Name = "fieldSearchResultList1";
			this.fieldSearchResultList1.ShowMoreDetails = false;
			this.fieldSearchResultList1.DoubleClickResult += new System.EventHandler(this.fieldSearchResultList1_DoubleClickResult);
			this.fieldSearchResultList1.SelectedResult += new Talrotro.OfficeTools.FieldsSearchTool.FieldSearchResultList.SelectedResultHandler(this.fieldSearchResultList1_SelectedResult);
			this.fieldSearchResultList1.NeedMoreData += new Talrotro.OfficeTools.FieldsSearchTool.FieldSearchResultList.NeedMoreDataHandler(this.fieldSearchResultList1_NeedMoreData);
			// 
			// tabPageFavorites
			// 
			this.tabPageFavorites.Controls.Add(this.treeViewFavorites);
			resources.ApplyResources(this.tabPageFavorites, "tabPageFavorites");
			this.tabPageFavorites.Name = "tabPageFavorites";
			this.tabPageFavorites.UseVisualStyleBackColor = true;
			// 
			// treeViewFavorites
			// 
			this.treeViewFavorites.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.treeViewFavorites, "treeViewFavorites");
			this.treeViewFavorites.HideSelection = false;
			this.treeViewFavorites.Name = "treeViewFavorites";
			this.treeViewFavorites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFavorites_AfterSelect);
			this.treeViewFavorites.DoubleClick += new System.EventHandler(this.treeViewFavorites_DoubleClick);
	
			//
			// _moreDetailsButton
			//
			resources.ApplyResources(this._moreDetailsButton, "_moreDetailsButton");
			this._moreDetailsButton.Name = "_moreDetailsButton";
			this._moreDetailsButton.CheckedChanged += new System.EventHandler(this._moreDetailsButton_CheckedChanged);
			//
			// _lookForLabel
			//
			resources.ApplyResources(this._lookForLabel, "_lookForLabel");
			this._lookForLabel.Name = "_lookForLabel";
			//
			// _addButton
			//
			resources.ApplyResources(this._addButton, "_addButton");
			this._addButton.Name = "_addButton";
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			//
			// _searchText
			//
			resources.ApplyResources(this._searchText, "_searchText");
			this._searchText.Name = "_searchText";
			this._searchText.TextChanged += new System.EventHandler(this._searchText_TextChanged);
			this._searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this._searchText_KeyDown);
			//
			// _searchButton
			//
			resources.ApplyResources(this._searchButton, "_searchButton");
			this._searchButton.Name = "_searchButton";
			this._searchButton.Click += new System.EventHandler(this._searchButton_Click);
			//
			// _resetButton
			//
			resources.ApplyResources(this._resetButton, "_resetButton");
			this._resetButton.Name = "_resetButton";
			this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
			// 
			// _marketsLabel
			// 
			resources.ApplyResources(this._marketsLabel, "_marketsLabel");
			this._marketsLabel.Name = "_marketsLabel";
			// 
			// _marketDropDownButton
			// 
			resources.ApplyResources(this._marketDropDownButton, "_marketDropDownButton");
			this._marketDropDownButton.Name = "_marketDropDownButton";
			this._marketDropDownButton.Click += new System.EventHandler(this._marketDropDownButton_Click);
			this._marketDropDownButton.Paint += new System.Windows.Forms.PaintEventHandler(this._marketDropDownButton_Paint);
			//
			// comboBoxSecurity
			//
			this.comboBoxSecurity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxSecurity, "comboBoxSecurity");
			this.comboBoxSecurity.FormattingEnabled = true;
			this.comboBoxSecurity.Name = "comboBoxSecurity";
			this.comboBoxSecurity.SelectedIndexChanged += new System.EventHandler(this.comboBoxSecurity_SelectedIndexChanged);
			// 
			// _valuesLabel
			// 
			resources.ApplyResources(this._valuesLabel, "_valuesLabel");
			this._valuesLabel.Name = "_valuesLabel";
			// 
			// panelTabControl
			// 
			this.panelTabControl.Controls.Add(this.tabControlSearchResult);
			resources.ApplyResources(this.panelTabControl, "panelTabControl");
			this.panelTabControl.Name = "panelTabControl";
			// 
			// TalrotroFieldsControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._talrotroFieldsPanel);
			this.Name = "TalrotroFieldsControl";
			resources.ApplyResources(this, "$this");
			this._talrotroFieldsPanel.ResumeLayout(false);
			this._talrotroFieldsPanel.PerformLayout();
			this._vistaBugPanel.ResumeLayout(false);
			this._vistaBugPanel.PerformLayout();
			this.tabControlSearchResult.ResumeLayout(false);
			this.tabPageCategory.ResumeLayout(false);
			this.tabPageList.ResumeLayout(false);
			this.tabPageFavorites.ResumeLayout(false);
			this.panelTabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

        #endregion

		private System.Windows.Forms.Panel _talrotroFieldsPanel;
		private System.Windows.Forms.TreeView _categorizedFieldsTree;
		private System.Windows.Forms.TextBox _extendedDescriptionText;
		private System.Windows.Forms.CheckBox _moreDetailsButton;
		private System.Windows.Forms.Label _lookForLabel;
        private System.Windows.Forms.Button _addButton;
        private System.Windows.Forms.TextBox _searchText;
        private System.Windows.Forms.Button _searchButton;
		private System.Windows.Forms.Button _resetButton;
		private System.Windows.Forms.Label _marketsLabel;
		private System.Windows.Forms.Button _marketDropDownButton;
		private WizardControls.TransparentTabControl tabControlSearchResult;
		private System.Windows.Forms.TabPage tabPageCategory;
		private System.Windows.Forms.TabPage tabPageList;
        private FieldSearchResultList fieldSearchResultList1;
		private WizardControls.MultiYellowKeyPicker _multiYellowKeyPicker;
		private System.Windows.Forms.Panel _vistaBugPanel;
		private System.Windows.Forms.Button _addAllButton;
		private System.Windows.Forms.TabPage tabPageFavorites;
		private System.Windows.Forms.TreeView treeViewFavorites;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.ComboBox comboBoxSecurity;
		private System.Windows.Forms.Label _valuesLabel;
		private System.Windows.Forms.Panel panelTabControl;

    }
}
