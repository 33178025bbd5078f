/*
 * Tests the Favorites tab of the fields search tool against a per-user XML store in FavoritesDir.
 * They cover loading saved lists, saving the current selection through the favorites dialog,
 * removing fields and lists, putting favorites into the selection, and the error boxes. Each test
 * writes the store or leaves it unwritten, then starts a tool and reads the favorites tree through
 * Favorites, which shows tab index 2 so the tab loads. Each save is checked twice: in the open
 * tool's tree and in the tree of a freshly started tool, which reads the store again.
 * AddToFavorites answers the dialog from a timer that runs while the click that opened the dialog
 * is still in progress.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Talrotro.Api.FavoriteFieldsProxyService;
    using Xunit;

    public class FavoritesTests : UiTest
    {
        /// <summary>
        /// Every favorites error box is checked to start with this title, then ": ", then the
        /// failure message.
        /// </summary>
        private const string ErrorTitle = "Failed to retrieve favorite fields list.  Please try later";

        /// <summary>
        /// Two lists: L1 "Prices" holds PX_LAST and PX_OPEN, and L2 "Volumes" holds VOLUME. The id
        /// L1 reappears in the expected error when that list is gone from the store.
        /// </summary>
        private const string Store = "<favorites>"
            + "<list id='L1' name='Prices'><field mnemonic='PX_LAST' description='Last Price' calcrtId='PR005' />"
            + "<field mnemonic='PX_OPEN' description='Open Price' calcrtId='PR006' /></list>"
            + "<list id='L2' name='Volumes'><field mnemonic='VOLUME' description='Volume' calcrtId='PR013' /></list>"
            + "</favorites>";

        [Fact]
        public void FavoritesTabLoadsTheSavedListsWithTheirFields()
        {
            // Before any store is written, the tab loads with no lists.
            Assert.Empty(Favorites(StartTool()).Nodes);

            WriteStore(Store);
            // The store is read by a tool started after it was written, because the tab loads its
            // lists when it is first shown.
            TreeView tree = Favorites(StartTool());
            Assert.Equal(new[] { "Prices: PX_LAST PX_OPEN", "Volumes: VOLUME" }, Lists(tree));
            // A field node's text is the description, three spaces, then the mnemonic in brackets.
            // Lists reads the node's Name instead, which holds the bare mnemonic.
            Assert.Equal("Last Price   [PX_LAST]", tree.Nodes[0].Nodes[0].Text);
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void AddToFavoritesWithANewNameShowsTheListExpandedAndSavesIt()
        {
            FieldsSearchTool tool = StartTool();
            // Select puts these two fields into the selection that the dialog saves.
            Select(tool, "PX_LAST", "PX_OPEN");
            AddToFavorites(tool, "Mine");

            TreeView tree = Find<TreeView>(tool, "treeViewFavorites");
            // After a save the result tabs switch to index 2, the Favorites tab.
            Assert.Equal(2, Find<TabControl>(tool, "tabControlSearchResult").SelectedIndex);
            Assert.Equal(new[] { "Mine: PX_LAST PX_OPEN" }, Lists(tree));
            // The list just saved is shown expanded.
            Assert.True(tree.Nodes[0].IsExpanded);
            // A new tool sees the same list, so it reached the store and not only the open tree.
            Assert.Equal(new[] { "Mine: PX_LAST PX_OPEN" }, Lists(Favorites(StartTool())));
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void AddToAnExistingListAddsOnlyTheFieldsItLacks()
        {
            // The store starts empty, so the tab asks for the lists again when shown after the
            // first save.
            FieldsSearchTool tool = StartTool();
            Select(tool, "PX_LAST");
            AddToFavorites(tool, "Mine");
            // Leaving the Favorites tab means that saving again shows the tab anew.
            Find<TabControl>(tool, "tabControlSearchResult").SelectedIndex = 0;
            Select(tool, "PX_HIGH");
            // The second save names the same list. The result holds PX_LAST once, with PX_HIGH
            // after it.
            AddToFavorites(tool, "Mine");

            Assert.Equal(new[] { "Mine: PX_LAST PX_HIGH" }, Lists(Find<TreeView>(tool, "treeViewFavorites")));
            Assert.Equal(new[] { "Mine: PX_LAST PX_HIGH" }, Lists(Favorites(StartTool())));
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void OkWithoutANameIsRefused()
        {
            FieldsSearchTool tool = StartTool();
            Select(tool, "PX_LAST");
            // A name of only spaces counts as no name. OK leaves the dialog open, so
            // AddToFavorites cancels it, and nothing reaches the tab or the store.
            AddToFavorites(tool, "   ");

            Assert.Empty(Find<TreeView>(tool, "treeViewFavorites").Nodes);
            Assert.Empty(Favorites(StartTool()).Nodes);
        }

        [Fact]
        public void RemoveTakesAFieldOrAListOffTheTabAndTheStore()
        {
            WriteStore(Store);
            FieldsSearchTool tool = StartTool();
            TreeView tree = Favorites(tool);
            Button remove = Find<Button>(tool, "buttonRemove");

            // Nodes["PX_OPEN"] finds the child whose Name (the mnemonic) matches.
            tree.SelectedNode = tree.Nodes[0].Nodes["PX_OPEN"];
            remove.PerformClick();
            // Each removal is pumped through before the next node is selected.
            Pump();
            // With a list node selected, Remove takes out the whole list and all its fields.
            tree.SelectedNode = tree.Nodes[1];
            remove.PerformClick();
            Pump();

            Assert.Equal(new[] { "Prices: PX_LAST" }, Lists(tree));
            Assert.Equal(new[] { "Prices: PX_LAST" }, Lists(Favorites(StartTool())));
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void SelectingAFavoriteFieldShowsItsDescription()
        {
            WriteStore(Store);
            FieldsSearchTool tool = StartTool();
            TreeView tree = Favorites(tool);
            TextBox description = Find<TextBox>(tool, "_extendedDescriptionText");

            // Nodes[1].Nodes[0] is VOLUME in "Volumes". The store gives only its short
            // description, so the test waits for the longer text to arrive.
            tree.SelectedNode = tree.Nodes[1].Nodes[0];
            WaitFor(() => description.Text.Contains("Total number of shares or contracts traded"));
            // A favorite field can be added to the selection from here.
            Assert.True(Find<Button>(tool, "_addButton").Enabled);
        }

        [Fact]
        public void AddDoubleClickAndAddAllPutFavoritesInTheSelection()
        {
            WriteStore(Store);
            FieldsSearchTool tool = StartTool();
            TreeView tree = Favorites(tool);
            // Get reads the tool's private _fieldsSearchView member, which holds the selection.
            var selection = (FieldSelectionControl)Get(tool, "_fieldsSearchView");

            tree.SelectedNode = tree.Nodes[1].Nodes[0];
            Find<Button>(tool, "_addButton").PerformClick();
            Assert.Equal(new[] { "VOLUME" }, selection.SelectedFields.Select(f => f.Mnemonic));

            tree.SelectedNode = tree.Nodes[0].Nodes[1];
            // Call runs the tree's protected OnDoubleClick, as a real double-click would. The
            // selected PX_OPEN is appended.
            Call(tree, "OnDoubleClick", EventArgs.Empty);
            Assert.Equal(new[] { "VOLUME", "PX_OPEN" }, selection.SelectedFields.Select(f => f.Mnemonic));

            tree.SelectedNode = tree.Nodes[0];
            // Add All on the "Prices" list node adds its fields. PX_OPEN is already selected, so
            // only PX_LAST is appended and no duplicate appears.
            Find<Button>(tool, "_addAllButton").PerformClick();
            Assert.Equal(new[] { "VOLUME", "PX_OPEN", "PX_LAST" }, selection.SelectedFields.Select(f => f.Mnemonic));
        }

        [Fact]
        public void ServiceErrorsShowTheFavoritesErrorBox()
        {
            // A store that is not XML makes the first load fail with exactly one box.
            WriteStore("not a store");
            Favorites(StartTool());
            WaitFor(() => MessageBoxes.Count == 1);
            Assert.StartsWith(ErrorTitle + ": ", MessageBoxes[0]);

            // A list deleted from the store behind the tool's back.
            WriteStore(Store);
            FieldsSearchTool tool = StartTool();
            TreeView tree = Favorites(tool);
            // List L1 is dropped from the store while the open tool still shows it, so removing it
            // fails.
            WriteStore("<favorites />");
            tree.SelectedNode = tree.Nodes[0];
            Find<Button>(tool, "buttonRemove").PerformClick();
            WaitFor(() => MessageBoxes.Count == 2);
            Assert.Equal(ErrorTitle + ": There is no favourites list with the identifier 'L1'.", MessageBoxes[1]);

            // A service that does not answer: the tab gives up after the wait.
            tool = StartTool();
            // Reflection replaces the control's private proxy with SilentProxy, whose requests
            // never finish.
            typeof(TalrotroFieldsControl).GetField("_favoriteFieldsProxy", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(Find<TalrotroFieldsControl>(tool, "talrotroFieldsControl"), new SilentProxy());
            // Showing the tab returns with no lists while the request is still pending.
            Assert.Empty(Favorites(tool).Nodes);
            Pump();
            // After pumping, the timeout adds the third box, and its message says the wait ran too
            // long.
            Assert.Equal(3, MessageBoxes.Count);
            Assert.StartsWith(ErrorTitle + ": Failed to retrieve favorite fields. You waited too long", MessageBoxes[2]);
        }

        /// <summary>
        /// Its BeginRequest returns a Task that is never started, so the IAsyncResult never
        /// completes and the callback is never invoked. EndRequest throws if it is reached.
        /// </summary>
        private sealed class SilentProxy : IFavoriteFieldsServiceProxy
        {
            public IAsyncResult BeginRequest(Request request, AsyncCallback callback, object asyncState) => new Task(() => { });
            public Response EndRequest(IAsyncResult result) => throw new InvalidOperationException("still waiting for the answer");
            public void Dispose() { }
        }

        /// <summary>
        /// Writes the store as "&lt;user name&gt;.xml" in FavoritesDir, creating the directory when
        /// it is absent. Existing contents are replaced.
        /// </summary>
        private void WriteStore(string xml)
        {
            Directory.CreateDirectory(FavoritesDir);
            File.WriteAllText(Path.Combine(FavoritesDir, Environment.UserName + ".xml"), xml);
        }

        /// <summary>
        /// Shows the Favorites tab, which loads the lists the first time, and returns its tree.
        /// </summary>
        private static TreeView Favorites(FieldsSearchTool tool)
        {
            // Index 2 is the Favorites tab. Selecting it is what starts the first load.
            Find<TabControl>(tool, "tabControlSearchResult").SelectedIndex = 2;
            // Pumping lets the load run before the tree is read.
            Pump();
            return Find<TreeView>(tool, "treeViewFavorites");
        }

        /// <summary>
        /// Each list as "name: mnemonic ...".
        /// </summary>
        private static string[] Lists(TreeView tree)
        {
            // Turns each list node into its Text followed by its field nodes' Names, for example
            // "Prices: PX_LAST PX_OPEN", so a whole tree compares in one assertion.
            return tree.Nodes.Cast<TreeNode>()
                .Select(n => n.Text + ": " + string.Join(" ", n.Nodes.Cast<TreeNode>().Select(f => f.Name)))
                .ToArray();
        }

        /// <summary>
        /// Fills the selection through PlaceImportedFields with the given mnemonics, then pumps so
        /// the list updates.
        /// </summary>
        private static void Select(FieldsSearchTool tool, params string[] mnemonics)
        {
            ((FieldSelectionControl)Get(tool, "_fieldsSearchView")).PlaceImportedFields(new List<string>(mnemonics));
            Pump();
        }

        /// <summary>
        /// Clicks Add to Favorites and answers its dialog with the name and OK; a dialog still
        /// open after OK is cancelled.
        /// </summary>
        private static void AddToFavorites(FieldsSearchTool tool, string name)
        {
            // This is the Windows Forms timer, so ticks run on the UI thread, including while the
            // dialog's own message loop is running. It checks every 100 ms.
            var timer = new Timer { Interval = 100 };
            // Set once OK has been pressed, so a later tick knows the dialog refused the name.
            bool answered = false;
            timer.Tick += (sender, e) =>
            {
                FavoriteFieldsDialog dialog = Application.OpenForms.OfType<FavoriteFieldsDialog>().FirstOrDefault();
                // The dialog is not open yet; the next tick tries again.
                if (dialog == null)
                    return;
                // The dialog is still open after OK, which means it refused the name. Cancel
                // closes it so the click can return.
                if (answered)
                {
                    ((Button)dialog.CancelButton).PerformClick();
                    return;
                }
                // The first ComboBox in the dialog takes the list name, either a new one or an
                // existing one.
                dialog.Controls.OfType<ComboBox>().First().Text = name;
                ((Button)dialog.AcceptButton).PerformClick();
                answered = true;
            };
            timer.Start();
            // The timer answers the dialog while this click is still running.
            Find<Button>(tool, "buttonAddToFavorites").PerformClick();
            // Disposing the timer stops any further ticks.
            timer.Dispose();
            WaitFor(() => !Application.OpenForms.OfType<FavoriteFieldsDialog>().Any());
            // Gives the save and the tab refresh time to finish before the caller checks them.
            Pump(500);
        }
    }
}
