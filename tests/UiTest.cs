[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.Api.Metadata;
    using Talrotro.OfficeTools.CLRHost;
    using Xunit;

    /// <summary>
    /// Base of the tests that drive the controls: a fresh favourites folder, the shipped catalogue,
    /// message boxes answered and recorded, and the windows shown closed afterwards.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        private readonly List<Form> _forms = new List<Form>();
        private readonly System.Windows.Forms.Timer _messageBoxCloser = new System.Windows.Forms.Timer { Interval = 50 };

        protected UiTest()
        {
            FavoritesDir = Path.Combine(Path.GetTempPath(), "fst-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("FAVORITES_DIR", FavoritesDir);
            Environment.SetEnvironmentVariable("FIELDS_CATALOGUE", null);
            _messageBoxCloser.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    MessageBoxes.Add(box.Text + ": " + Get(box, "msgbox_text"));
                    box.Close();
                }
            };
            _messageBoxCloser.Start();
        }

        protected string FavoritesDir { get; }

        /// <summary>
        /// "caption: text" of each message box shown, in order.
        /// </summary>
        protected List<string> MessageBoxes { get; } = new List<string>();

        /// <summary>
        /// The actions the tool sent to the host, each as its parameters joined by spaces.
        /// </summary>
        protected List<string> Actions { get; } = new List<string>();

        public void Dispose()
        {
            _messageBoxCloser.Stop();
            foreach (Form form in _forms)
                form.Dispose();
            Environment.SetEnvironmentVariable("FIELDS_CATALOGUE", null);
            if (Directory.Exists(FavoritesDir))
                Directory.Delete(FavoritesDir, true);
        }

        /// <summary>
        /// The tool as the host starts it, shown, with its top categories loaded.
        /// </summary>
        protected FieldsSearchTool StartTool(params string[] parameters)
        {
            var tool = new FieldsSearchTool();
            tool.Initialize(new RecordingClient(Actions), parameters.Length > 0 ? parameters : new[] { "1", "3" });
            Show(tool);
            return tool;
        }

        /// <summary>
        /// Shows the form and waits until its field tree has stopped loading.
        /// </summary>
        protected T Show<T>(T form) where T : Form
        {
            _forms.Add(form);
            form.Show();
            WaitForTree(form);
            return form;
        }

        /// <summary>
        /// A form holding the control, shown.
        /// </summary>
        protected T Host<T>(T control) where T : Control
        {
            var form = new Form { ClientSize = control.Size };
            form.Controls.Add(control);
            Show(form);
            return control;
        }

        protected void WaitForTree(Control root)
        {
            Pump();
            TreeView tree = root.Controls.Find("_categorizedFieldsTree", true).OfType<TreeView>().FirstOrDefault();
            if (tree != null)
                WaitFor(() => tree.Nodes.Count > 0 && tree.Nodes[0].Name != "Prime" && Find<TextBox>(root, "_searchText").Enabled || MessageBoxes.Count > 0);
        }

        /// <summary>
        /// Expands the category node and waits until its children have come from the service.
        /// </summary>
        protected static TreeNode Expand(Control view, TreeNode node)
        {
            node.Expand();
            WaitFor(() => node.Nodes.Count > 0 && !(node.Nodes[0].Tag is string) && Find<TextBox>(view, "_searchText").Enabled);
            return node;
        }

        /// <summary>
        /// Types the text and presses Enter in the search box, waits for both answers and gives
        /// the mnemonics listed.
        /// </summary>
        protected static string[] Search(Control view, string text)
        {
            TextBox box = Find<TextBox>(view, "_searchText");
            box.Text = text;
            Call(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
            WaitForSearch(view);
            return Find<DataGridView>(view, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["ColMnemonic"].Value)).ToArray();
        }

        protected static void WaitForSearch(Control view)
        {
            TreeView tree = Find<TreeView>(view, "_categorizedFieldsTree");
            WaitFor(() => Find<TextBox>(view, "_searchText").Enabled && Find<DataGridView>(view, "dataGridView1").Rows.Count > 0
                && tree.Nodes.Count > 0 && tree.Nodes[0].Name != "Prime");
        }

        /// <summary>
        /// Runs the message loop until the condition holds; fails after ten seconds.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Pump();
        }

        /// <summary>
        /// Runs the message loop for a moment, so that service answers already in land.
        /// </summary>
        protected static void Pump(int milliseconds = 200)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected static T Find<T>(Control root, string name) where T : Control
        {
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        protected static object Get(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                    return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Calls a non-public method, such as a control's OnDoubleClick, as the framework does.
        /// </summary>
        protected static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            return info.Invoke(target, args);
        }

        /// <summary>
        /// The content filter list as FieldsSearchTool_Load builds it with the parameters 1 3.
        /// </summary>
        protected static SortedList ContentFilters() => new SortedList(Enum.GetNames(typeof(ContentFilter)).ToDictionary(name => name));

        /// <summary>
        /// The yellow key list as FieldsSearchTool_Load builds it: every standard asset class.
        /// </summary>
        protected static SortedList YellowKeys() =>
            new SortedList(YellowKeyListAdapter.ToStringArray(YellowKeyListAdapter.AllStandard).ToDictionary(key => key));

        /// <summary>
        /// Replaces the fields service proxy of the view's TalrotroFieldsControl with one that hands
        /// each category or field search spec to record before sending it on: the spec is built and
        /// sent inside the control. answer, when given, rewrites each field search answer.
        /// </summary>
        protected static void RecordSearches(Control view, Action<object> record, Func<FieldsServiceDesktopResponse, FieldsServiceDesktopResponse> answer = null)
        {
            var control = view as TalrotroFieldsControl ?? Find<TalrotroFieldsControl>(view, "talrotroFieldsControl");
            FieldInfo proxy = typeof(TalrotroFieldsControl).GetField("_desktopProxy", BindingFlags.Instance | BindingFlags.NonPublic);
            proxy.SetValue(control, new RecordingProxy((IFieldsServiceProxy)proxy.GetValue(control), record, answer ?? (r => r)));
        }

        private class RecordingProxy : IFieldsServiceProxy
        {
            private readonly IFieldsServiceProxy _inner;
            private readonly Action<object> _record;
            private readonly Func<FieldsServiceDesktopResponse, FieldsServiceDesktopResponse> _answer;

            public RecordingProxy(IFieldsServiceProxy inner, Action<object> record, Func<FieldsServiceDesktopResponse, FieldsServiceDesktopResponse> answer)
            {
                _inner = inner;
                _record = record;
                _answer = answer;
            }

            public IAsyncResult BeginCategorySearch(CategorySearchSpecification spec, AsyncCallback callback, object state)
            {
                _record(spec);
                return _inner.BeginCategorySearch(spec, callback, state);
            }

            public IAsyncResult BeginFieldsSearch(FieldsSearchSpecification spec, AsyncCallback callback, object state)
            {
                _record(spec);
                return _inner.BeginFieldsSearch(spec, callback, state);
            }

            public IAsyncResult BeginFieldsLookup(FieldLookupSpecification spec, AsyncCallback callback, object state) => _inner.BeginFieldsLookup(spec, callback, state);
            public FieldsServiceDesktopResponse EndCategorySearch(IAsyncResult result) => _inner.EndCategorySearch(result);
            public FieldsServiceDesktopResponse EndFieldsSearch(IAsyncResult result) => _answer(_inner.EndFieldsSearch(result));
            public FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult result) => _inner.EndFieldsLookup(result);
            public void Dispose() => _inner.Dispose();
        }

        private class RecordingClient : IToolClient
        {
            private readonly List<string> _actions;

            public RecordingClient(List<string> actions)
            {
                _actions = actions;
            }

            public void AsyncInvokeAction(IAsyncInvokeReturn caller, string[] parameters)
            {
                _actions.Add(string.Join(" ", parameters));
            }
        }
    }
}
