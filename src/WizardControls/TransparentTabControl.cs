namespace WizardControls
{
    using System.Windows.Forms;

    /// <summary>
    /// The tab control of the wizard views.
    /// </summary>
    public class TransparentTabControl : TabControl
    {
    }
}
