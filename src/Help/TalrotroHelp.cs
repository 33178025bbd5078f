namespace Talrotro.OfficeTools.Help
{
    using System.Windows.Forms;

    /// <summary>
    /// Shows the add-in's help.
    /// </summary>
    public class TalrotroHelp
    {
        public static readonly TalrotroHelp TalrotroHelpInstance = new TalrotroHelp();

        private TalrotroHelp()
        {
        }

        /// <summary>
        /// Opens the help file at the topic of the keyword.
        /// </summary>
        public void ShowHelp(string helpFile, string keyword)
        {
            Help.ShowHelp(Form.ActiveForm, helpFile, keyword);
        }
    }

    /// <summary>
    /// The localized files of the add-in.
    /// </summary>
    public static class LocalizationOperations
    {
        /// <summary>
        /// The help file of the build's language, beside the add-in.
        /// </summary>
        public static string HelpFileName =>
            System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TalrotroOfficeTools.chm");
    }
}
