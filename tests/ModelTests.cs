namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using Talrotro.OfficeTools.DataModel;
    using Xunit;

    public class ModelTests
    {
        [Fact]
        public void FieldListKeepsOrder()
        {
            var list = new FieldList(new IField[] { new MnemonicOnlyField("PX_LAST"), new MnemonicOnlyField("VOLUME") });
            Assert.Equal(new[] { "PX_LAST", "VOLUME" }, FieldList.BuildMnemonicList(list.Fields));
        }
    }
}
