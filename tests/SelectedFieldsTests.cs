/*
 * Tests the selected-fields ListView named treeControl. Fields come from the category tree, the
 * search grid, Add All and text dropped on the list. Each item is keyed by its mnemonic in Name
 * and starts with the Loading image. When its lookup answers, its Tag becomes a FieldInfoField and
 * its image key names the data types. Resolved waits for that, Mnemonics reads item names, and
 * Selected reads FieldSelectionControl.SelectedFields. DragItem builds the list's private
 * DraggedItem payload to imitate an in-list reorder, and Apply records "orientation mnemonics ..."
 * into Actions.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.DataModel;
    using Xunit;

    /// <summary>
    /// The selected-fields list: adding, removing, text dropped on it, drag reorder, and Apply.
    /// </summary>
    public class SelectedFieldsTests : UiTest
    {
        [Fact]
        public void AddAndDoubleClickAddTreeFieldShownLoadingThenWithTypeIcon()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            TreeView tree = Find<TreeView>(tool, "_categorizedFieldsTree");
            // Open walks Pricing, Intraday Prices, Last Price, expanding each node on the way.
            tree.SelectedNode = Open(tool, "Pricing", "Intraday Prices", "Last Price");
            Pump();

            Find<Button>(tool, "_addButton").PerformClick();
            // Items["PX_LAST"] finds the item whose Name is that mnemonic.
            ListViewItem item = list.Items["PX_LAST"];
            // The item is added at once, with the Loading image until its lookup answers.
            Assert.Equal("Loading", item.ImageKey);
            WaitFor(() => item.Tag is FieldInfoField);
            Assert.Equal("Realtime_Historical", item.ImageKey);
            Assert.Equal("Last Price", item.Text);

            // The next sibling in the tree, which becomes PX_OPEN.
            Rectangle bounds = tree.SelectedNode.NextNode.Bounds;
            // A mouse down over the sibling's middle, followed by the double-click, adds that
            // node's field.
            Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 5, bounds.Y + bounds.Height / 2, 0));
            Call(tree, "OnDoubleClick", EventArgs.Empty);
            WaitFor(() => Resolved(list));
            Assert.Equal(new[] { "PX_LAST", "PX_OPEN" }, Mnemonics(list));
        }

        [Fact]
        public void ListResultsAddByDoubleClickAndSeveralAtOnceWithoutDuplicates()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            Find<TextBox>(tool, "_searchText").Text = "volume";
            Find<Button>(tool, "_searchButton").PerformClick();
            DataGridView grid = Find<DataGridView>(tool, "dataGridView1");
            WaitFor(() => grid.Rows.Count == 2);
            // Waits for the category tree too, before the grid is used.
            WaitForTree(tool);

            grid.ClearSelection();
            grid.Rows[0].Selected = true;
            // Double-clicking adds the selected row.
            Call(grid, "OnDoubleClick", EventArgs.Empty);
            Assert.Equal(new[] { "VOLUME" }, Mnemonics(list));

            grid.Rows[1].Selected = true;
            Find<Button>(tool, "_addButton").PerformClick();
            // The second Add finds VWAP already listed and adds nothing.
            Find<Button>(tool, "_addButton").PerformClick();
            Assert.Equal(new[] { "VOLUME", "VWAP" }, Selected(tool));
            // Each image key names the field's data types.
            Assert.Equal(new[] { "Realtime_Historical", "Realtime" }, list.Items.Cast<ListViewItem>().Select(i => i.ImageKey));
        }

        [Fact]
        public void AddAllAddsCategoryFieldsEachWithItsTypeIcon()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            Find<TreeView>(tool, "_categorizedFieldsTree").SelectedNode = Open(tool, "Pricing", "Closing Prices");

            Find<Button>(tool, "_addAllButton").PerformClick();
            // Add All lists the category's four fields in tree order before any lookup answers.
            Assert.Equal(new[] { "PX_CLOSE_1D", "PX_SETTLE", "PX_OFFICIAL_CLOSE", "PX_CLOSE_DT" }, Mnemonics(list));
            WaitFor(() => Resolved(list));
            // PX_CLOSE_DT resolves to the Blank image.
            Assert.Equal(new[] { "Historical", "Realtime_Historical", "Historical", "Blank" },
                list.Items.Cast<ListViewItem>().Select(i => i.ImageKey));
        }

        [Fact]
        public void FieldAlreadyListedIsNotAddedAgainWhateverItsKind()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            // Tabs and line breaks both separate mnemonics, and the three copies make one item.
            Drop(list, "VOLUME\tVOLUME\r\nVOLUME");
            Assert.Equal(new[] { "VOLUME" }, Mnemonics(list));
            WaitFor(() => Resolved(list));

            Find<TreeView>(tool, "_categorizedFieldsTree").SelectedNode = Open(tool, "Pricing", "Intraday Prices");
            Find<Button>(tool, "_addAllButton").PerformClick();
            WaitFor(() => Resolved(list));
            // After Add All of Intraday Prices the list has 9 items. VOLUME keeps its first place
            // and appears once.
            Assert.Equal(9, list.Items.Count);
            Assert.Equal(new[] { "VOLUME", "PX_LAST" }, Mnemonics(list).Take(2));
            Assert.Equal(1, Selected(tool).Count(m => m == "VOLUME"));
        }

        [Fact]
        public void TooltipsOverLabelAndIconDescribeTheField()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            // NO_SUCH_FIELD never resolves, so it keeps its Loading state.
            Drop(list, "PX_LAST\tNO_SUCH_FIELD");
            WaitFor(() => list.Items["PX_LAST"].Tag is FieldInfoField);

            ListViewItem known = list.Items["PX_LAST"];
            ListViewItem unknown = list.Items["NO_SUCH_FIELD"];
            Assert.Equal("Loading", unknown.ImageKey);
            // Over the label the tip is "description [mnemonic]"; over the icon it lists the data
            // types in brackets.
            Assert.Equal("Last Price [PX_LAST]", Hover(list, known, ItemBoundsPortion.Label));
            Assert.Equal("[Real-Time][Historical]", Hover(list, known, ItemBoundsPortion.Icon));
            // An unresolved item has an empty label tip and "Loading..." over its icon.
            Assert.Equal("", Hover(list, unknown, ItemBoundsPortion.Label));
            Assert.Equal("Loading...", Hover(list, unknown, ItemBoundsPortion.Icon));
        }

        [Fact]
        public void RemoveDeleteKeyAndRemoveAllTakeFieldsOut()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            Drop(list, "PX_LAST\tPX_OPEN\tVOLUME\tVWAP");

            // Removed before its lookup answers: the answer must not bring it back.
            list.Items["PX_OPEN"].Selected = true;
            // Remove is clicked right after the drop, while the lookups may still be pending.
            Find<Button>(tool, "_removeButton").PerformClick();
            WaitFor(() => Resolved(list));
            Assert.Equal(new[] { "PX_LAST", "VOLUME", "VWAP" }, Mnemonics(list));

            list.Items["VWAP"].Selected = true;
            // The Delete key removes on key up.
            Call(list, "OnKeyUp", new KeyEventArgs(Keys.Delete));
            Assert.Equal(new[] { "PX_LAST", "VOLUME" }, Selected(tool));
            // Add to Favorites stays enabled while fields remain, and turns off once the list is
            // empty.
            Assert.True(Find<Button>(tool, "buttonAddToFavorites").Enabled);

            Find<Button>(tool, "_removeAllButton").PerformClick();
            Assert.Empty(list.Items);
            Assert.Empty(Selected(tool));
            Assert.False(Find<Button>(tool, "buttonAddToFavorites").Enabled);
        }

        [Fact]
        public void TextDroppedOnListAddsEachMnemonicWhichThenResolves()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            // Plain text dragged over the list gets the Copy effect.
            var over = new DragEventArgs(new DataObject("PX_LAST"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(list, "OnDragOver", over);
            Assert.Equal(DragDropEffects.Copy, over.Effect);

            // All three mnemonics are listed at once with the Loading image, then each resolves.
            Drop(list, "PX_LAST\tPX_OPEN\r\nVOLUME");
            Assert.Equal(new[] { "PX_LAST", "PX_OPEN", "VOLUME" }, Mnemonics(list));
            Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.Equal("Loading", i.ImageKey));
            WaitFor(() => Resolved(list));
            Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.Equal("Realtime_Historical", i.ImageKey));
            Assert.Equal(new[] { "PX_LAST", "PX_OPEN", "VOLUME" }, Selected(tool));
            Assert.All(Find<FieldSelectionControl>(tool, "_fieldsSearchView").SelectedFields, f => Assert.IsType<FieldInfoField>(f));

            // A drop on a list that has items adds too: the list's reorder drag leaves text alone.
            Drop(list, "VWAP");
            // The fourth field joins at the end.
            WaitFor(() => Resolved(list));
            Assert.Equal(new[] { "PX_LAST", "PX_OPEN", "VOLUME", "VWAP" }, Selected(tool));
        }

        [Fact]
        public void DraggingAFieldWithinTheListMovesIt()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            Drop(list, "PX_LAST\tPX_OPEN\tVOLUME");
            WaitFor(() => Resolved(list));
            // Counts StateUpdate events from the move alone.
            int updates = 0;
            Find<FieldSelectionControl>(tool, "_fieldsSearchView").StateUpdate += (sender, e) => updates++;

            // Item 2 (VOLUME) over the middle of item 0 gets the Move effect.
            DragEventArgs over = DragItem(list, "OnDragOver", 2, list.Items[0]);
            Assert.Equal(DragDropEffects.Move, over.Effect);
            // The drop puts VOLUME before PX_LAST, and one StateUpdate follows.
            DragItem(list, "OnDragDrop", 2, list.Items[0]);
            Assert.Equal(new[] { "VOLUME", "PX_LAST", "PX_OPEN" }, Mnemonics(list));
            Assert.Equal(1, updates);

            Find<Button>(tool, "_applyButton").PerformClick();
            // Apply sends the orientation and then the mnemonics in list order, separated by
            // spaces.
            Assert.Equal(new[] { "Horizontal VOLUME PX_LAST PX_OPEN" }, Actions);
        }

        [Fact]
        public void ApplySendsOrientationThenMnemonicsAndNothingWhenEmpty()
        {
            FieldsSearchTool tool = StartTool();
            ListView list = Find<ListView>(tool, "treeControl");
            Button apply = Find<Button>(tool, "_applyButton");
            apply.PerformClick();
            // With no fields listed, Apply sends nothing.
            Assert.Empty(Actions);

            Drop(list, "VOLUME\tPX_LAST");
            WaitFor(() => Resolved(list));
            apply.PerformClick();
            // Vertical orientation applies to the next Apply.
            Find<RadioButton>(tool, "_verticalRadioButton").Checked = true;
            apply.PerformClick();
            Assert.Equal(new[] { "Horizontal VOLUME PX_LAST", "Vertical VOLUME PX_LAST" }, Actions);
        }

        /// <summary>
        /// Walks the category tree by the start of each node's text, expanding each node on the way.
        /// </summary>
        private TreeNode Open(Control tool, params string[] path)
        {
            TreeNodeCollection nodes = Find<TreeView>(tool, "_categorizedFieldsTree").Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                // Matches by the start of the node text. First throws when no node matches.
                node = nodes.Cast<TreeNode>().First(n => n.Text.StartsWith(text));
                if (node.Nodes.Count > 0)
                {
                    TreeNode parent = node;
                    parent.Expand();
                    // A first child tagged with a string is treated as a placeholder; the walk
                    // waits until expanding the node replaces it.
                    WaitFor(() => parent.Nodes.Count > 0 && !(parent.Nodes[0].Tag is string));
                }
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>
        /// Drops text on the list as the framework does on a drop from outside.
        /// </summary>
        private static void Drop(ListView list, string text)
        {
            // Allowed effects All, current effect Copy, at point (0, 0).
            Call(list, "OnDragDrop", new DragEventArgs(new DataObject(text), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
        }

        /// <summary>
        /// Raises a drag event of the item at the index, with the data the list's own drag carries,
        /// over the middle of the target item, or below the items when target is null.
        /// </summary>
        private static DragEventArgs DragItem(ListView list, string method, int index, ListViewItem target)
        {
            // The drag manager is a private field of the list's parent.
            object manager = Get(list.Parent, "_dragDropManager");
            // A DraggedItem is built through its constructor with the dragged index, as the list's
            // own drag would carry.
            Type dragged = manager.GetType().GetNestedType("DraggedItem", BindingFlags.NonPublic);
            var data = new DataObject(Activator.CreateInstance(dragged, index));
            // With no target, the drag point is 20 pixels below the last item.
            Rectangle bounds = (target ?? list.Items[list.Items.Count - 1]).Bounds;
            // DragEventArgs carries screen coordinates, so the point is converted from list
            // coordinates.
            Point point = list.PointToScreen(new Point(bounds.X + 10, target != null ? bounds.Y + bounds.Height / 2 : bounds.Bottom + 20));
            var args = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Move, DragDropEffects.None);
            Call(list, method, args);
            return args;
        }

        /// <summary>
        /// Moves the mouse over a part of the item and gives the tooltip text it gets.
        /// </summary>
        private static string Hover(ListView list, ListViewItem item, ItemBoundsPortion portion)
        {
            Rectangle bounds = item.GetBounds(portion);
            // A mouse move at the middle of the portion sets the item's ToolTipText, which is then
            // returned.
            Call(list, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0));
            return item.ToolTipText;
        }

        private static bool Resolved(ListView list)
        {
            // True when every item's Tag is a FieldInfoField, and also true for an empty list.
            return list.Items.Cast<ListViewItem>().All(i => i.Tag is FieldInfoField);
        }

        private static string[] Mnemonics(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(i => i.Name).ToArray();
        }

        private static string[] Selected(Control tool)
        {
            return Find<FieldSelectionControl>(tool, "_fieldsSearchView").SelectedFields.Select(f => f.Mnemonic).ToArray();
        }
    }
}
