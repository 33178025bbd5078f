/*
 * Drives the Fields Search tool through its own controls against the field catalogue, covering
 * category browsing, list search with paging, the description box and a catalogue that cannot be
 * read. Each test starts the tool and stores it in _tool, then acts through the UiTest helpers.
 * Because service answers arrive on a worker thread, the tests wait with WaitFor or Pump before
 * asserting.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Xunit;

    /// <summary>
    /// The fields service as the Category and List tabs use it: browsing the category tree, text
    /// search with paging, a field's description, and the service being down.
    /// </summary>
    public class BrowseSearchTests : UiTest
    {
        private const string NoMatches = "No matches for entered search criteria";

        /// <summary>
        /// Must be assigned before Tree or Grid is read, because both look up their control in it
        /// on every access.
        /// </summary>
        private FieldsSearchTool _tool;

        private TreeView Tree => Find<TreeView>(_tool, "_categorizedFieldsTree");

        private DataGridView Grid => Find<DataGridView>(Find<FieldSearchResultList>(_tool, "fieldSearchResultList1"), "dataGridView1");

        [Fact]
        public void ExpandingCategoryLoadsItsChildrenOnceAndEnablesAddAllForFields()
        {
            _tool = StartTool();
            // Expand returns the node it expanded, so calls nest to walk down the tree.
            TreeNode pricing = Expand(_tool, Tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Pricing"));
            Assert.Equal(new[] { "Intraday Prices", "Closing Prices", "Price Performance" }, pricing.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Tree.SelectedNode = pricing;
            // Add All stays disabled on a node whose children are categories; it is enabled
            // further down only when the children are fields.
            Assert.False(Find<Button>(_tool, "_addAllButton").Enabled);

            // Collapsing and expanding again must not fetch the children a second time: the count
            // stays at 9 rather than 18.
            TreeNode intraday = Expand(_tool, pricing.Nodes[0]);
            intraday.Collapse();
            Expand(_tool, intraday);
            Assert.Equal(9, intraday.Nodes.Count);
            Assert.All(intraday.Nodes.Cast<TreeNode>(), n => Assert.IsType<FieldIdentity>(n.Tag));
            Tree.SelectedNode = intraday;
            Assert.True(Find<Button>(_tool, "_addAllButton").Enabled);
        }

        [Fact]
        public void SelectingFieldShowsItsExtendedDescriptionAfterTheAvailabilityLine()
        {
            _tool = StartTool();
            TreeNode intraday = Expand(_tool, Expand(_tool, Tree.Nodes[0]).Nodes[0]);
            // Field nodes end their text with the mnemonic in brackets, so this picks the single
            // PX_LAST node.
            Tree.SelectedNode = intraday.Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("[PX_LAST]"));
            TextBox description = Find<TextBox>(_tool, "_extendedDescriptionText");
            // The description is filled from a lookup answer, so the test waits for text before
            // checking it.
            WaitFor(() => description.Text.Length > 0);
            Assert.StartsWith("Available as Historical or Real-Time field" + Environment.NewLine + "Last price for the security.", description.Text);
        }

        [Fact]
        public void EnterListsMatchesWithTypesAndFiltersTheTree()
        {
            _tool = StartTool();
            Search(_tool, "volume");
            Assert.Same(Find<TabPage>(_tool, "tabPageList"), Find<TabControl>(_tool, "tabControlSearchResult").SelectedTab);
            Assert.Equal(new[] { "VOLUME", "VWAP" }, Column("ColMnemonic"));
            Assert.Equal(new[] { "Volume", "Volume Weighted Average Price" }, Column("ColName"));
            // The type cell holds a List<string> of type names, which the grid draws as icons.
            Assert.Equal(new[] { "Realtime", "Historical" }, (List<string>)Grid.Rows[0].Cells["ColFieldType"].Value);
            Assert.Equal(new[] { "Pricing" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // No field type icons.
            ((FieldSelectionControl)Get(_tool, "_fieldsSearchView")).NumberOfFieldTypesShown = 0;
            // Search returns the listed mnemonics, so the same two rows must come back when no
            // type icons are shown.
            Assert.Equal(new[] { "VOLUME", "VWAP" }, Search(_tool, "volume"));
        }

        [Fact]
        public void ScrollingToTheBottomFetchesTheNextPageOnce()
        {
            _tool = StartTool();
            Search(_tool, "price");
            // The first page holds 20 rows.
            Assert.Equal(20, Grid.Rows.Count);
            ScrollToBottom();
            // A second scroll while the first fetch is still running must not request the page
            // again.
            ScrollToBottom();
            // The search box being enabled again marks the end of the fetch.
            WaitFor(() => Grid.Rows.Count > 20 && Find<TextBox>(_tool, "_searchText").Enabled);
            ScrollToBottom();
            Pump(500);
            // 27 distinct mnemonics show the next page was appended once, and the scroll at the
            // end fetched nothing more.
            Assert.Equal(27, Grid.Rows.Count);
            Assert.Equal(27, Column("ColMnemonic").Distinct().Count());
        }

        [Fact]
        public void TextMatchingNothingShowsNoMatches()
        {
            _tool = StartTool();
            Search(_tool, "zzqx");
            Assert.Equal(new[] { NoMatches }, Column("ColName"));
            Assert.Equal(new[] { NoMatches }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // A next page that the service answers with a warning leaves searching on.
            int offset = 0;
            // The first delegate keeps the window offset of each fields search, leaving it
            // unchanged for other kinds of spec. The second passes the first page (offset 0)
            // through but replaces any later page with a Warning status and no items.
            RecordSearches(_tool, spec => offset = (spec as FieldsSearchSpecification)?.BaseSearchSpec.Window.Offset ?? offset,
                answer => offset == 0 ? answer : new FieldsServiceDesktopResponse { Status = new ResponseStatus { IsError = true, Severity = ErrorSeverity.Warning } });
            Search(_tool, "price");
            ScrollToBottom();
            WaitFor(() => Column("ColName").SequenceEqual(new[] { NoMatches }));
            Assert.True(Find<TextBox>(_tool, "_searchText").Enabled);
        }

        [Fact]
        public void UnreadableCatalogueShowsErrorOnceAndDisablesSearching()
        {
            // The path names a file that does not exist, so the catalogue load fails and the
            // service answers every call with a Fatal status.
            Environment.SetEnvironmentVariable("FIELDS_CATALOGUE", Path.Combine(FavoritesDir, "missing.xml"));
            _tool = StartTool();
            WaitFor(() => MessageBoxes.Count > 0);
            Assert.Equal("Field Search: The list of fields matching your Search Criteria is not available. This could be due to some technical issue. Please try again later",
                MessageBoxes.Single());
            Assert.StartsWith("The list of fields matching", Column("ColName").Single());
            Assert.False(Find<TextBox>(_tool, "_searchText").Enabled);
            Assert.False(Find<Button>(_tool, "_searchButton").Enabled);

            Find<Button>(_tool, "_resetButton").PerformClick();
            Pump(500);
            // Reset must not raise a second message box for the same failure.
            Assert.Single(MessageBoxes);
            Assert.False(Find<TextBox>(_tool, "_searchText").Enabled);
        }

        [Fact]
        public void SearchIsNotLimitedToTheCategoryLastBrowsed()
        {
            _tool = StartTool();
            Expand(_tool, Expand(_tool, Tree.Nodes[0]).Nodes[0]);
            Search(_tool, "yield");
            // Both fields match even though only the first branch was expanded, in catalogue
            // order.
            Assert.Equal(new[] { "YLD_YTM_MID", "TSY_AUCT_HIGH_YLD" }, Column("ColMnemonic"));
        }

        private void ScrollToBottom()
        {
            // Raises the grid's protected OnScroll with the last row as the new value, as when the
            // user reaches the bottom.
            Call(Grid, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallIncrement, Grid.Rows.Count - 1, ScrollOrientation.VerticalScroll));
        }

        private string[] Column(string name)
        {
            // Convert.ToString turns an empty cell's null into an empty string.
            return Grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[name].Value)).ToArray();
        }
    }
}
