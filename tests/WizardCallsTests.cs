/*
 * Drives FieldSelectionControl as a wizard embeds it. Wizard builds the control, puts a recording
 * proxy in front of its fields service, and in the Load handler runs the test's setUp, then
 * GetBusinessModel, then ResetUI. Host then shows it and waits for the category tree. Each test
 * calls a public member, then waits on the message loop for the service answers before it reads
 * controls by name. The tests cover the security combo, BEst mode, the wizard paths' description
 * lines, the chart cache, the market button, ViewActivated, SetNewFilters and swapping the
 * selected-fields controller.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.DataModel.Charts;
    using Talrotro.Util.Api.DataTypes;
    using Xunit;
    using Path = Talrotro.OfficeTools.FieldsSearchTool.TalrotroFieldsControl.WIZARD_PATH;
    using Period = Talrotro.OfficeTools.DataModel.Charts.MultiSecurityNoSpreadRatioChartsModel.Period;

    /// <summary>
    /// The public calls other wizards make on FieldSelectionControl: securities, BEst, wizard
    /// paths, the market button, activation, new filters and the selected-fields controller.
    /// </summary>
    public class WizardCallsTests : UiTest
    {
        /// <summary>
        /// Holds the security of each field search spec sent, in order, as filled by the hook set
        /// up in Wizard. It is null when no security is chosen.
        /// </summary>
        private readonly List<string> _securitiesSent = new List<string>();

        [Fact]
        public void SecurityComboOffersSecuritiesAndShowsValuesOfTheChosenOne()
        {
            FieldSelectionControl view = Wizard(v => v.InitializeSecurityList(new SecurityList(new[]
            {
                new Security("IBM US Equity", "IBM US Equity"), new Security("VOD LN Equity", "VOD LN Equity")
            })));
            var combo = Find<ComboBox>(view, "comboBoxSecurity");
            // The prompt first, then each security.
            Assert.Equal(new[] { "IBM US Equity", "VOD LN Equity" }, combo.Items.Cast<string>().Skip(1));
            Search(view, "price");
            // Indexes 1 and 2 pick a security and index 0 returns to the prompt, so the value
            // column goes blank. Each selection sends a new search, which WaitForSearch waits for.
            foreach (var (index, value) in new[] { (1, "182.35"), (2, "71.48"), (0, "") })
            {
                combo.SelectedIndex = index;
                WaitForSearch(view);
                Assert.Equal("PX_LAST=" + value, Values(view)[0]);
            }
            // The first null comes from the plain search; the next three come from the selections,
            // and the prompt sends null again.
            Assert.Equal(new[] { null, "IBM US Equity", "VOD LN Equity", null }, _securitiesSent);
        }

        [Fact]
        public void BEstResetLocksTheFilterAndListsOnlyEstimatesFromTheirRoot()
        {
            // With best set, ResetUI gets true as its third argument.
            FieldSelectionControl view = Wizard(best: true);
            // The tree opens at the estimates root's children, with fields shown as description,
            // three spaces and the bracketed mnemonic.
            Assert.Equal(new[] { "Per Share Estimates", "BEst Sales   [BEST_SALES]", "BEst Price Earnings Ratio   [BEST_PE_RATIO]" },
                Tree(view).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.False(Find<Label>(view, "_marketsLabel").Enabled);
            Search(view, "best");
            Assert.Equal(new[] { "BEST_EPS", "BEST_TARGET_PRICE", "BEST_SALES", "BEST_PE_RATIO" }, Values(view).Select(v => v.Split('=')[0]));
            // Going back to the category tab leaves the market button off in BEst mode.
            Find<TabControl>(view, "tabControlSearchResult").SelectedIndex = 0;
            Assert.False(Find<Button>(view, "_marketDropDownButton").Enabled);
        }

        [Fact]
        public void HistoryAndMostRecentPathsWriteTheirAvailabilityLine()
        {
            FieldSelectionControl view = Wizard();
            // Opens Pricing, then its first two subcategories; each Expand waits for the service
            // to fill the children.
            TreeNode pricing = Expand(view, Tree(view).Nodes[0]);
            TreeNode intraday = Expand(view, pricing.Nodes[0]), closing = Expand(view, pricing.Nodes[1]);
            TreeNode open = Node(intraday, "PX_OPEN"), bid = Node(intraday, "PX_BID"), previous = Node(closing, "PX_CLOSE_1D");

            // The first description line depends on the wizard path and on where the field is
            // available. PX_OPEN is both historical and real-time, PX_BID is real-time only, and
            // PX_CLOSE_1D is historical only, so the matching path gets the main wording and the
            // other path gets "Also available as".
            view.WizardPath = Path.History;
            Assert.Equal("Historical field (also available as Real-Time field)", FirstLine(view, open));
            Assert.Equal("Also available as Real-Time field", FirstLine(view, bid));
            Assert.Equal("Historical field", FirstLine(view, previous));
            view.WizardPath = Path.MostRecent;
            Assert.Equal("Real-Time field (also available as Historical field)", FirstLine(view, open));
            Assert.Equal("Real-Time field", FirstLine(view, bid));
            Assert.Equal("Also available as Historical field", FirstLine(view, previous));
            // The Other path writes no availability line, so the description text itself comes
            // first.
            view.WizardPath = Path.Other;
            Assert.StartsWith("Price of the first trade", FirstLine(view, open));
        }

        [Fact]
        public void ChartPathCachesCalcrtIdsAndKeepsTheTreeWhenNothingIsFound()
        {
            // CalcrtCache is a shared singleton, so it is cleared to make every entry checked here
            // come from this test.
            CalcrtCache.Instance.Cache.Clear();
            FieldSelectionControl view = Wizard(v => v.WizardPath = Path.SingleSecurityChart);
            TreeNode pricing = Expand(view, Tree(view).Nodes[0]);
            Expand(view, pricing.Nodes[0]);
            // Opening a category on the chart path caches the ids of its fields.
            Assert.Equal("PR005", CalcrtCache.Instance.Cache["PX_LAST"]);
            Search(view, "yield");
            // Fields listed by a search are cached as well.
            Assert.Equal("FI020", CalcrtCache.Instance.Cache["YLD_YTM_MID"]);

            // A category opened while the search box holds text that matches nothing.
            Find<TextBox>(view, "_searchText").Text = "zzz";
            TreeNode fixedIncome = Tree(view).Nodes[0];
            fixedIncome.Expand();
            WaitFor(() => Find<TextBox>(view, "_searchText").Enabled);
            // The same node object means that, on the chart path, a failed match left the tree as
            // it was.
            Assert.Same(fixedIncome, Tree(view).Nodes[0]);

            // On the MostRecent path the same steps replace the tree with a single no-match node.
            view.WizardPath = Path.MostRecent;
            Search(view, "yield");
            Find<TextBox>(view, "_searchText").Text = "zzz";
            Tree(view).Nodes[0].Expand();
            WaitFor(() => Tree(view).Nodes[0].Text == "No matches for entered search criteria");
        }

        [Fact]
        public void MarketButtonStaysOffWhileDisabledOrLoadingWhateverTheTab()
        {
            // The button is disabled in setUp, before the business model and ResetUI.
            FieldSelectionControl view = Wizard(v => v.DisableMarketDropDownButton());
            var market = Find<Button>(view, "_marketDropDownButton");
            Assert.False(market.Enabled);
            Search(view, "volume");
            Find<TabControl>(view, "tabControlSearchResult").SelectedIndex = 0;
            Assert.False(market.Enabled);
            // Disabling the button leaves the markets label enabled.
            Assert.True(Find<Label>(view, "_marketsLabel").Enabled);

            // Here Enter is pressed without waiting, so the tab switch happens while the search is
            // still loading. The button stays off until the search finishes and then turns on.
            view = Wizard();
            market = Find<Button>(view, "_marketDropDownButton");
            Find<TextBox>(view, "_searchText").Text = "volume";
            Call(Find<TextBox>(view, "_searchText"), "OnKeyDown", new KeyEventArgs(Keys.Return));
            Find<TabControl>(view, "tabControlSearchResult").SelectedIndex = 0;
            Assert.False(market.Enabled);
            WaitFor(() => market.Enabled);
        }

        [Fact]
        public void ViewActivatedFocusesSearchShowsCategoriesEnablesFavoritesAndClearsErrors()
        {
            // One field is preselected for the view to start with.
            FieldSelectionControl view = Wizard(fields: new IField[] { new MnemonicOnlyField("PX_LAST") });
            var tabs = Find<TabControl>(view, "tabControlSearchResult");
            var favorites = Find<Button>(view, "buttonAddToFavorites");
            var errors = (ErrorProvider)Get(view, "_errorProvider");
            // An error is set by hand so that ViewActivated's clearing can be seen.
            errors.SetError(favorites, "Invalid");
            tabs.SelectedIndex = 1;
            Assert.False(favorites.Enabled);

            // With no search run yet, ViewActivated moves back to the category tab, enables
            // favorites and clears the error.
            view.ViewActivated();
            Assert.Equal(0, tabs.SelectedIndex);
            Assert.True(favorites.Enabled);
            Assert.Equal("", errors.GetError(favorites));
            // Under Mono selecting a tab takes the focus, so focus is checked where the tab stays.
            Search(view, "volume");
            Find<ComboBox>(view, "_fieldsSourceDropList").Focus();
            // After a search has listed results, ViewActivated keeps the results tab and puts the
            // focus in the search box.
            view.ViewActivated();
            Assert.True(Find<TextBox>(view, "_searchText").Focused);
            Assert.Equal(1, tabs.SelectedIndex);
        }

        [Fact]
        public void SetNewFiltersRebuildsTheTreeOnlyWhenTheListsChange()
        {
            FieldSelectionControl view = Wizard();
            TreeNode pricing = Expand(view, Tree(view).Nodes[0]);
            // Lists equal to the current ones leave the tree, and so the expanded node, in place.
            view.SetNewFilters(ContentFilters(), YellowKeys());
            Assert.Same(pricing, Tree(view).Nodes[0]);
            // A different yellow key list rebuilds the tree from the service, so the test waits
            // for it to load again.
            view.SetNewFilters(ContentFilters(), new SortedList { { "Muni", "Muni" } });
            WaitForTree(view);
            Assert.Equal(new[] { "Pricing", "Fixed Income", "Custom Fields" }, Tree(view).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.NotSame(pricing, Tree(view).Nodes[0]);
        }

        [Fact]
        public void AfterEitherSwapTreeFieldsAreLookedUpOnceAndSearchGoesOn()
        {
            FieldSelectionControl view = Wizard(fields: new IField[] { new MnemonicOnlyField("PX_LAST") });
            TreeNode intraday = Expand(view, Expand(view, Tree(view).Nodes[0]).Nodes[0]);
            // A second tree control is bound to this view and installed as the controller.
            var other = new SelectedFieldsTreeControl();
            other.Initialize(new ImageList(), view);
            view.SelectedFieldsController = other;
            // Two presses of Add for PX_ASK must still give a single entry.
            AddTwice(view, Node(intraday, "PX_ASK"));
            // Back to the default controller, which receives PX_MID.
            view.SetDefaultSelectedFieldsController();
            AddTwice(view, Node(intraday, "PX_MID"));
            // The panel holds exactly one control, the controller now shown.
            var shown = Find<Panel>(view, "selectedFieldsPanel").Controls.Cast<Control>().Single();
            var own = new OwnController();
            view.SelectedFieldsController = own;
            AddTwice(view, Node(intraday, "PX_BID"));

            // The default list shown is not the other control, yet it holds the fields added
            // through both tree controls, each once.
            Assert.NotSame(other, shown);
            Assert.Equal(new[] { "PX_LAST", "PX_ASK", "PX_MID" }, Find<ListView>(shown, "treeControl").Items.Cast<ListViewItem>().Select(i => i.Name));
            // The wizard's own controller gets only the field added while it was set, once despite
            // two presses.
            Assert.Equal(new[] { "PX_BID" }, own.Items.Cast<IField>().Select(f => f.Mnemonic));
            // Every selected field has been replaced by its looked-up FieldInfoField, which
            // carries the service's description.
            Assert.All(view.SelectedFields, field => Assert.IsType<FieldInfoField>(field));
            Assert.Equal("Bid Price", view.SelectedFields.Last().Description);
            Assert.Empty(MessageBoxes);
            // Search still works after all the swaps.
            Assert.Equal(new[] { "VOLUME", "VWAP" }, Search(view, "volume"));

            // The wizard's own controller set before the model.
            own = new OwnController();
            // This time the controller is set in setUp, before GetBusinessModel.
            view = Wizard(v => v.SelectedFieldsController = own, new IField[] { new MnemonicOnlyField("PX_LAST") });
            intraday = Expand(view, Expand(view, Tree(view).Nodes[0]).Nodes[0]);
            // PX_LAST is already selected, so adding it again never reaches the own controller.
            AddTwice(view, Node(intraday, "PX_LAST"));
            AddTwice(view, Node(intraday, "PX_BID"));
            Assert.Equal(new[] { "PX_BID" }, own.Items.Cast<IField>().Select(f => f.Mnemonic));
            Assert.Equal(new[] { "PX_LAST", "PX_BID" }, view.SelectedFields.Select(f => f.Mnemonic));
        }

        /// <summary>
        /// A wizard's own selected-fields list, not a SelectedFieldsTreeControl.
        /// </summary>
        private sealed class OwnController : ListBox, ISelectedFieldsController
        {
            /// <summary>
            /// The view hands the model in through the Model setter. Add forwards to that model
            /// before listing the field, so the setter must run first.
            /// </summary>
            private ISelectedFieldsModel _model;
            public Label Label { get; } = new Label();
            public Control Control => this;
            public ISelectedFieldsModel Model { set => _model = value; }
            public Control DropTarget => this;
            public IChartsModel ChartsModel { get; set; }
            public void Add(IField field) { _model.Add(field); Items.Add(field); }
            public void RemoveSelected() { }
            public void RemoveAll() { }
        }

        /// <summary>
        /// Picks the tree field and presses Add twice, waiting for the lookup each time.
        /// </summary>
        private void AddTwice(FieldSelectionControl view, TreeNode field)
        {
            Tree(view).SelectedNode = field;
            for (int i = 0; i < 2; i++)
            {
                Find<Button>(view, "_addButton").PerformClick();
                // Waits until the lookup has turned every selected field into a FieldInfoField, or
                // until a message box appears, so a failure ends the wait early.
                WaitFor(() => view.SelectedFields.All(f => f is FieldInfoField) || MessageBoxes.Count > 0);
            }
        }

        /// <summary>
        /// The control set up as a wizard does: setUp, then the business model and ResetUI.
        /// </summary>
        private FieldSelectionControl Wizard(Action<FieldSelectionControl> setUp = null, IField[] fields = null, bool best = false,
            SortedList filters = null, IChartsModel chart = null)
        {
            var view = new FieldSelectionControl(false);
            // Only field search specs are recorded; category search specs pass through unrecorded.
            RecordSearches(view, spec =>
            {
                if (spec is FieldsSearchSpecification fields)
                    _securitiesSent.Add(fields.security);
            });
            filters = filters ?? ContentFilters();
            // The setup runs when Host shows the form. The chart overload of GetBusinessModel is
            // used only when a chart model is given.
            view.Load += (sender, e) =>
            {
                setUp?.Invoke(view);
                if (chart == null)
                    view.GetBusinessModel(filters, YellowKeys(), fields ?? new IField[0]);
                else
                    view.GetBusinessModel(filters, YellowKeys(), fields ?? new IField[0], chart);
                if (best)
                    view.ResetUI(filters, YellowKeys(), true);
                else
                    view.ResetUI(filters, YellowKeys());
            };
            return Host(view);
        }

        private static TreeView Tree(Control view) => Find<TreeView>(view, "_categorizedFieldsTree");

        /// <summary>
        /// Single fails when no child, or more than one, ends with the bracketed mnemonic.
        /// </summary>
        private static TreeNode Node(TreeNode parent, string mnemonic) =>
            parent.Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("[" + mnemonic + "]"));

        private static string FirstLine(Control view, TreeNode field)
        {
            var box = Find<TextBox>(view, "_extendedDescriptionText");
            Tree(view).SelectedNode = field;
            // The description box fills after the selection, so the test waits for text before
            // taking the first line.
            WaitFor(() => box.Text.Length > 0);
            return box.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0];
        }

        /// <summary>Each listed field as "mnemonic=value".</summary>
        private static string[] Values(Control view) => Find<DataGridView>(view, "dataGridView1").Rows.Cast<DataGridViewRow>()
            .Select(r => r.Cells["ColMnemonic"].Value + "=" + r.Cells["Value"].Value).ToArray();
    }
}
