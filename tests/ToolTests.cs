namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class ToolTests : UiTest
    {
        [Fact]
        public void StartShowsTopCategories()
        {
            FieldsSearchTool tool = StartTool();
            TreeView tree = Find<TreeView>(tool, "_categorizedFieldsTree");
            Assert.Contains("Pricing", tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Empty(MessageBoxes);
        }
    }
}
