/*
 * Tests the asset class and field type filter popup, the Reset button and the More details preview
 * list. StartTool's arguments decide which field types are offered: with "1", "3" all six in
 * AllFieldTypes, and with "1" or "1", "1" only four, without the two BGURU types. Picker reaches
 * the MultiYellowKeyPicker held privately by the fields control, and Lists returns its asset class
 * list and then its field type list. Uncheck clears one item by its text. The preview list tests
 * call protected mouse handlers directly and read TopIndex, BottomIndex and Items.Count to follow
 * scrolling and paging.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using WizardControls;
    using Xunit;

    /// <summary>
    /// The asset class / field type filter, Reset and More details.
    /// </summary>
    public class FilterTests : UiTest
    {
        /// <summary>
        /// The six field types, in the order the picker's CheckedFieldTypes lists them when all are
        /// offered.
        /// </summary>
        private static readonly string[] AllFieldTypes = { "ADVANCEDSEARCH", "BGURUIND", "BGURUTOP", "BQL", "BQUANT", "CALC" };

        [Fact]
        public void FilterButtonOpensPopupAllCheckedAndClickWhileOpenClosesIt()
        {
            // The second argument "3" makes all six field types available.
            FieldsSearchTool tool = StartTool("1", "3");
            Button button = Find<Button>(tool, "_marketDropDownButton");
            // The popup is a private field of the fields control.
            var popup = (ToolStripDropDown)Get(View(tool), "_popup");
            MultiYellowKeyPicker picker = Picker(tool);

            button.PerformClick();
            Pump();
            Assert.True(popup.Visible);
            // On opening, every field type and all 11 asset classes are checked.
            Assert.Equal(AllFieldTypes, picker.CheckedFieldTypes.Keys.Cast<string>());
            Assert.Equal(11, picker.CheckedYellowKeys.Count);
            // In both lists, every item is checked.
            Assert.All(Lists(picker), list => Assert.Equal(list.Items.Count, list.CheckedItems.Count));

            // The click on the button first closes the popup (the pointer is on the button), then
            // reaches the button, which must not open it again; the next click opens it.
            Cursor.Position = button.PointToScreen(new Point(button.Width / 2, button.Height / 2));
            popup.Close();
            button.PerformClick();
            Pump();
            // The click that closed the popup does not reopen it.
            Assert.False(popup.Visible);
            button.PerformClick();
            Pump();
            Assert.True(popup.Visible);
            popup.Close();
        }

        [Fact]
        public void EachFilterLeavesOutOnlyFieldsThatBelongSolelyToIt()
        {
            FieldsSearchTool tool = StartTool();
            CheckedListBox[] lists = Lists(Picker(tool));
            // With one field type unchecked, the search can still run.
            Uncheck(lists[1], "BGURUIND");
            Assert.True(Find<Button>(tool, "_searchButton").Enabled);
            Uncheck(lists[1], "BGURUTOP");
            Uncheck(lists[1], "CALC");
            // lists[0] holds asset classes and lists[1] holds field types.
            Uncheck(lists[0], "Govt");

            // Per the test's name, only fields that belong solely to unchecked filters drop out.
            // The expected mnemonics follow from the catalogue the tests use.
            Assert.Equal(new[] { "YLD_YTM_MID" }, Search(tool, "Yield"));
            Assert.Equal(new[] { "PX_CLOSE_1D", "CHG_PCT_1D" }, Search(tool, "1"));
            Assert.Equal(new[] { "MOV_AVG_50D" }, Search(tool, "Mo"));
        }

        [Fact]
        public void GuruFieldTypesOnlyWithSecondParameterThree()
        {
            FieldsSearchTool tool = StartTool("1", "1");
            // With "1", "1", both BGURU types are missing from the checked set.
            Assert.Equal(new[] { "ADVANCEDSEARCH", "BQL", "BQUANT", "CALC" }, Picker(tool).CheckedFieldTypes.Keys.Cast<string>());
            // RSI_14D is not found with these field types.
            Assert.DoesNotContain("RSI_14D", Search(tool, "1"));

            // With a single argument, four field types are available.
            Assert.Equal(4, Picker(StartTool("1")).AvailableFieldTypes.Count);
            Assert.Equal(AllFieldTypes, Picker(StartTool("1", "3")).AvailableFieldTypes.Keys.Cast<string>());
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void NoSearchIsSentWithNoFieldTypeOrNoAssetClassChecked()
        {
            FieldsSearchTool tool = StartTool();
            MultiYellowKeyPicker picker = Picker(tool);
            // Each list in turn is fully unchecked while the other stays checked. ResetFilters
            // restores both before the next pass.
            foreach (CheckedListBox list in Lists(picker))
            {
                foreach (string item in list.Items.Cast<string>().ToList())
                    Uncheck(list, item);
                Find<TextBox>(tool, "_searchText").Text = "price";
                Find<Button>(tool, "_searchButton").PerformClick();
                Pump(500);
                // The search box stays enabled and the grid stays empty, which shows no search was
                // sent.
                Assert.True(Find<TextBox>(tool, "_searchText").Enabled);
                Assert.Equal(0, Find<DataGridView>(tool, "dataGridView1").Rows.Count);
                picker.ResetFilters();
            }
        }

        [Fact]
        public void ResetChecksAllClearsTextAndReloadsTreeFromTop()
        {
            FieldsSearchTool tool = StartTool();
            TreeView tree = Find<TreeView>(tool, "_categorizedFieldsTree");
            var tabs = Find<TransparentTabControl>(tool, "tabControlSearchResult");
            CheckedListBox[] lists = Lists(Picker(tool));
            // Unchecked filters and a finished search give Reset state to undo. The search leaves
            // the list tab showing.
            Uncheck(lists[0], "Equity");
            Uncheck(lists[1], "CALC");
            Search(tool, "price");
            Assert.Equal("tabPageList", tabs.SelectedTab.Name);

            Find<Button>(tool, "_resetButton").PerformClick();
            // Reset reloads the category tree, so the test waits for it.
            WaitForTree(tool);

            Assert.All(lists, list => Assert.Equal(list.Items.Count, list.CheckedItems.Count));
            Assert.Equal(string.Empty, Find<TextBox>(tool, "_searchText").Text);
            Assert.Equal("tabPageCategory", tabs.SelectedTab.Name);
            // The tree is back at its top-level categories, in this order.
            Assert.Equal(new[] { "Pricing", "Fixed Income", "Derivatives", "Equity Fundamentals", "Technical Analysis", "BEst (Talrotro Estimates)", "Custom Fields" },
                tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // With the search text cleared, Search is disabled.
            Assert.False(Find<Button>(tool, "_searchButton").Enabled);
        }

        [Fact]
        public void MoreDetailsShowsTitleCategoryAndDescription()
        {
            FieldsSearchTool tool = StartTool();
            Search(tool, "PX_OFFICIAL");
            PreviewList list = Find<PreviewList>(tool, "previewList");

            // Checking More details hides the grid and shows the preview list.
            Find<CheckBox>(tool, "_moreDetailsButton").Checked = true;
            Pump();

            Assert.True(list.Visible);
            Assert.False(Find<DataGridView>(tool, "dataGridView1").Visible);
            // PX_OFFICIAL matches one row. Its title is "description [mnemonic]" and its
            // annotation is the category path joined by a backslash.
            var row = (DataRowView)Assert.Single(list.Items.Cast<object>());
            Assert.Equal("Official Closing Price [PX_OFFICIAL_CLOSE]", row[list.DisplayTitleMember]);
            Assert.Equal(@"Pricing\Closing Prices", row[list.DisplayAnnotationMember]);
            Assert.StartsWith("Closing price as published by the primary exchange", (string)row[list.DisplayDescriptionMember]);
        }

        [Fact]
        public void MoreDetailsToggleKeepsSelectionAndScrollPosition()
        {
            FieldsSearchTool tool = StartTool();
            Search(tool, "price");
            DataGridView grid = Find<DataGridView>(tool, "dataGridView1");
            PreviewList list = Find<PreviewList>(tool, "previewList");
            CheckBox moreDetails = Find<CheckBox>(tool, "_moreDetailsButton");
            // Mono's grid keeps FirstDisplayedScrollingRowIndex as a plain value (it neither follows
            // nor moves the scroll bar), so this checks what the toggle carries over, not the view.
            grid.ClearSelection();
            // Row 12 is selected and row 10 is the first shown; both should carry over to the
            // preview list.
            grid.Rows[12].Selected = true;
            grid.FirstDisplayedScrollingRowIndex = 10;

            moreDetails.Checked = true;
            Pump();
            Assert.Equal(new[] { 12 }, list.SelectedIndices.Cast<int>());
            Assert.Equal(10, list.TopIndex);

            list.TopIndex = 6;
            // With TopIndex 6, a click at y = 2 * ItemHeight + 10 lands in the third visible item,
            // index 6 + 2 = 8.
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 2 * list.ItemHeight + 10, 0));
            Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 10, 2 * list.ItemHeight + 10, 0));
            moreDetails.Checked = false;
            Pump();
            Assert.Equal(new[] { 8 }, grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index));
            // Switching back gives the grid the list's selection (8) and its top row (6).
            Assert.Equal(6, grid.FirstDisplayedScrollingRowIndex);
        }

        [Fact]
        public void PreviewListFetchesOnlyAtTheBottomAndStopsAfterShortPage()
        {
            FieldsSearchTool tool = StartTool();
            Search(tool, "price");
            Find<CheckBox>(tool, "_moreDetailsButton").Checked = true;
            PreviewList list = Find<PreviewList>(tool, "previewList");
            Pump();

            // One wheel notch down (-120) scrolls one item. The first page of 20 stays as it is
            // because the bottom was not reached.
            Call(list, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
            Pump(500);
            Assert.Equal(1, list.TopIndex);
            Assert.Equal(20, list.Items.Count);

            // The wheel scrolls until item 19, the last of the first page, is shown, for at most
            // 20 notches. Reaching the bottom fetches the next page, which has 7 items, bringing
            // the count to 27.
            for (int i = 0; i < 20 && list.BottomIndex < 19; i++)
                Call(list, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
            WaitFor(() => list.Items.Count == 27);
            Pump(500);
            // The new items do not move the view: item 16 stays at the top and is the one at point
            // (10, 10).
            Assert.Equal(16, list.TopIndex);
            Assert.Equal(16, list.IndexFromPoint(10, 10));

            // Scrolling to the last item asks for nothing more, because the last page had only 7
            // of 20 items. The count stays at 27.
            list.TopIndex = list.Items.Count - 1;
            Pump(500);
            Assert.Equal(26, list.BottomIndex);
            Assert.Equal(27, list.Items.Count);
        }

        private static TalrotroFieldsControl View(Control tool)
        {
            return Find<TalrotroFieldsControl>(tool, "talrotroFieldsControl");
        }

        private static MultiYellowKeyPicker Picker(Control tool)
        {
            return (MultiYellowKeyPicker)Get(View(tool), "_multiYellowKeyPicker");
        }

        /// <summary>
        /// The picker's asset class list, then its field type list.
        /// </summary>
        private static CheckedListBox[] Lists(MultiYellowKeyPicker picker)
        {
            // The picker's first child control holds the two checked lists, asset classes first.
            return picker.Controls[0].Controls.OfType<CheckedListBox>().ToArray();
        }

        /// <summary>
        /// An item that is not in the list gives index -1, which SetItemChecked rejects with an
        /// exception.
        /// </summary>
        private static void Uncheck(CheckedListBox list, string item)
        {
            list.SetItemChecked(list.Items.IndexOf(item), false);
        }
    }
}
