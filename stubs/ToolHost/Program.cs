/*
 * Stand-in for the office add-in's CLR host: creates the real Fields Search tool, hands it the
 * parameters from the command line and a client that prints each action the tool sends as one
 * line (its parameters joined by spaces), and runs it.
 */
namespace ToolHost
{
    using System;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.CLRHost;

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var tool = new Talrotro.OfficeTools.FieldsSearchTool.FieldsSearchTool();
            tool.Initialize(new PrintingClient(), args);
            Application.Run(tool);
        }

        private class PrintingClient : IToolClient
        {
            public void AsyncInvokeAction(IAsyncInvokeReturn caller, string[] parameters)
            {
                Console.WriteLine(string.Join(" ", parameters));
            }
        }
    }
}
