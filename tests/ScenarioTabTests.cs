/*
 * Tests ScenarioTab as a host would use it. Start creates the tab, sets its business model,
 * records every SelectField and AddField argument into _selects and _adds, hosts it and finds its
 * tree and two lists. Selecting a leaf starts a lookup of its reactive fields; until the answer
 * comes, the list shows the single item Loading, disabled. Selecting one reactive loads its
 * overrides the same way. Settle waits for a list to leave that state, Pick selects a node by an
 * index path and returns the reactive texts, and Dump renders the tree as nested "text(children)".
 * One test reads the model's private _lock and _lookedUp to time answers that arrive late.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.OfficeTools.DataModel;
    using Xunit;

    /// <summary>
    /// ScenarioTab as a host uses it: the scenario tree, reactive fields and their overrides, the
    /// AddField and SelectField events, and lookups that answer late or fail.
    /// </summary>
    public class ScenarioTabTests : UiTest
    {
        /// <summary>
        /// Text of the single placeholder item a list shows while its lookup is pending.
        /// </summary>
        private const string Loading = "Loading ....";
        /// <summary>
        /// Every SelectField argument in order, including null when nothing single is selected.
        /// </summary>
        private readonly List<IField> _selects = new List<IField>();
        private readonly List<IField> _adds = new List<IField>();
        private ScenarioTab _tab;
        private TreeView _tree;
        private ListView _reactives;
        private ListView _overrides;

        [Fact]
        public void TreeShowsCategoriesScenariosBidAskAndEachLeafItsOwnFields()
        {
            Start();
            // Equity holds Option Valuation and Option Quotes, which has Bid and Ask. Fixed Income
            // holds Yield Analysis, which has Yield and Spread.
            Assert.Equal("Equity(Option Valuation [OV],Option Quotes [OMON](Bid,Ask)),"
                + "Fixed Income(Yield Analysis [YAS](Yield [YAS],Spread [YAS]))", Dump(_tree.Nodes));
            // Pick(1, 0, 0) walks Fixed Income, Yield Analysis, Yield. Each leaf lists only its
            // own fields.
            Assert.Equal(new[] { "Mid Yield to Maturity", "Mid Adjusted Duration" }, Pick(1, 0, 0));
            Assert.Equal(new[] { "Mid Z-Spread" }, Pick(1, 0, 1));
            Assert.Equal(new[] { "Bid Price" }, Pick(0, 1, 0));
            Assert.Equal(new[] { "Ask Price" }, Pick(0, 1, 1));
        }

        [Fact]
        public void LeafShowsLoadingThenReactivesOneReactiveItsOverridesSeveralNone()
        {
            Start();
            _tree.SelectedNode = _tree.Nodes[0].Nodes[0];
            // Right after the selection, the placeholder shows and the list is disabled.
            Assert.Equal(new[] { Loading }, Texts(_reactives));
            Assert.False(_reactives.Enabled);
            Settle(_reactives);
            Assert.Equal(new[] { "Option Delta", "Option Gamma" }, Texts(_reactives));

            _reactives.Items[0].Selected = true;
            Assert.Equal(new[] { Loading }, Texts(_overrides));
            Assert.False(_overrides.Enabled);
            Settle(_overrides);
            Assert.Equal(new[] { "Underlying Price", "Mid Implied Volatility" }, Texts(_overrides));
            Assert.True(_overrides.Enabled);

            // With two reactives selected, no overrides show, and SelectedFields holds both in
            // list order.
            _reactives.Items[1].Selected = true;
            Assert.Empty(_overrides.Items);
            Assert.Equal(new[] { "OPT_DELTA", "OPT_GAMMA" }, _tab.SelectedFields.Select(f => f.Mnemonic));
        }

        [Fact]
        public void DoubleClickAddsFieldAndSelectionRaisesSelectFieldOrNull()
        {
            Start();
            // Pick(0, 0) is Option Valuation, whose reactives are OPT_DELTA and OPT_GAMMA.
            Pick(0, 0);
            _reactives.Items[1].Selected = true;
            Assert.Equal("OPT_GAMMA", _selects.Last().Mnemonic);
            Assert.Equal(new[] { "OPT_GAMMA" }, _tab.SelectedFields.Select(f => f.Mnemonic));
            // The double-click adds the selected reactive through AddField.
            Call(_reactives, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));

            // The overrides of the selected reactive must load before one can be picked.
            Settle(_overrides);
            _overrides.Items[0].Selected = true;
            Assert.Equal("OPT_UNDL_PX", _selects.Last().Mnemonic);
            Assert.Equal(new[] { "OPT_UNDL_PX" }, _tab.SelectedFields.Select(f => f.Mnemonic));
            Call(_overrides, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
            Assert.Equal(new[] { "OPT_GAMMA", "OPT_UNDL_PX" }, _adds.Select(f => f.Mnemonic));
            // Each added field is a resolved FieldInfoField.
            Assert.All(_adds, f => Assert.IsType<FieldInfoField>(f));

            _overrides.Items[0].Selected = false;
            // Deselecting the last item raises SelectField with null.
            Assert.Null(_selects.Last());
            Assert.Empty(_tab.SelectedFields);
        }

        [Fact]
        public void GroupNodeClearsBothListsAndUnresolvableLeafShowsNotAvailable()
        {
            Start();
            Pick(0, 0);
            _reactives.Items[0].Selected = true;
            Settle(_overrides);
            // Option Quotes is a group node: both lists empty and SelectField gets null.
            _tree.SelectedNode = _tree.Nodes[0].Nodes[1];
            Assert.Empty(_reactives.Items);
            Assert.Empty(_overrides.Items);
            Assert.Empty(_tab.SelectedFields);
            Assert.Null(_selects.Last());

            // The catalogue path points at missing.xml in FavoritesDir, which this test never
            // writes. The tab started next cannot resolve the leaf and shows Not Available,
            // disabled.
            Environment.SetEnvironmentVariable("FIELDS_CATALOGUE", Path.Combine(FavoritesDir, "missing.xml"));
            Start();
            Assert.Equal(new[] { "Not Available" }, Pick(0, 0));
            Assert.False(_reactives.Enabled);
        }

        [Fact]
        public void LateFieldListAnswersAfterGroupNodeOrCleanUpAreDropped()
        {
            Start();
            // The tab's private model holds the lock and the record of looked-up mnemonics.
            object model = Get(_tab, "model");
            // Reads _lookedUp while holding the model's _lock.
            Func<string, bool> lookedUp = mnemonic =>
            {
                lock (Get(model, "_lock"))
                    return ((IDictionary)Get(model, "_lookedUp")).Contains(mnemonic);
            };
            _tree.SelectedNode = _tree.Nodes[0].Nodes[1].Nodes[0];
            // The group node is selected straight after the Bid leaf, so Bid's answer comes after
            // the leaf is no longer selected.
            _tree.SelectedNode = _tree.Nodes[0];
            // Once PX_BID has been looked up, pumping lets its answer be handled; the list stays
            // empty because the answer was dropped.
            WaitFor(() => lookedUp("PX_BID"));
            Pump();
            Assert.Empty(_reactives.Items);
            _tree.SelectedNode = _tree.Nodes[0].Nodes[1].Nodes[0];
            // No Settle is needed: the earlier answer is used at once.
            Assert.Equal(new[] { "Bid Price" }, Texts(_reactives));

            // The lock holds the answer back until CleanUp has run.
            lock (Get(model, "_lock"))
            {
                // Ask is selected and CleanUp runs while the test holds the lock.
                _tree.SelectedNode = _tree.Nodes[0].Nodes[1].Nodes[1];
                _tab.CleanUp();
            }
            WaitFor(() => lookedUp("PX_ASK"));
            Pump();
            // The answer that came after CleanUp is not shown, and the placeholder remains.
            Assert.Equal(new[] { Loading }, Texts(_reactives));
        }

        [Fact]
        public void DeselectingDownToOneFieldRaisesItAndShowsItsOverridesFromTheCache()
        {
            Start();
            Pick(0, 0);
            _reactives.Items[0].Selected = true;
            Settle(_overrides);
            _reactives.Items[1].Selected = true;
            // Two reactives selected, so no overrides show.
            Assert.Empty(_overrides.Items);

            _reactives.Items[1].Selected = false;
            // Back to one reactive, its overrides show without waiting, because they were fetched
            // before.
            Assert.Equal(new[] { "Underlying Price", "Mid Implied Volatility" }, Texts(_overrides));
            Assert.Equal("OPT_DELTA", _selects.Last().Mnemonic);
            Assert.Equal(new[] { "OPT_DELTA" }, _tab.SelectedFields.Select(f => f.Mnemonic));

            // Two overrides selected and then one deselected: the remaining one is raised and
            // selected.
            _overrides.Items[0].Selected = true;
            _overrides.Items[1].Selected = true;
            _overrides.Items[1].Selected = false;
            Assert.Equal("OPT_UNDL_PX", _selects.Last().Mnemonic);
            Assert.Equal(new[] { "OPT_UNDL_PX" }, _tab.SelectedFields.Select(f => f.Mnemonic));
        }

        /// <summary>
        /// A new tab set up and shown as a host does, its events recorded.
        /// </summary>
        private void Start()
        {
            _tab = new ScenarioTab();
            // The business model is set before the events are wired and the tab is hosted.
            _tab.SetBusinessModel();
            // The List Add method groups record each argument, null included.
            _tab.SelectField += _selects.Add;
            _tab.AddField += _adds.Add;
            Host(_tab);
            _tree = Find<TreeView>(_tab, "treeViewScenarios");
            _reactives = Find<ListView>(_tab, "listViewReactives");
            _overrides = Find<ListView>(_tab, "listViewOverrides");
        }

        /// <summary>
        /// Selects the tree node at the path and gives its reactive list once loaded.
        /// </summary>
        private string[] Pick(params int[] path)
        {
            // The first index picks a top-level node and each further index a child, for example
            // (1, 0, 1) is Fixed Income, Yield Analysis, Spread.
            TreeNode node = _tree.Nodes[path[0]];
            foreach (int index in path.Skip(1))
                node = node.Nodes[index];
            _tree.SelectedNode = node;
            Settle(_reactives);
            return Texts(_reactives);
        }

        /// <summary>
        /// Done when the list is empty or its first item is no longer the placeholder.
        /// </summary>
        private static void Settle(ListView list) => WaitFor(() => list.Items.Count == 0 || list.Items[0].Text != Loading);

        private static string[] Texts(ListView list) => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Renders a node's children in brackets after its text, recursively, for example
        /// "A(B,C),D".
        /// </summary>
        private static string Dump(TreeNodeCollection nodes) => string.Join(",", nodes.Cast<TreeNode>()
            .Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Dump(n.Nodes) + ")" : "")));
    }
}
