/*
 * Checks the fields search tool as the host starts it. StartTool initializes the tool with the
 * default parameters, shows it and waits for its category tree, and the tests then read its
 * controls by name. One test checks the loaded top categories. The other replaces the help viewer
 * with a shell script through an environment variable, calls the help-button handler by
 * reflection, and checks what the script was given.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.Help;
    using Xunit;

    public class ToolTests : UiTest
    {
        [Fact]
        public void StartShowsTopCategories()
        {
            FieldsSearchTool tool = StartTool();
            TreeView tree = Find<TreeView>(tool, "_categorizedFieldsTree");
            Assert.Contains("Pricing", tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // The base class's timer records every message box, so an empty list means loading
            // raised none.
            Assert.Empty(MessageBoxes);
        }

        [Fact]
        public void HelpButtonOpensHelpFileAtToolKeyword()
        {
            // A viewer that records what it was asked to show, in place of the help viewer.
            Directory.CreateDirectory(FavoritesDir);
            string viewer = Path.Combine(FavoritesDir, "viewer"), asked = Path.Combine(FavoritesDir, "asked");
            // The script writes its first argument into the asked file.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + asked + "\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            try
            {
                FieldsSearchTool tool = StartTool();
                var e = new CancelEventArgs();
                // As the title bar's help button does.
                Call(tool, "OnHelpButtonClicked", e);
                // The viewer runs as a separate process, so the test waits for content and not
                // only for the file.
                WaitFor(() => File.Exists(asked) && new FileInfo(asked).Length > 0);
                Assert.Equal(LocalizationOperations.HelpFileName + "::/FieldsSearchTool", File.ReadAllText(asked).Trim());
                Assert.True(e.Cancel);
                Assert.True(Find<TextBox>(tool, "_searchText").Enabled);
            }
            finally
            {
                // The variable is process-wide, so it is cleared for the tests that run after this
                // one.
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
            }
        }
    }
}
