/*
 * Shows the user's selected fields as a single-column list with type icons, hover tooltips and
 * drag reordering, and keeps that list in step with an ISelectedFieldsModel. Call Initialize
 * before assigning Model, because adding rows reads the field selection control and the drag-drop
 * manager that Initialize stores. In multi-security chart mode a security combo box appears.
 * _mapSecurityToFields then caches one field model per combo index, and switching the combo swaps
 * the displayed model. Edits are mirrored into the charts model's definition items, and the
 * assign-to-all check box copies the current security's fields onto every other security. Set
 * MultiSecurityChartMode before ChartsModel, since the ChartsModel setter reads the mode to decide
 * the layout.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.DataModel.Charts;
    using Talrotro.Util.Api.DataTypes;
    using WizardControls;

    public partial class SelectedFieldsTreeControl : UserControl, ISelectedFieldsController
    {
        #region Fields
        /// <summary>
        /// Image keys looked up in typesImageList by AddIcon. PLAIN_BACKGROUND goes on fields that
        /// are not yet FieldInfoField instances, and RTHISTORIC_BACKGROUND replaces an earlier type
        /// icon when a historical flag is added on top of it.
        /// </summary>
        private const string PLAIN_BACKGROUND = "Loading";
        private const string RT_BACKGROUND = "Realtime";
        private const string BDATASET_BACKGROUND = "Dataset";
        private const string HISTORIC_BACKGROUND = "Historical";
        private const string RTHISTORIC_BACKGROUND = "Realtime_Historical";

        /// <summary>
        /// Maps a combo box index (boxed int) to the ISelectedFieldsModel for that security. A
        /// Hashtable returns null for a missing key, and the combo and Add paths rely on that to
        /// fall back to a fresh FieldList, including for index -1 when the combo is empty.
        /// </summary>
        private readonly Hashtable _mapSecurityToFields = new Hashtable();

        private ImageList typesImageList;

        private FieldSelectionControl fieldSelectionControl;

        /// <summary>
        /// Created in Initialize. AddItem widens its LongestNodeLength, so it must exist before any
        /// row is added.
        /// </summary>
        private DragDropManager _dragDropManager;

        private ISelectedFieldsModel model;
        private IChartsModel _chartsModel;

        private bool _multiSecurityChartMode;
        /// <summary>
        /// Hover state for tooltips: the last item under the mouse and which part of it (label,
        /// icon or neither) the current tooltip text was built for.
        /// </summary>
        private ListViewItem currentHoverItem;
        private ItemBoundsPortion currentCoverPortion;

        private bool _singleFieldSelectionMode;

        /// <summary>
        /// Index of the security whose fields are on screen. It indexes both the combo box and
        /// MultiSecurityDefinitionItems, so both lists must share the same order.
        /// </summary>
        private int _currentItem;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedFieldsTreeControl"/> class.
        /// </summary>
        public SelectedFieldsTreeControl()
        {
            InitializeComponent();

            if (this.comboBoxSecurityItems.Items.Count > 0)
            {
                this._currentItem = 0;
            }

            // Starts in the single-security layout; InitializeSecurityComboBox shows the security
            // panel only when multi-security mode is on.
            this.HideComboBoxPanel();
        }

        /// <summary>
        /// Initializes the specified types image list.
        /// </summary>
        /// <param name="typesImageList">The types image list.</param>
        /// <param name="fieldSelectionControl">The field selection control that shows this list.</param>
        public void Initialize(ImageList typesImageList, FieldSelectionControl fieldSelectionControl)
        {
            this.typesImageList = typesImageList;
            this.fieldSelectionControl = fieldSelectionControl;
            this.treeControl.SmallImageList = this.typesImageList;

            // The model is passed as a lambda so the tracker reads whichever model is current at
            // drag time. At this point model may still be null, and it is replaced whenever the
            // security combo switches.
            var tracker = new PrivateReorderTracker(
                new ListViewDropTarget(this.treeControl), () => this.model, this.fieldSelectionControl);

            this._dragDropManager = new DragDropManager(tracker);

            // Keeps the combo's enabled state in step with the check box. The designer starts the
            // box checked, so the combo starts disabled.
            if (this.checkBoxAssignToAll.Checked)
            {
                this.comboBoxSecurityItems.Enabled = false;
            }
            else
            {
                this.comboBoxSecurityItems.Enabled = true;
            }
        }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public IField[] Fields => this.model.Fields;

        /// <summary>
        /// Gets or sets a value indicating whether [single field selection mode].
        /// </summary>
        /// <value><c>true</c> if [single field selection mode]; otherwise, <c>false</c>.</value>
        public bool SingleFieldSelectionMode { get => this._singleFieldSelectionMode; set => this._singleFieldSelectionMode = value; }

        #region ISelectedFieldsController Members

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        public Label Label => this.selectedFieldsLabel;

        /// <summary>
        /// Gets the control.
        /// </summary>
        /// <value>The control.</value>
        public Control Control => this;

        /// <summary>
        /// Gets the drop target.
        /// </summary>
        /// <value>The drop target.</value>
        public Control DropTarget => this.treeControl;

        /// <summary>
        /// Sets the model.
        /// </summary>
        /// <value>The model.</value>
        public ISelectedFieldsModel Model
        {
            // Rebuilds the visible list from the new model's fields before storing it. AddItem
            // reads fieldSelectionControl and the drag-drop manager, so Initialize must have run
            // before any model is assigned.
            set
            {
                this.ClearItems();

                var fields = value.Fields;

                for (int i = 0; i < fields.Length; i++)
                {
                    this.AddItem(fields[i]);
                }

                this.model = value;
            }
        }


        /// <summary>
        /// Gets or sets the charts model.
        /// </summary>
        /// <value>The charts model.</value>
        public IChartsModel ChartsModel
        {
            // Setting this rebuilds the security combo and reselects its first entry, which also
            // replaces Model.
            get => this._chartsModel;
            set
            {
                this._chartsModel = value;

                this.InitializeSecurityComboBox();
            }
        }

        /// <summary>
        /// Gets or sets multi security chart mode.
        /// </summary>
        public bool MultiSecurityChartMode
        {
            get => this._multiSecurityChartMode;
            set => this._multiSecurityChartMode = value;
        }

        /// <summary>
        /// Adds the specified field.
        /// </summary>
        /// <param name="field">The field.</param>
        public void Add(IField field)
        {
            // Outside multi-security mode a field already present, compared by Equals, is silently
            // ignored. In multi-security mode no duplicate check is made here.
            if ((!this._multiSecurityChartMode) && Array.Exists(this.model.Fields, field.Equals))
            {
                return;
            }

            // The cap counts fields across all definition items together, not only the current
            // security. The error shown on the combo is cleared later by ClearItems, or by
            // RemoveItems once fewer than 20 rows remain.
            if (this._multiSecurityChartMode
                && ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems.FieldsCount >= 20)
            {
                this._errorProvider.SetError(this.comboBoxSecurityItems, "Exceeded maximum number of datalines (20).");

                return;
            }

            this.AddItem(field);

            if (this._multiSecurityChartMode)
            {
                // Records the current model under the current combo index so that switching back
                // to this security finds it again.
                this._mapSecurityToFields[this._currentItem] = this.model;
                ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[this._currentItem].AddField(field);
            }

            this.model.Add(field);

            // With assign-to-all on, the current security's new field list is copied straight away
            // to every other security.
            if (this._multiSecurityChartMode && this.checkBoxAssignToAll.Checked)
            {
                this.AssignSelectedToAll();
            }
        }

        /// <summary>
        /// Removes this selected.
        /// </summary>
        public void RemoveSelected()
        {
            // RemoveItems takes the rows off the list and returns their fields in selection order;
            // the same array is then removed from the model and, in multi mode, from the chart
            // definitions.
            var itemsSelect = this.RemoveItems(this.treeControl.SelectedItems);

            this.model.Remove(itemsSelect);

            // In multi-security chart mode the chart definition items are trimmed too.
            if (this._multiSecurityChartMode)
            {
                this.RemoveSingleSelectedSecurity(itemsSelect);
            }
        }

        /// <summary>
        /// Removes the single selected security.
        /// </summary>
        /// <param name="removed">The removed.</param>
        public void RemoveSingleSelectedSecurity(IField[] removed)
        {
            // With assign-to-all on, every security holds the same fields, so the removed fields
            // are stripped from all definition items; otherwise only the current security is
            // changed.
            if (this._multiSecurityChartMode)
            {
                if (this.checkBoxAssignToAll.Checked == false)
                {
                    ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[this._currentItem].RemoveFields(removed);
                }
                else
                {
                    foreach (var item in ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems)
                    {
                        item.RemoveFields(removed);
                    }
                }
            }
        }

        /// <summary>
        /// Removes this all.
        /// </summary>
        public void RemoveAll()
        {
            this.ClearItems();
            // The current Fields array is passed to Remove, so every field in it is removed.
            this.model.Remove(this.model.Fields);

            if (this._multiSecurityChartMode)
            {
                foreach (var item in ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems)
                {
                    item.ClearFields();
                }

                // Also empties every cached per-security model, so switching securities afterwards
                // shows empty lists too.
                var iterSelectedFieldsSecurities = this._mapSecurityToFields.GetEnumerator();
                while (iterSelectedFieldsSecurities.MoveNext())
                {
                    ISelectedFieldsModel selectedFields = (ISelectedFieldsModel)iterSelectedFieldsSecurities.Value;
                    selectedFields.Remove(selectedFields.Fields);
                }
            }
        }

        /// <summary>
        /// Updates the field info.
        /// </summary>
        /// <param name="fields">The fields.</param>
        public void UpdateFieldInfo(params IField[] fields)
        {
            foreach (var field in fields)
            {
                // Matches by Equals. Fields not already in the model are skipped rather than
                // added.
                var oldField = Array.Find(this.model.Fields, field.Equals);

                if (oldField != null)
                {
                    this.model.Update(field);

                    // Rows are keyed by mnemonic, as set in AddItem, so the existing row is found
                    // by the old field's mnemonic.
                    var item = this.treeControl.Items[oldField.Mnemonic];

                    this.AddIcon(item, field);

                    // The new field replaces the Tag so later tooltips read the updated type
                    // flags.
                    item.Tag = field;
                }
            }
        }
        #endregion

        /// <summary>
        /// Hides the combo box panel.
        /// </summary>
        private void HideComboBoxPanel()
        {
            this.panelSecurityItem.Visible = false;
            this.selectedFieldsLabel.Visible = true;
            // Fixed layout for the single-security case: the label sits above the list, and the
            // list takes the space of the hidden security panel.
            this.treeControl.Location = new Point(0, 28);
            this.treeControl.Size = new Size(264, 361);
        }


        /// <summary>
        /// Initializes the security combo box.
        /// </summary>
        private void InitializeSecurityComboBox()
        {
            // Outside multi-security mode only the layout is reset; the model and combo are left
            // unchanged.
            if (!this._multiSecurityChartMode)
            {
                this.HideComboBoxPanel();
                return;
            }

            // Propagates the current security's fields, using the _currentItem left from before,
            // before the combo contents are rebuilt.
            this.AssignSelectedToAll();
            this.panelSecurityItem.Visible = true;
            this.selectedFieldsLabel.Visible = false;
            this.treeControl.Location = new Point(0, 84);
            this.treeControl.Size = new Size(311, 379);

            this.comboBoxSecurityItems.Items.Clear();
            // Each definition item becomes one entry. With two securities the text is Security1
            // and Security2 joined by "|" (for example "A|B"); with only Security1 it is just "A".
            // The cache is not reset on this path.
            if (this._chartsModel is MultipleSecurityChartsModel)
            {
                foreach (var item in ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems)
                {
                    string securityString;
                    string security1ToSecurity2DifferentiationString = string.Empty;
                    string security2ToFieldsDifferentiationString = string.Empty;

                    if (item.Security2 != null)
                    {
                        security2ToFieldsDifferentiationString = "|" + item.Security2.DisplayName;
                    }

                    securityString = item.Security1.DisplayName + security1ToSecurity2DifferentiationString + security2ToFieldsDifferentiationString;

                    this.comboBoxSecurityItems.Items.Add(securityString);
                }
            }
            else if (this._chartsModel is MultiSecurityNoSpreadRatioChartsModel)
            {
                // For this chart type the cache is rebuilt from the charts model, so the current
                // model is emptied first and stale cached entries are dropped.
                if (this.model != null)
                {
                    this.model.Remove(this.model.Fields);
                }
                
                this._mapSecurityToFields.Clear();
                int i = 0;
                foreach (var item in ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems)
                {
                    var securityString = item.Security1.DisplayName;

                    this.comboBoxSecurityItems.Items.Add(securityString);

                    var fieldList = ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[i].Fields;

                    var securityFieldsModel = new FieldList();

                    foreach (var field in fieldList)
                    {
                        securityFieldsModel.Add(field);
                    }

                    // Each security gets its own FieldList seeded from its definition item's
                    // fields, keyed by position i so it lines up with the combo index.
                    this._mapSecurityToFields[i] = securityFieldsModel;
                    i++;
                }
            }
            else if (((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems.Count > 0)
            {
                // Any other charts model lists the two securities of its first definition item as
                // two combo entries. This path requires that item's Security2 to be non-null.
                this.comboBoxSecurityItems.Items.Add(((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[0].Security1.Name);
                this.comboBoxSecurityItems.Items.Add(((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[0].Security2.Name);
            }

            // Selecting the first entry loads that security's cached model into the list, or an
            // empty one if none is cached.
            this.SelectComboBoxFirstItem();
        }

        /// <summary>
        /// Selects the combo box first item.
        /// </summary>
        private void SelectComboBoxFirstItem()
        {
            // select first item, or none when the charts model has no security
            this.comboBoxSecurityItems.SelectedIndex = this.comboBoxSecurityItems.Items.Count > 0 ? 0 : -1;
            // The index is -1 when the combo is empty, so the lookup below misses and an empty
            // FieldList is shown.
            this._currentItem = this.comboBoxSecurityItems.SelectedIndex;
            ISelectedFieldsModel selectedFields = (ISelectedFieldsModel)this._mapSecurityToFields[this._currentItem];

            if (selectedFields == null)
            {
                // Assigning through the Model setter rebuilds the visible rows, not only the
                // stored reference.
                this.Model = new FieldList();
                return;
            }

            this.Model = selectedFields;
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="field">The field.</param>
        private void AddItem(IField field)
        {
            ListViewItem item = new ListViewItem();
            item.Tag = field;
            item.Text = field.Description;
            // The mnemonic becomes the item's key, which UpdateFieldInfo uses for lookup and
            // SetToolTip compares against Text.
            item.Name = field.Mnemonic;

            this.AddIcon(item, field);

            this.treeControl.Items.Add(item);

            // Bounds are measured after the row is in the list. LongestNodeLength only ever grows
            // here; removing rows never shrinks it.
            var newWidth = item.GetBounds(ItemBoundsPortion.ItemOnly).Width;
            if (this._dragDropManager.LongestNodeLength < newWidth)
            {
                this._dragDropManager.LongestNodeLength = newWidth;
            }
        }

        /// <summary>
        /// Adds the icon.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="field">The field.</param>
        private void AddIcon(ListViewItem item, IField field)
        {
            int iconsUsed = 0;
            int numberOfFieldTypesShown = this.fieldSelectionControl.NumberOfFieldTypesShown;
            bool searchToolMode = this.fieldSelectionControl.FieldsSearchToolMode;

            // With no field types to show, the image list is detached so rows leave no space for
            // icons.
            if (numberOfFieldTypesShown == 0)
            {
                if (this.treeControl.SmallImageList != null)
                {
                    this.treeControl.SmallImageList = null;
                }
            }

            else
            {
                if (this.treeControl.SmallImageList == null)
                {
                    this.treeControl.SmallImageList = this.typesImageList;
                }

                // Fields that are not FieldInfoField instances get the loading image and no type
                // icons.
                if (!(field is FieldInfoField))
                {
                    item.ImageKey = PLAIN_BACKGROUND;
                    return;
                }

                // Each flag claims one of numberOfFieldTypesShown slots, and a later key
                // overwrites an earlier one. Example with 2 slots: a real-time, historical field
                // in search tool mode gets RT_BACKGROUND, then RTHISTORIC_BACKGROUND. With 1 slot
                // the historical check fails and RT_BACKGROUND stays. Real-time plus bulk with 2
                // slots ends on BDATASET_BACKGROUND.
                if (field.IsRealTime && (iconsUsed < numberOfFieldTypesShown))
                {
                    item.ImageKey = RT_BACKGROUND;
                    iconsUsed++;
                }

                if (field.IsBulkData && (iconsUsed < numberOfFieldTypesShown))
                {
                    item.ImageKey = BDATASET_BACKGROUND;
                    iconsUsed++;
                }

                // Historical is shown only in search tool mode. It uses the combined image when an
                // earlier flag already took a slot.
                if (field.IsHistorical && (iconsUsed < numberOfFieldTypesShown) && searchToolMode)
                {
                    if (iconsUsed > 0)
                    {
                        item.ImageKey = RTHISTORIC_BACKGROUND;
                    }
                    else
                    {
                        item.ImageKey = HISTORIC_BACKGROUND;
                    }

                    iconsUsed++;
                }
                // When no flag applied, a blank image keeps the row's text aligned with rows that
                // have icons.
                if ((iconsUsed == 0) && (iconsUsed < numberOfFieldTypesShown))
                {
                    item.ImageKey = "Blank";
                }
            }
        }


        /// <summary>
        /// Clears the items.
        /// </summary>
        private void ClearItems()
        {
            this.treeControl.Items.Clear();
            this.treeControl.SelectedItems.Clear();

            if (this._multiSecurityChartMode)
            {
                // Clears the data-line limit error whenever the list is rebuilt in multi mode, for
                // example on a combo switch.
                this._errorProvider.Clear();
            }
        }

        /// <summary>
        /// Removes the items.
        /// </summary>
        /// <param name="selectedItemsCollection">The selected items collection.</param>
        /// <returns></returns>
        private IField[] RemoveItems(ListView.SelectedListViewItemCollection selectedItemsCollection)
        {
            int count = selectedItemsCollection.Count;
            var removed = new IField[count];

            // The selected rows are copied out first, because each item.Remove() shrinks the live
            // SelectedItems collection; removing while indexing it would skip rows.
            List<ListViewItem> toRemove = new List<ListViewItem>(count);

            for (int i = 0; i < count; i++)
            {
                toRemove.Add(selectedItemsCollection[i]);
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                var item = toRemove[i];
                removed[i] = (IField)item.Tag;

                item.Remove();
            }

            // The error is cleared by the visible row count here, while Add checks the total
            // across all definition items.
            if (this._multiSecurityChartMode && this.treeControl.Items.Count < 20)
            {
                this._errorProvider.Clear();
            }

            return removed;
        }

        private void treeControl_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            Point point = Control.MousePosition;
            // MousePosition is in screen coordinates; item bounds are in list client coordinates,
            // so the point is converted before SetToolTip tests it.
            point = this.treeControl.PointToClient(point);

            var item = e.Item;
            this.currentHoverItem = item;

            this.SetToolTip(item, point);
        }

        private void treeControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.Location;

            ListViewItem item = this.treeControl.GetItemAt(point.X, point.Y);
            if (item != null)
            {
                // The tooltip text is rebuilt only when the pointer reaches a new item, or enters
                // the label or icon while the recorded portion is different, so ordinary movement
                // within one part does not reset it.
                var isDifferentItemOrDifferentCoveredItemPart = !ReferenceEquals(item, this.currentHoverItem)
                  || (item.GetBounds(ItemBoundsPortion.Label).Contains(point) && this.currentCoverPortion != ItemBoundsPortion.Label)
                  || (item.GetBounds(ItemBoundsPortion.Icon).Contains(point) && this.currentCoverPortion != ItemBoundsPortion.Icon);
                if (isDifferentItemOrDifferentCoveredItemPart)
                {
                    this.SetToolTip(item, point);
                }
            }
        }

        /// <summary>
        /// Sets the tool tip.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="point">The point.</param>
        private void SetToolTip(ListViewItem item, Point point)
        {
            string description = "";

            if (item.GetBounds(ItemBoundsPortion.Label).Contains(point))
            {
                // When Text equals Name the row shows only the mnemonic. A description is then
                // built from the Tag, but only for a FieldInfoField; otherwise the tooltip stays
                // empty.
                if (item.Text == item.Name)
                {
                    var fieldObj = item.Tag as IField;
                    if ((fieldObj != null) && (fieldObj is FieldInfoField))
                    {
                        description = fieldObj.Description + " [" + fieldObj.Mnemonic + "]";
                    }
                }
                else
                {
                    // Example: description "Last Price" with mnemonic "PX" gives "Last Price
                    // [PX]".
                    description = item.Text + " [" + item.Name + "]";
                }

                this.currentCoverPortion = ItemBoundsPortion.Label;
            }
            // Icon
            else if (item.GetBounds(ItemBoundsPortion.Icon).Contains(point))
            {
                description = string.Empty;

                var field = (IField)item.Tag;
                if (!(field is FieldInfoField))
                {
                    description = "Loading...";
                }
                else
                {
                    // Every set flag is appended, so a real-time, historical field shows
                    // "[Real-Time][Historical]".
                    if (field.IsRealTime)
                    {
                        description += "[Real-Time]";
                    }

                    if (field.IsBulkData)
                    {
                        description += "[Data Set]";
                    }

                    if (field.IsHistorical)
                    {
                        description += "[Historical]";
                    }

                    if (field.IsStatic)
                    {
                        description += "[Static]";
                    }
                }

                this.currentCoverPortion = ItemBoundsPortion.Icon;
            }
            else
            {
                // Records that neither label nor icon is under the pointer, so the next move into
                // either part triggers a rebuild in treeControl_MouseMove.
                this.currentCoverPortion = ItemBoundsPortion.Entire;
            }

            // An empty string clears any tooltip from a previous part.
            item.ToolTipText = description;
            Console.WriteLine(description);
        }

        private void comboBoxSecurityItems_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Saves the outgoing security's model under the old index before loading the new one.
            // Reversing this order would lose the outgoing security's edits.
            this._mapSecurityToFields[this._currentItem] = this.model;
            ISelectedFieldsModel selectedFields = (ISelectedFieldsModel)this._mapSecurityToFields[this.comboBoxSecurityItems.SelectedIndex];

            if (selectedFields == null)
            {
                this.Model = new FieldList();
            }
            else
            {
                this.Model = selectedFields;
            }

            // _currentItem is updated last because the save above must use the old index.
            this._currentItem = this.comboBoxSecurityItems.SelectedIndex;
        }

        /// <summary>
        /// Assigns the selected to all.
        /// </summary>
        private void AssignSelectedToAll()
        {
            // Does nothing while unchecked, so the combo's enabled state is left alone.
            if (!this.checkBoxAssignToAll.Checked)
            {
                return;
            }

            // Switching securities is blocked while fields are shared.
            this.comboBoxSecurityItems.Enabled = false;

            if (this._chartsModel == null)
            {
                return;
            }

            if (((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems.Count == 0)
            {
                return;
            }

            // The current security's fields are copied onto every other definition item and into
            // its cached model. Example: with three items and _currentItem 1, items 0 and 2 are
            // cleared and refilled with item 1's fields, and a FieldList is created for any index
            // not yet cached.
            var fieldList = ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[this._currentItem].Fields;

            for (int i = 0; i < ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems.Count; i++)
            {
                if (this._currentItem == i)
                {
                    continue;
                }

                ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[i].ClearFields();
                ((IMultiSecurityDefinitionItemsModel)this._chartsModel).MultiSecurityDefinitionItems[i].AddFields(fieldList);

                var fieldListModel = (ISelectedFieldsModel)this._mapSecurityToFields[i];
                if (fieldListModel == null)
                {
                    fieldListModel = new FieldList();
                    this._mapSecurityToFields[i] = fieldListModel;
                }
                else
                {
                    fieldListModel.Remove(fieldListModel.Fields);
                }

                foreach (var field in fieldList)
                {
                    fieldListModel.Add(field);
                }
            }
        }

        private void checkBoxAssignToAll_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxAssignToAll.Checked)
            {
                // Checking propagates the current fields immediately. Unchecking only re-enables
                // the combo and leaves the copied fields in place.
                this.AssignSelectedToAll();
            }
            else
            {
                this.comboBoxSecurityItems.Enabled = true;
            }
        }

        /// <summary>
        /// This tracker refreshes fieldSelectionControl after each drag reorder so that view
        /// reflects the new field order.
        /// </summary>
        class PrivateReorderTracker : ReorderTracker
        {
            /// <summary>
            /// Kept so MoveItem can refresh the owning selection control after the base class has
            /// moved the item.
            /// </summary>
            private readonly FieldSelectionControl fieldSelectionControl;

            public PrivateReorderTracker(IReorderDropTarget underlying, GetModelDelegate getModel, FieldSelectionControl fieldSelectionControl)
                 : base(underlying, getModel)
            {
                this.fieldSelectionControl = fieldSelectionControl;
            }

            public override void MoveItem(int sourceIndex, int targetIndex)
            {
                base.MoveItem(sourceIndex, targetIndex);
                this.fieldSelectionControl.UpdateState();
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        private IContainer components = null;
        private Label selectedFieldsLabel;
        private ListView treeControl;
        private ColumnHeader columnHeader1;
        private ComboBox comboBoxSecurityItems;
        private Label securityItemLabel;
        private Panel panelSecurityItem;
        private CheckBox checkBoxAssignToAll;
        /// <summary>
        /// Shows the data-line limit message next to the security combo.
        /// </summary>
        private WizardErrorProvider _errorProvider;


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectedFieldsTreeControl));
            this.treeControl = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.selectedFieldsLabel = new Label();
            this.comboBoxSecurityItems = new ComboBox();
            this.securityItemLabel = new Label();
            this.panelSecurityItem = new Panel();
            this.checkBoxAssignToAll = new CheckBox();
            this._errorProvider = new WizardErrorProvider();
            this.panelSecurityItem.SuspendLayout();
            ((ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // treeControl
            // 
            this.treeControl.AllowDrop = true;
            resources.ApplyResources(this.treeControl, "treeControl");
            this.treeControl.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1});
            this.treeControl.FullRowSelect = true;
            this.treeControl.HeaderStyle = ColumnHeaderStyle.None;
            this.treeControl.HideSelection = false;
            this.treeControl.Name = "treeControl";
            this.treeControl.ShowItemToolTips = true;
            this.treeControl.UseCompatibleStateImageBehavior = false;
            this.treeControl.View = System.Windows.Forms.View.Details;
            this.treeControl.ItemMouseHover += new ListViewItemMouseHoverEventHandler(this.treeControl_ItemMouseHover);
            this.treeControl.MouseMove += new MouseEventHandler(this.treeControl_MouseMove);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // selectedFieldsLabel
            // 
            resources.ApplyResources(this.selectedFieldsLabel, "selectedFieldsLabel");
            this.selectedFieldsLabel.Name = "selectedFieldsLabel";
            // 
            // comboBoxSecurityItems
            // 
            this.comboBoxSecurityItems.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSecurityItems.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSecurityItems, "comboBoxSecurityItems");
            this.comboBoxSecurityItems.Name = "comboBoxSecurityItems";
            this.comboBoxSecurityItems.SelectionChangeCommitted += new EventHandler(this.comboBoxSecurityItems_SelectionChangeCommitted);
            // 
            // securityItemLabel
            // 
            resources.ApplyResources(this.securityItemLabel, "securityItemLabel");
            this.securityItemLabel.Name = "securityItemLabel";
            // 
            // panelSecurityItem
            // 
            this.panelSecurityItem.Controls.Add(this.checkBoxAssignToAll);
            this.panelSecurityItem.Controls.Add(this.securityItemLabel);
            this.panelSecurityItem.Controls.Add(this.comboBoxSecurityItems);
            resources.ApplyResources(this.panelSecurityItem, "panelSecurityItem");
            this.panelSecurityItem.Name = "panelSecurityItem";
            // 
            // checkBoxAssignToAll
            // 
            resources.ApplyResources(this.checkBoxAssignToAll, "checkBoxAssignToAll");
            this.checkBoxAssignToAll.Checked = true;
            this.checkBoxAssignToAll.CheckState = CheckState.Checked;
            this.checkBoxAssignToAll.Name = "checkBoxAssignToAll";
            this.checkBoxAssignToAll.UseVisualStyleBackColor = true;
            this.checkBoxAssignToAll.CheckedChanged += new EventHandler(this.checkBoxAssignToAll_CheckedChanged);
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // SelectedFieldsTreeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelSecurityItem);
            this.Controls.Add(this.selectedFieldsLabel);
            this.Controls.Add(this.treeControl);
            this.Name = "SelectedFieldsTreeControl";
            this.panelSecurityItem.ResumeLayout(false);
            this.panelSecurityItem.PerformLayout();
            ((ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
