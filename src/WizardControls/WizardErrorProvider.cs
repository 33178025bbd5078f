namespace WizardControls
{
    using System.Windows.Forms;

    /// <summary>
    /// The error provider of a wizard view.
    /// </summary>
    public class WizardErrorProvider : ErrorProvider
    {
        /// <summary>
        /// The view's container is shown again: the errors of its last visit are cleared.
        /// </summary>
        public void ContainerControlActivated()
        {
            Clear();
        }
    }
}
