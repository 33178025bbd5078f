/*
 * Stand-in for the office add-in's CLR host (Talrotro.OfficeTools.CLRHost): the base form of a
 * hosted tool, which the host hands a client and the tool's parameters before it shows it, and
 * the two interfaces through which a tool sends actions to the host and hears back.
 */
namespace Talrotro.OfficeTools.CLRHost
{
    using System.Windows.Forms;

    /// <summary>
    /// Implemented by a tool that sends actions to the host.
    /// </summary>
    public interface IAsyncInvokeReturn
    {
        void AsyncInvokeActionReturned(string[] parameters);
    }

    /// <summary>
    /// The host's side: carries out an action a tool sends, such as putting fields in the sheet.
    /// </summary>
    public interface IToolClient
    {
        void AsyncInvokeAction(IAsyncInvokeReturn caller, string[] parameters);
    }

    public class ToolBase : Form
    {
        protected IToolClient _client;
        protected string[] _parameters = new string[0];

        /// <summary>
        /// Called by the host before the tool is shown.
        /// </summary>
        public void Initialize(IToolClient client, string[] parameters)
        {
            _client = client;
            _parameters = parameters;
        }
    }
}
