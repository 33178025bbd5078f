/*
 * Shows a tree of pricing scenarios and, for the picked scenario, lists its reactive fields and
 * then the overrides of a chosen reactive field. SetBusinessModel must run first: it builds the
 * scenario model and the override update model and subscribes to their events, and the Load
 * handler then fills the tree from that model. Selecting a leaf records its tree path and optional
 * bid/ask side, then asks the model for fields. When rows are still loading, a placeholder is
 * shown and the model's later events reload the lists on the UI thread from that recorded path.
 * Every selection change refreshes selectedFields and raises SelectField, and a double-click
 * raises AddField.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using Talrotro.Api.Metadata;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.FieldsSearchTool.Properties;

    public partial class ScenarioTab : UserControl
    {
        #region Public Delegate

        /// <summary>
        /// Raised with the field or override the user double-clicked.
        /// </summary>
        public delegate void AddFieldHandler(IField field);

        /// <summary>
        /// Raised with the field just selected, or with null when the selection is cleared.
        /// </summary>
        public delegate void SelectFieldHandler(IField field);

        #endregion

        #region Public Events

        // Fires when the User wants to Add a Field / Override
        public event AddFieldHandler AddField;

        // Fires when the user selects a Field / Override
        public event SelectFieldHandler SelectField;

        #endregion

        // ---------------------------------------------

        #region Private Fields

        private ScenarioSelectionModel model;
        /// <summary>
        /// Passed to GetFilteredOverrides, and raises the event that later replaces the override
        /// list.
        /// </summary>
        private OverrideListUpdateModel overrideListUpdateModel;
        /// <summary>
        /// Maps a selected reactive field to the fields it can be overridden by.
        /// </summary>
        private OverrideMetadata overrideMetadata;

        /// <summary>
        /// The override list last shown for a single selected reactive field. Null means no
        /// override list is active, and in that state late override updates are ignored.
        /// </summary>
        private IField[] _currentOverridesList;
        /// <summary>
        /// Created only in SetBusinessModel, so SelectedFields and every selection handler need
        /// that call first.
        /// </summary>
        private List<IField> selectedFields;
        /// <summary>
        /// Side of the last selected bid/ask leaf: true for Bid, false for Ask, null when the leaf
        /// has no sides.
        /// </summary>
        private bool? _lastIsBid = null;
        /// <summary>
        /// Tree path of the last selected leaf, root first. It is set to null when a grouping node
        /// is picked, which makes later field-list updates do nothing.
        /// </summary>
        private List<int> _lastIndices = new List<int>();

        #endregion

        #region Constructors

        public ScenarioTab()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        public IField[] SelectedFields
        {
            get { return selectedFields.ToArray(); }
        }

        #endregion

        #region Public Methods

        // Links to Business Model
        public void SetBusinessModel()
        {
            // Set Business Model Data
            model = new ScenarioSelectionModel(ScenariosSerializer.SampleScenarios);
            // The update model wraps the scenario model, so it is created after it.
            overrideListUpdateModel = new OverrideListUpdateModel(model);
            model.UpdatedFieldListAvailable += new ScenarioSelectionModel.UpdatedFieldListAvailableHandler(model_UpdatedFieldListAvailable);
            overrideListUpdateModel.UpdateOverrideListAvailable += new OverrideListUpdateModel.UpdateOverrideListAvailableHandler(overrideListUpdateModel_UpdateOverrideListAvailable);

            overrideMetadata = new OverrideMetadata(ScenariosSerializer.SampleScenarios);

            selectedFields = new List<IField>();
        }

        public void CleanUp()
        {
            if (model != null)
            {
                model.UpdatedFieldListAvailable -= model_UpdatedFieldListAvailable;
                overrideListUpdateModel.UpdateOverrideListAvailable -= overrideListUpdateModel_UpdateOverrideListAvailable;
                // Does nothing when SetBusinessModel never ran.
                model.CleanUp();
            }
        }
        /// <summary>
        /// Adds one root node per market sector category, tagged with the category, and its
        /// scenario subtree below it. If no model is set, the tree stays empty.
        /// </summary>
        private void GetBusinessModel()
        {
            if (model != null)
            {
                var scens = model.AvailableScenarios;
                foreach (var category in scens.MarketSectorCategory)
                {
                    var node = new TreeNode(category.Name);
                    node.Tag = category;
                    UnpackFunctionScenarioTypeNodes(node, category.FunctionScenario);
                    treeViewScenarios.Nodes.Add(node);
                }
            }
        }
        
        #endregion

        #region Private Methods

        private void ScenarioTab_Load(object sender, EventArgs e)
        {
            GetBusinessModel();
        }

        /// <summary>
        /// Each node's Tag is its scenario's first item, not the scenario itself, and that tag's
        /// type later tells AfterSelect whether the node is a group or a leaf. Items[0] is read
        /// without a check, so every scenario needs at least one item, and only that first item
        /// decides the node kind. Bid/ask scenarios get two untagged children, "Bid" at index 0 and
        /// "Ask" at index 1. Nested scenarios are unpacked recursively after their items are cast.
        /// </summary>
        private void UnpackFunctionScenarioTypeNodes(TreeNode node, FunctionScenarioType[] functionScenarios)
        {
            foreach (var functionScenario in functionScenarios)
            {
                var child = new TreeNode(functionScenario.Name + " [" + functionScenario.Function + "]");         
                if (functionScenario.Items[0] is BidAskScenarioType)
                {
                    child.Nodes.Add("Bid");
                    child.Nodes.Add("Ask");
                }
                else if (functionScenario.Items[0] is FunctionScenarioType)
                {
                    UnpackFunctionScenarioTypeNodes(child,
                        Array.ConvertAll(functionScenario.Items, ToFunctionScenarioType));
                }
                child.Tag = functionScenario.Items[0];
                node.Nodes.Add(child);
            }            
        }

        private static FunctionScenarioType ToFunctionScenarioType(Object obj) { return (FunctionScenarioType)obj; }


        private void treeViewScenarios_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Category, nested-scenario and bid/ask nodes are groups and have no fields of their
            // own, so the lists and the remembered path are reset.
            if (e.Node.Tag is FunctionScenarioType || e.Node.Tag is MarketSectorCategoryType || e.Node.Tag is BidAskScenarioType)
            {
                // Reset List View
                model.ClearFieldList();
                ClearFieldList();
                _lastIsBid = null;
                _lastIndices = null;
                return;
            }

            var indices = new List<int>();
            TreeNode parent;
            bool? isBid = null;

            // A null Tag marks a Bid or Ask child, so its index gives the side and the path starts
            // at its parent.
            if (e.Node.Tag == null)
            {
                parent = e.Node.Parent;

                if (e.Node.Index == 0)
                {
                    isBid = true;
                }
                else
                {
                    isBid = false;
                }

            }
            else
            {
                parent = e.Node;
            }

            // Collects child indices from the node up to the root, then reverses them. For
            // example, "Bid" under scenario node 3 of root category 1 gives [3, 1] → [1, 3] with
            // isBid true.
            do
            {
                indices.Add(parent.Index);
                parent = parent.Parent;
            } while (parent != null);

            indices.Reverse();

            _lastIsBid = isBid;
            _lastIndices = indices;

            LoadReactiveListView(model.GetFieldList(isBid,indices));
        }

        /// <summary>
        /// Shows only FieldInfoField entries as rows, tagged with the field. Placeholder rows have
        /// no Tag, so both lists are disabled while one is shown. This keeps the double-click and
        /// selection handlers away from an untagged row.
        /// </summary>
        private void LoadReactiveListView(IField[] fields)
        {           
            ClearFieldList();

            ListViewItem item;
            // For MnemonicOnlyField, retrieve the reactive fields for it.
            if (fields.Length > 0 && fields[0] is MnemonicOnlyField)
            {
                item = new ListViewItem(Properties.Resources.LoadingInfo);
                item.ToolTipText = Properties.Resources.LoadingInfo;
                listViewReactives.Items.Add(item);
                EnableLists(false);
            }
            else
            {
                var mnemonicResult = new List<ListViewItem>();

                foreach (var field in fields)
                {
                    if (field is FieldInfoField)
                    {
                        item = new ListViewItem(field.Description);
                        item.Tag = field;
                        item.ToolTipText = string.Format("{0} [{1}]", field.Description, field.Mnemonic);
                        mnemonicResult.Add(item);
                    }
                }

                if (mnemonicResult.Count == 0)
                {
                    item = new ListViewItem(Properties.Resources.NotAvailable);
                    item.ToolTipText = Properties.Resources.NotAvailable;
                    listViewReactives.Items.Add(item);
                    EnableLists(false);
                }
                else
                {
                    listViewReactives.Items.AddRange(mnemonicResult.ToArray());
                    EnableLists(true);
                }
            }
        }

        private void EnableLists(bool enable)
        {
            listViewReactives.Enabled = enable;
            listViewOverrides.Enabled = enable;
        }

        /// <summary>
        /// Applies a new override list only when a leaf path is active, an override list is already
        /// being shown, and the id equals the one the update model reports for this array. It then
        /// re-runs the reactive selection handler with a null event, which redraws from
        /// _currentOverridesList without querying again and without raising SelectField.
        /// </summary>
        void overrideListUpdateModel_UpdateOverrideListAvailable(string id, IField[] overrides)
        {
            WaitCallback callback = delegate
            {
                if (_lastIndices != null && _lastIndices.Count > 0 && _currentOverridesList != null && id == overrideListUpdateModel.GetOverrideRequestId(overrides))
                {
                    _currentOverridesList = overrides;
                    listViewReactives_ItemSelectionChanged(this, null);
                }
            };

            if (InvokeRequired)
            {
                // Marshals to the UI thread. WaitCallback takes one argument, so a one-element
                // array passes a single null.
                Invoke(callback, new object[1]);
            }
            else
            {
                callback.Invoke(null);
            }
        }

        /// <summary>
        /// Rebuilds the reactive list from the remembered path once the model has new data. This is
        /// skipped after a grouping node was picked.
        /// </summary>
        void model_UpdatedFieldListAvailable()
        {
            WaitCallback callback = delegate
            {
                if (_lastIndices != null && _lastIndices.Count > 0)
                {
                    LoadReactiveListView(model.GetFieldList(_lastIsBid, _lastIndices));
                }
            };

            if (InvokeRequired)
            {
                Invoke(callback, new object[1]);
            }
            else
            {
                callback.Invoke(null);
            }
        }

        private void ClearFieldList()
        {
            listViewReactives.Items.Clear();
            listViewOverrides.Items.Clear();
            ClearSelectedField();
            // Clearing this also stops pending override updates from being applied.
            _currentOverridesList = null;
        }

        /// <summary>
        /// Replaces, rather than merges, the selection with the tags of the given list's selected
        /// rows. Selecting in one list therefore drops the other list's picks.
        /// </summary>
        private void UpdateSelectedFieldList(ListView.SelectedListViewItemCollection selectedItems)
        {
            this.selectedFields.Clear();

            foreach (ListViewItem selectedItem in selectedItems)
            {
                this.selectedFields.Add((IField)selectedItem.Tag);
            }
        }

        #endregion

        #region Private Events

        /// <summary>
        /// With e null, this handler is being re-run by the override update. In that case it reuses
        /// _currentOverridesList and skips SelectField. Overrides are shown only when exactly one
        /// reactive field is selected, so a multi-selection leaves the override list empty.
        /// </summary>
        private void listViewReactives_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            listViewOverrides.Items.Clear();

            if (listViewReactives.SelectedItems.Count == 0)
            {
                _currentOverridesList = null;
                ClearSelectedField();
                return;
            }
            
            IField selectedField = null;
            if (e != null)
            {
                selectedField = (IField)(e.IsSelected ? e.Item : listViewReactives.SelectedItems[0]).Tag;
            }

            UpdateSelectedFieldList(listViewReactives.SelectedItems);

            if (listViewReactives.SelectedItems.Count == 1)
            {
                if (e != null)
                {
                    _currentOverridesList = model.GetFilteredOverrides(overrideMetadata.LookupOverridableFields(selectedField), overrideListUpdateModel, true);   
                }

                ListViewItem item;
                // An unresolved first override shows a loading row, and only the override list is
                // disabled.
                if (_currentOverridesList.Length > 0 && _currentOverridesList[0] is MnemonicOnlyField)
                {
                    item = new ListViewItem(Properties.Resources.LoadingInfo);
                    item.ToolTipText = Properties.Resources.LoadingInfo;
                    listViewOverrides.Items.Add(item);
                    listViewOverrides.Enabled = false;
                }
                else
                {
                    listViewOverrides.Enabled = true;
                    foreach (var o in _currentOverridesList)
                    {
                        item = new ListViewItem(o.Description);
                        item.Tag = o;      
                        item.ToolTipText = string.Format("{0} [{1}]",o.Description, o.Mnemonic);                  
                        listViewOverrides.Items.Add(item);
                        
                    }
                }
            }

            if (selectedField != null)
            {
                if (SelectField != null)
                {
                    // Update selected text box              
                    SelectField(selectedField); 
                }
            }
        }

        /// <summary>
        /// Adds the first selected row's field. Placeholder rows cannot be reached here because
        /// their list is disabled.
        /// </summary>
        private void listViewReactives_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (AddField != null)
            {
                AddField((IField)listViewReactives.SelectedItems[0].Tag);
            }
        }

        /// <summary>
        /// An empty selection clears selectedFields and sends SelectField(null).
        /// </summary>
        private void listViewOverrides_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (listViewOverrides.SelectedItems.Count == 0)
            {
                ClearSelectedField();
                return;
            }
            var selectedField = (IField) (e.IsSelected ? e.Item : listViewOverrides.SelectedItems[0]).Tag;

            UpdateSelectedFieldList(listViewOverrides.SelectedItems);

            if (SelectField != null)
            {
                SelectField(selectedField);
            }
        }

        private void listViewOverrides_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (AddField != null)
            {
                AddField((IField) listViewOverrides.SelectedItems[0].Tag);
            }
        }

        /// <summary>
        /// Notifies listeners with null so they can clear whatever shows the current field.
        /// </summary>
        private void ClearSelectedField()
        {
            this.selectedFields.Clear();
            
            if (SelectField != null)
            {
                SelectField(null);
            }
        }

        #endregion
    }
}
