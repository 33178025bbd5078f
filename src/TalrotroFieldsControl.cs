/*
 * A Windows Forms user control for finding fields through a remote fields service, in two views: a
 * category tree that loads one level per expansion, and a paged result list that pulls 20 items at
 * a time. It also shows the user's favorite field lists and keeps them in step with a favorites
 * service. The host must call InitializeUI before any search, since that creates both service
 * proxies. It should call RegisterFavoriteFieldsModel before the favorites tab opens. Service
 * replies arrive on other threads and are passed to the UI thread with Invoke. Chosen fields go to
 * the host through the AddFields, UpdateFieldInfo and RemoveFavorite events. After a fatal service
 * error, the control switches for good into a mode with search disabled.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Api.FavoriteFieldsProxyService;
using Talrotro.OfficeTools.FieldsSearchTool.Properties;
using Talrotro.OfficeTools.DataModel.Charts;
using System.Collections.Generic;
using Talrotro.Util.Api.DataTypes;
using NLog;
using FieldInfo = Talrotro.Api.FavoriteFieldsProxyService.FieldInfo;

namespace Talrotro.OfficeTools.FieldsSearchTool
{
    using Resources = Properties.Resources;

    public partial class TalrotroFieldsControl : UserControl
    {
        /// <summary>
        /// Window-placement values for SetWindowPos. _marketDropDownButton_Click uses them to raise
        /// the top-level window to topmost while the popup opens, then drop it back, without moving
        /// or resizing it.
        /// </summary>
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// Title and text for the single message box that SwitchToLocalCache shows. The text also
        /// goes into the result list.
        /// </summary>
        private readonly string MSG_BOX_SEARCH_FATAL_ERROR_TITLE
            = Resources.MsgBoxFieldSearch;
        private readonly string MSG_BOX_SEARCH_FATAL_ERROR_TEXT
            =  Resources.FieldSearchDisabled;

        /// <summary>
        /// Guards switchedToLocalCache, which both SwitchToLocalCache and SetLoadingFields read and
        /// write.
        /// </summary>
        private object _switchLocalCacheLock = new Object();
        private readonly string MSG_NOT_FOUND = Resources.NoMatchesFound;
        private readonly string MSG_MORE_FIELDS = Resources.MoreFields;
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Key of the placeholder root node that ClearSearchControls adds. SetNewFilters treats a
        /// tree whose first root has this key as still initializing.
        /// </summary>
        private const string KEY_STATUS_LOADING = "Prime";
        private const string TalrotroFieldsControl_LOG = "TalrotroFieldsControl:";
        private const int MAX_NUMBER_OF_FIELD_TYPES_SHOWN = 2;

        /// <summary>
        /// Host callbacks. AddFields gets the fields the user picks. RemoveFavorite gets a category
        /// name and, for a single field, its mnemonic (null for a whole category). UpdateFieldInfo
        /// gets looked-up field details.
        /// </summary>
        public delegate void AddFieldsHandler(params IField[] fields);
        public delegate void RemoveFavoriteHandler(string categoryName, string mnemonic);
        public delegate void UpdateFieldInfoHandler(params IField[] field);

        /// <summary>
        /// The four chart values make IsChartPath true. History and MostRecent choose the wording
        /// in SetExtendedDescriptionText.
        /// </summary>
        public enum WIZARD_PATH
        {
            MostRecent,
            History,
            Other,
            SingleSecurityChart,
            MutipleSecuritiesChart,
            TwoSecuritySpreadChart,
            SeasonalityChart
        }

        /// <summary>
        /// Last mouse-down point in the category tree. The DoubleClick handler uses it to find the
        /// node, because its event arguments carry no position.
        /// </summary>
        private Point _currentMouseLocation = new Point(0,0);
        /// <summary>
        /// Images read once in the constructor from the resources of FieldSelectionControl. Being
        /// readonly, they can only be set there.
        /// </summary>
        private readonly Object _oClosedFolder = null;
        private readonly Object _oOpenedFolder = null;
        private readonly Object _oCheckBox = null;
        private readonly Object _oUnCheckedBox = null;

        /// <summary>
        /// Captions drawn on the two halves of the market drop-down button by its Paint handler.
        /// </summary>
        private readonly string _rAssetClass = null;
        private readonly string _rFieldType = null;

        /// <summary>
        /// Offset of the next page the field search asks for. It grows by the count AddResults
        /// returns and is reset to 0 when a search starts over.
        /// </summary>
        private int _fieldSearchListOffset = 0;
        /// <summary>
        /// True when the last page filled the whole 20-item window, so more results may exist.
        /// </summary>
        private bool _hasMoreData = false;
        /// <summary>
        /// Set once a field search request has gone out and cleared by its callback. NeedMoreData
        /// only asks for a page while it is false, so at most one page request is pending at a
        /// time.
        /// </summary>
        private bool _dataPullInitiated = false;
        /// <summary>
        /// Becomes true on the first fatal failure and nothing here sets it back. While it is true,
        /// the search inputs stay disabled.
        /// </summary>
        private bool switchedToLocalCache = false;
        private IFieldsServiceProxy _desktopProxy;
        private IFavoriteFieldsServiceProxy _favoriteFieldsProxy;
        private SecurityList securityList;
        private ImageList _fieldsTypesImageList;
        /// <summary>
        /// Running counter. Each category or field node gets its next value as its Name, so every
        /// node key in the tree is distinct.
        /// </summary>
        private int _categoriesKey = 0;
        private int _numberOfFieldTypesShown = 0;
        private WIZARD_PATH _wizardPath = WIZARD_PATH.MostRecent;
        /// <summary>
        /// True when the control runs in field-search-tool mode rather than inside the wizard. It
        /// changes the layout and the description wording.
        /// </summary>
        private bool _fieldsSearchToolMode = false;
        private PopupControl.Popup _popup;
        /// <summary>
        /// Set when the popup closes with the cursor over the market button. The Click that follows
        /// then does not reopen the popup it just closed.
        /// </summary>
        private bool isInsideMarketDropDownButton = false;
        private FavoriteFieldsModel _favoriteFieldsModel;
        /// <summary>
        /// Set after the first attempt to load favorites, whether it worked or not, so later visits
        /// to the tab do not reload.
        /// </summary>
        private bool _favoritesInitialized = false;
        private bool _disableMarketDropDownButton = false;
        /// <summary>
        /// BEst mode. SetPropertyFilter adds a property filter, and at the root a root category
        /// name, to each search; SetLoadingFields keeps the market button disabled.
        /// </summary>
        private bool isBestCall = false;
        private string _chartsCustomizationId;
        /// <summary>
        /// Where the next category search starts. CurrentCategory is the id sent as the root
        /// category, and CurrentRootNode is the tree node that receives the results. When both are
        /// null, results go to the top level and the tree is cleared first.
        /// </summary>
        private class SearchState
        {
            public SearchState()
            {}
            public SearchState(string currentCategory, TreeNode currentNode)
            {
                _currentCategory = currentCategory;
                _currentNode = currentNode;
            }
            public string CurrentCategory
            {
                get { return _currentCategory; } 
                set { _currentCategory = value; }
            }
            public TreeNode CurrentRootNode
            {
                get { return _currentNode; }
                set { _currentNode = value; }
            }
            public void Reset()
            {
                _currentCategory = null;
                _currentNode = null;
            }
            private string _currentCategory = null;
            private TreeNode _currentNode = null;
        }
        /// <summary>
        /// Replaced with a fresh instance whenever a search restarts at the root. This is how the
        /// callback learns to clear the tree.
        /// </summary>
        SearchState _searchState = new SearchState();
        /// <summary>
        /// Page size for field searches, and the item count that marks a full page in
        /// FieldSearchCallback.
        /// </summary>
        private const int FIELD_SEARCH_LIST_WINDOW_SIZE = 20;

        #region win32 api
        /// <summary>
        /// Native SetWindowPos. Callers pass the window handle narrowed to int and flags that keep
        /// position and size.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y,
          int cx, int cy, int wFlags);

        #endregion



        /// <summary>
        /// InitializeComponent must run first, because the lines below use the designer controls.
        /// The key picker is hosted in a popup sized to the width of the market button.
        /// </summary>
        public TalrotroFieldsControl()
        {
            InitializeComponent();
            _currentMouseLocation = new Point(0,0);
            ResourceManager rm = new ResourceManager(typeof(FieldSelectionControl));
            _oClosedFolder = rm.GetObject("resource");
            _oOpenedFolder = rm.GetObject("resource1");
            _oCheckBox = rm.GetObject("resource2");
            _oUnCheckedBox = rm.GetObject("resource3");
            _rAssetClass = Resources.AssetClass;
            _rFieldType = Resources.FieldType;
            _multiYellowKeyPicker.Height = 260;
            _multiYellowKeyPicker.Visible = true;
            _popup = new PopupControl.Popup(_multiYellowKeyPicker);
            _popup.Width = _marketDropDownButton.Width;

            // The Closed handler records whether the popup was dismissed by a click on the market
            // button.
            this._popup.Closed += _popup_Closed;
        }

        /// <summary>
        /// Stores the favorites model and subscribes to its changes. The favorites tree is changed
        /// only from that event, so this must happen before favorites are loaded or edited.
        /// </summary>
        public void RegisterFavoriteFieldsModel(FavoriteFieldsModel favoriteFieldsModel)
        {
            _favoriteFieldsModel = favoriteFieldsModel;
            _favoriteFieldsModel.FavoriteFieldsStateChanged += 
                new FavoriteFieldsModel.FavoriteFieldsModelHandler(_favoriteFieldsModel_FavoriteFieldsStateChanged);
        }

        /// <summary>
        /// Builds a favorites leaf such as "Open   [OPEN]" from description "Open" and mnemonic
        /// "OPEN". Its Name is the mnemonic, so RemoveField can find it with Nodes.Find, and its
        /// Tag is the FieldInfo used when adding or looking up the field.
        /// </summary>
        private TreeNode CreateFieldTreeNode(FieldInfo field)
        {
            var treeNode = new TreeNode(String.Format("{0}   [{1}]", field.description, field.mnemonic));
            treeNode.Name = field.mnemonic;
            treeNode.Tag = field;
            return treeNode;
        }

        /// <summary>
        /// Mirrors each model change into treeViewFavorites inside one BeginUpdate/EndUpdate pair.
        /// For adds and updates, it sends the matching request to the favorites service only when
        /// the event sets BASServicePersist. Removals are sent whenever a matching node is found.
        /// </summary>
        private void _favoriteFieldsModel_FavoriteFieldsStateChanged(object sender, EventArgs e)
        {
            var favEventArgs = (e as FavoriteFieldsModelEventArgs);
            treeViewFavorites.BeginUpdate();
            switch (favEventArgs.Action)
            {
                case FavoriteFieldsModelAction.Add:
                    // The category node uses the category name as both key and text. The string
                    // Tag "Category" marks it for add-all and remove.
                    TreeNode categoryNode = treeViewFavorites.Nodes.Add(favEventArgs.CategoryName, favEventArgs.CategoryName);
                    categoryNode.Tag = "Category";
                    foreach (FieldInfo field in favEventArgs.FavoriteFieldsItem.Fields.Values)
                        categoryNode.Nodes.Add(CreateFieldTreeNode(field));

                    if (favEventArgs.BASServicePersist)
                    {
                        categoryNode.ExpandAll();
                        ProcessCreateFieldListEvent(favEventArgs);
                    }
                    break;

                case FavoriteFieldsModelAction.Update:
                    // Find compares node keys at the top level only. When several nodes share the
                    // key, the first whose text equals the name is used; if none does, index 0 is
                    // used. Example: with two matches where the second has equal text, i becomes
                    // 1.
                    TreeNode[] tempCategoryNodes = treeViewFavorites.Nodes.Find(favEventArgs.CategoryName, false);
                    if (tempCategoryNodes == null || tempCategoryNodes.Length == 0)
                        throw new System.ApplicationException("Could not find Favorite Name");
                    int i = 0;
                    if (tempCategoryNodes.Length > 1)
                    {
                        foreach (TreeNode tempnode in tempCategoryNodes)
                        {
                            if (tempnode.Text == favEventArgs.CategoryName)
                                break;
                            i++;
                        }
                        if (i == tempCategoryNodes.Length)
                            i = 0;
                    }
                    // Only the newly added fields become nodes. The service request below still
                    // carries the whole list.
                    foreach (FieldInfo field in favEventArgs.UpdatedFields)
                        tempCategoryNodes[i].Nodes.Add(CreateFieldTreeNode(field));
                    if (favEventArgs.BASServicePersist)
                    {
                        tempCategoryNodes[0].ExpandAll();
                        ProcessUpdateFieldListEvent(favEventArgs);
                    }
                    break;

                case FavoriteFieldsModelAction.Remove:
                    // Only the first node with that key is removed, and a delete request goes out
                    // only when one was found.
                    TreeNode[] categoryNodes = treeViewFavorites.Nodes.Find(favEventArgs.CategoryName, false);
                    if (categoryNodes != null && categoryNodes.Length != 0)
                    {
                        treeViewFavorites.Nodes.Remove(categoryNodes[0]);
                        ProcessDeleteFieldListRequest(favEventArgs);
                    }
                    break;

                case FavoriteFieldsModelAction.RemoveField:
                    // The field to remove is the first entry of UpdatedFields, found among the
                    // category's children by mnemonic. The update request then sends the list as
                    // the model now holds it.
                    TreeNode[] fieldCategoryNodes = treeViewFavorites.Nodes.Find(favEventArgs.CategoryName, false);
                    if (fieldCategoryNodes != null && fieldCategoryNodes.Length != 0)
                    {
                        TreeNode[] fieldNodes = fieldCategoryNodes[0].Nodes.Find(favEventArgs.UpdatedFields[0].mnemonic, false);
                        if (fieldNodes != null && fieldNodes.Length != 0)
                        {
                            fieldCategoryNodes[0].Nodes.Remove(fieldNodes[0]);
                            ProcessUpdateFieldListEvent(favEventArgs);
                        }
                    }
                    break;
            }
            treeViewFavorites.EndUpdate();
        }

        /// <summary>
        /// Sends a create request with every field of the new list. The category name travels as
        /// the async state, so the callback can pair it with the list identifier the service
        /// returns.
        /// </summary>
        private void ProcessCreateFieldListEvent(FavoriteFieldsModelEventArgs favEventArgs)
        {
            AsyncCallback callback = new AsyncCallback(CreateFieldListRequestCallback);
            Request request = new Request();
            CreateFieldListRequest createFieldListRequest = new CreateFieldListRequest();
            var fieldInfoList = new List<FieldInfo>();

            foreach (FieldInfo fieldInfo in favEventArgs.FavoriteFieldsItem.Fields.Values)
                fieldInfoList.Add(fieldInfo);

            createFieldListRequest.name = favEventArgs.CategoryName;
            createFieldListRequest.fields = fieldInfoList.ToArray();
            request.Item = createFieldListRequest;

            object asyncState = favEventArgs.CategoryName;
            _favoriteFieldsProxy.BeginRequest(request, callback, asyncState);
        }

        /// <summary>
        /// An update sends the full current field list together with the list identifier, not only
        /// the change.
        /// </summary>
        private void ProcessUpdateFieldListEvent(FavoriteFieldsModelEventArgs favEventArgs)
        {
            var fields = new List<FieldInfo>();
            foreach (FieldInfo fieldInfo in favEventArgs.FavoriteFieldsItem.Fields.Values)
                fields.Add(fieldInfo);

            AsyncCallback callback = new AsyncCallback(FavoriteFieldsRequestCallback);
            Object asyncState = new object();
            Request request = new Request();
            UpdateFieldListRequest updateFieldListRequest = new UpdateFieldListRequest();
            updateFieldListRequest.name = favEventArgs.CategoryName;
            updateFieldListRequest.fields = fields.ToArray();
            updateFieldListRequest.listIdentifier = favEventArgs.FavoriteFieldsItem.ListIdentifier;
            request.Item = updateFieldListRequest;
            _favoriteFieldsProxy.BeginRequest(request, callback, asyncState);
        }

        /// <summary>
        /// A delete is identified by the list identifier alone.
        /// </summary>
        private void ProcessDeleteFieldListRequest(FavoriteFieldsModelEventArgs favEventArgs)
        {
            AsyncCallback callback = new AsyncCallback(FavoriteFieldsRequestCallback);
            Object asyncState = new object();
            Request request = new Request();
            DeleteFieldListRequest deleteFieldListRequest = new DeleteFieldListRequest();
            deleteFieldListRequest.listIdentifier = favEventArgs.FavoriteFieldsItem.ListIdentifier;
            request.Item = deleteFieldListRequest;
            _favoriteFieldsProxy.BeginRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Loads the user's saved lists from the favorites service the first time the favorites tab
        /// is shown. It first fetches the summaries, then each list's fields, and puts them into
        /// the model. Service errors and exceptions go to a message box, and exceptions are logged
        /// too.
        /// </summary>
        private void PopulateFavoriteFields()
        {
            if (_favoritesInitialized == false)
            {
                try
                {
                    var asyncState = new object();
                    var request = new Request();
                    var fieldListsByUserRequest = new FieldListsByUserRequest();
                    request.Item = fieldListsByUserRequest;
                    // Runs synchronously on the UI thread with a 15-second wait. On timeout the
                    // error is shown and the load ends, as after any other failure, without
                    // waiting on EndRequest.
                    IAsyncResult ar = _favoriteFieldsProxy.BeginRequest(request, a => { return;}, asyncState);
                    if (!ar.AsyncWaitHandle.WaitOne(15000, true))
                    {
                        string errorMessage = string.Format(Resources.FormatFavoriteErrMsgTimeout, 
                            "FavoriteFieldService's: fieldListByUserRequest");
                        MessageBox.Show(this, errorMessage, Resources.FavoriteErrMsgTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _favoritesInitialized = true;
                        return;
                    }

                    // The outer response holds either an ErrorInfo or the FieldListSummaries.
                    var response = _favoriteFieldsProxy.EndRequest(ar).Item as FieldListsByUserResponse;
                    if (response.Item is ErrorInfo)
                    {
                        var errorInfo = response.Item as ErrorInfo;
                        ProcessFavoriteFieldsError(errorInfo);
                    }
                    else
                    {
                        var fieldListIdentifiers = new List<string>();
                        var fieldListSummaries = response.Item as FieldListSummaries;
                        // This returns before the flag below is set, so with no saved lists the
                        // next visit to the tab asks the service again.
                        if (fieldListSummaries.fieldList == null)
                            return;

                        foreach (FieldListSummary fieldListSummary in fieldListSummaries.fieldList)
                        {
                            _favoriteFieldsModel.AddCategory(fieldListSummary.name, fieldListSummary.listIdentifier);
                            fieldListIdentifiers.Add(fieldListSummary.listIdentifier);
                        }
                        // Identifiers are collected first so every category exists in the model
                        // before any of its fields are added; each list is then fetched with its
                        // own blocking request, and a list that times out stays empty.
                        foreach (string fieldListId in fieldListIdentifiers)
                        {
                            var fieldRequestState = new Object();
                            var fieldRequest = new Request();
                            var fieldListRequest = new FieldListRequest();
                            fieldListRequest.listIdentifier = fieldListId;

                            // The language flag must be set for the language value to be sent.
                            fieldListRequest.languageSpecified = true;
                            fieldListRequest.language = BuildInfoResources.LanguageId;

                            fieldRequest.Item = fieldListRequest;
                            IAsyncResult fieldRequestAr = _favoriteFieldsProxy.BeginRequest(fieldRequest, a => { return; }, fieldRequestState);
                            if (!fieldRequestAr.AsyncWaitHandle.WaitOne(15000, true))
                            {
                                string errorMessage = string.Format(Resources.FormatFavoriteErrMsgTimeout, "FavoriteFieldService's: fieldListRequest");
                                MessageBox.Show(this, errorMessage, Resources.FavoriteErrMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                continue;
                            }

                            var fieldResponse = _favoriteFieldsProxy.EndRequest(fieldRequestAr).Item as FieldListResponse;
                            if (fieldResponse.Item is ErrorInfo)
                            {
                                var errorInfo = fieldResponse.Item as ErrorInfo;
                                ProcessFavoriteFieldsError(errorInfo);
                            }
                            else
                            {
                                var fieldListResponse = fieldResponse.Item as FieldListDetail;
                                if (fieldListResponse.fields != null)
                                {
                                    foreach (FieldInfo fieldInfo in fieldListResponse.fields)
                                    {
                                        // Each field is added to the model under the list name
                                        // from the detail response, not the name from the summary.
                                        _favoriteFieldsModel.AddField(fieldListResponse.name, fieldInfo, false);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LOGGER.ErrorException("FavoriteFieldsRequest Exception", e);
                    MessageBox.Show(this, e.Message, Resources.FavoriteErrMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                _favoritesInitialized = true;
            }
        }

        /// <summary>
        /// Logs the service's error code and description, and shows the description to the user.
        /// </summary>
        private void ProcessFavoriteFieldsError(ErrorInfo errorInfo)
        {
            LOGGER.Error("FavoriteFields Service Error: Code <" + errorInfo.code + ">  Description <"
                + errorInfo.description + ">");
            MessageBox.Show(this, errorInfo.description, Resources.FavoriteErrMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Runs on the proxy's thread after a create request. Invoke re-enters this method on the
        /// UI thread and waits for it. On success the response item is the new list's identifier,
        /// which is registered against the category name carried in AsyncState. Only
        /// FavoriteFieldsProxyException is caught here.
        /// </summary>
        private void CreateFieldListRequestCallback(IAsyncResult result)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IAsyncResult>(CreateFieldListRequestCallback), new Object[] {result});
                return;
            }

            try
            {
                Response response = _favoriteFieldsProxy.EndRequest(result);
                if (response.Item is ErrorInfo)
                {
                    var errorInfo = response.Item as ErrorInfo;
                    ProcessFavoriteFieldsError(errorInfo);
                }
                else
                {
                    var listIdentifier = response.Item as string;
                    var categoryName = (string)result.AsyncState;
                    _favoriteFieldsModel.RegisterListIdentifier(categoryName, listIdentifier);
                }
            }
            catch (FavoriteFieldsProxyException proxyException)
            {
                LOGGER.ErrorException("FavoriteFieldsRequest Callback Exception", proxyException);
                MessageBox.Show(this, proxyException.Message, Resources.FavoriteErrMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Completion for update and delete requests. Only an error reply or a proxy exception
        /// produces any visible effect.
        /// </summary>
        private void FavoriteFieldsRequestCallback(IAsyncResult result)
        {
            // Callback from separate thread, switch to UI Thread
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IAsyncResult>(FavoriteFieldsRequestCallback), new Object[] { result });
                return;
            }

            try
            {
                Response response = _favoriteFieldsProxy.EndRequest(result);
                if (response.Item is ErrorInfo)
                {
                    var errorInfo = response.Item as ErrorInfo;
                    ProcessFavoriteFieldsError(errorInfo);
                }
            }
            catch (FavoriteFieldsProxyException proxyException)
            {
                LOGGER.ErrorException("FavoriteFieldsRequest Callback Exception", proxyException);
                MessageBox.Show(this, proxyException.Message, Resources.FavoriteErrMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Only sets a flag. The button turns off the next time SetLoadingFields or a tab change
        /// sets its state.
        /// </summary>
        public void DisableMarketDropDownButton()
        {
            _disableMarketDropDownButton = true;
        }

        /// <summary>
        /// Tool mode hides the security selector and its label. The tab panel then moves up 20
        /// pixels and grows 20, from top 76 and height 224 to top 56 and height 244, so its bottom
        /// stays at 300.
        /// </summary>
        public void SetFieldsSearchToolMode(bool value)
        {
            fieldSearchResultList1.SetFieldsSearchToolMode(value);
            _fieldsSearchToolMode = value;
            comboBoxSecurity.Visible = !value;
            _valuesLabel.Visible = !value;
            if (!value)
            {
                panelTabControl.Height = 224;
                panelTabControl.Location = new Point(0, 76);
            }
            else
            {
                panelTabControl.Height = 244;
                panelTabControl.Location = new Point(0, 56);
            }
        }
        /// <summary>
        /// The list is read only when SetAvailableSecurities runs, that is, from ResetUI or
        /// ResetBEstUI.
        /// </summary>
        public void InitializeSecurityList(SecurityList securityList)
        {
            this.securityList = securityList;
        }
        public int NumberOfFieldTypesShown()
        {
            return _numberOfFieldTypesShown;
        }

        /// <summary>
        /// The setter overload also passes the value to the result list.
        /// </summary>
        public void NumberOfFieldTypesShown(int value)
        {
             _numberOfFieldTypesShown = value;
            fieldSearchResultList1.NumberOfFieldTypesShown(value);
        }

        public WIZARD_PATH GetWizardPath()
        {
            return _wizardPath;
        }
        public void SetWizardPath(WIZARD_PATH value)
        {
            _wizardPath = value;
        }

        public string ChartsCustomizationId
        {
            get { return _chartsCustomizationId; }
            set { _chartsCustomizationId = value; }
        }

        /// <summary>
        /// Creates both service proxies. Searches, favorites requests and Dispose all use them, so
        /// this must come before any of those.
        /// </summary>
        public void InitializeUI(ImageList fieldsTypesImageList)
        {
            _fieldsTypesImageList = fieldsTypesImageList;
            _desktopProxy = FieldServiceProxyFactory.GetFieldsServiceProxy();
            _favoriteFieldsProxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy();
        }

        /// <summary>
        /// With an empty search box the category tab is shown, since the list tab only has results
        /// after a text search.
        /// </summary>
        public void ActivateUI()
        {
            _searchText.Focus();
            if (_searchText.Text.Length == 0)
                tabControlSearchResult.SelectTab(tabPageCategory);
        }

        public void SelectFavoritesTab()
        {
            tabControlSearchResult.SelectTab(tabPageFavorites);
        }

        /// <summary>
        /// Clears the search views only when the picker reports the filters changed. It does not
        /// start a search.
        /// </summary>
        public void InitializeModel(SortedList contentFilter, SortedList yellowKeys)
        {
            if (_multiYellowKeyPicker.SetAvailYellowKeysFieldTypesIfDiff(contentFilter, yellowKeys))
                ClearSearchControls(true);
        }

        /// <summary>
        /// Restarts from the root when the tree was never filled or still shows the loading node,
        /// when the filters changed, or always on a chart path. bModelChanged is computed outside
        /// the condition, so the picker gets the new filters even when the tree is still
        /// initializing.
        /// </summary>
        public void SetNewFilters(SortedList contentFilter, SortedList yellowKeys)
        {
            TreeNodeCollection rootNodes = _categorizedFieldsTree.Nodes;
            bool bIsInitializing = rootNodes.Count < 1 || rootNodes[0].Name == KEY_STATUS_LOADING;
            bool bModelChanged = _multiYellowKeyPicker.SetAvailYellowKeysFieldTypesIfDiff(contentFilter, yellowKeys);
            if (bIsInitializing || bModelChanged || IsChartPath())// reset the search tree and list
            {
                ClearSearchControls(true);
                _searchState = new SearchState();
                DoCategorySearch(true);
            }
            _searchText.Focus();
        }


		/// <summary>
		/// Unchecks More details, applies the filters (possibly starting a root search) and
		/// rebuilds the security list.
		/// </summary>
		public void ResetUI(SortedList contentFilter, SortedList yellowKeys) 
		{
			_moreDetailsButton.Checked = false;
			SetNewFilters(contentFilter, yellowKeys);
            SetAvailableSecurities();
		}
        /// <summary>
        /// The overload sets isBestCall only when it restarts the search; this line then sets it in
        /// every case. The market label and button are disabled in BEst mode.
        /// </summary>
        public void ResetBEstUI(SortedList contentFilter, SortedList yellowKeys, bool isEnabled)
        {
            SetNewFilters(contentFilter, yellowKeys, isEnabled);
            isBestCall = isEnabled;
            _marketsLabel.Enabled = (isEnabled != true);
            _marketDropDownButton.Enabled = (isEnabled != true);
            SetAvailableSecurities();
        }

        /// <summary>
        /// The handler is detached while the items are rebuilt, because setting SelectedIndex would
        /// otherwise run a search. Item 0 is the prompt, and DoFieldSearch only sends a security
        /// when the index is above 0.
        /// </summary>
        private void SetAvailableSecurities()
        {
            comboBoxSecurity.SelectedIndexChanged -= comboBoxSecurity_SelectedIndexChanged;
            comboBoxSecurity.Items.Clear();
            comboBoxSecurity.Items.Add(Resources.DisplayValuesSelect);
            comboBoxSecurity.SelectedIndex = 0;

            if (securityList != null)
            {
                foreach (Talrotro.Util.Api.DataTypes.Security security in securityList.Securities)
                {
                    comboBoxSecurity.Items.Add(security.DisplayName);
                }
            }

            comboBoxSecurity.SelectedIndexChanged += comboBoxSecurity_SelectedIndexChanged;
        }

        /// <summary>
        /// Like the two-argument overload, but without the chart-path condition. isBestCall is set
        /// before DoCategorySearch, because SetPropertyFilter reads it while building the request.
        /// </summary>
        public void SetNewFilters(SortedList contentFilter, SortedList yellowKeys, bool isBest)
        {
            TreeNodeCollection rootNodes = _categorizedFieldsTree.Nodes;
            bool bIsInitializing = rootNodes.Count < 1 || rootNodes[0].Name == KEY_STATUS_LOADING;
            bool bModelChanged = _multiYellowKeyPicker.SetAvailYellowKeysFieldTypesIfDiff(contentFilter, yellowKeys);
            if (bIsInitializing || bModelChanged)// reset the search tree and list
            {
                ClearSearchControls(true);
                _searchState = new SearchState();
                isBestCall = isBest;
                DoCategorySearch(true);
            }
            _searchText.Focus();
        }

        /// <summary>
        /// For the tree on a chart path, nothing changes and the current nodes stay. Otherwise the
        /// tree is replaced by one message node, or the list shows the message.
        /// </summary>
        private void SetNotFoundDisplay(bool isCategoryList)
        {
            if (isCategoryList)
            {
    		    if(IsChartPath())
                    return;
 
                _categorizedFieldsTree.Nodes.Clear();
                _categorizedFieldsTree.Nodes.Add("key", MSG_NOT_FOUND);
            }
            else
            {
                fieldSearchResultList1.SetInfoMessage(MSG_NOT_FOUND);
            }
        }

        /// <summary>
        /// True for the four chart values of WIZARD_PATH and false for the rest.
        /// </summary>
        private bool IsChartPath()
        {
            if(GetWizardPath() == WIZARD_PATH.SingleSecurityChart ||
                GetWizardPath() == WIZARD_PATH.MutipleSecuritiesChart ||
                GetWizardPath() == WIZARD_PATH.TwoSecuritySpreadChart ||
                GetWizardPath() == WIZARD_PATH.SeasonalityChart)
                return true;

            return false;
        }

        /// <summary>
        /// One-way switch. The lock and flag make the message box appear once even if several
        /// failures arrive. Search text, security selector and search button are disabled, and the
        /// tree and description are cleared.
        /// </summary>
        private void SwitchToLocalCache()
        {
            lock (_switchLocalCacheLock)
            {
                if (switchedToLocalCache == false)
                {
                    switchedToLocalCache = true;

                    // swtich for good, show error message
                    MessageBox.Show(this,
                        MSG_BOX_SEARCH_FATAL_ERROR_TEXT,
                        MSG_BOX_SEARCH_FATAL_ERROR_TITLE,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );

                    fieldSearchResultList1.SetInfoMessage(MSG_BOX_SEARCH_FATAL_ERROR_TEXT);
                    _searchText.Enabled = false;
                    comboBoxSecurity.Enabled = false;
                    _searchButton.Enabled = false;
                    _extendedDescriptionText.Text = string.Empty;
                    _categorizedFieldsTree.Nodes.Clear();
                }
            }
        }


        /// <summary>
        /// Requests one level of categories, filtered by the search text. Nothing is sent unless at
        /// least one field type is checked, "None" is not among them, and at least one market is
        /// checked. A root search resets the search state. Otherwise the request starts at the
        /// category AfterExpand stored, and the callback attaches results under that node.
        /// </summary>
        private void DoCategorySearch(bool bStartAtRoot)
        {
            if(_multiYellowKeyPicker.CheckedFieldTypes == null ||
				_multiYellowKeyPicker.CheckedFieldTypes.Count == 0 ||
				_multiYellowKeyPicker.CheckedFieldTypes.ContainsKey("None") ||
				_multiYellowKeyPicker.CheckedYellowKeys == null ||
				_multiYellowKeyPicker.CheckedYellowKeys.Count == 0)
                return;

            CategorySearchSpecification categorySearchSpec = new CategorySearchSpecification();
            categorySearchSpec.BaseSearchSpec = new BaseSearchSpecification();

            CustomizationSpecCheckAndSet(categorySearchSpec.BaseSearchSpec);

            categorySearchSpec.BaseSearchSpec.Language = BuildInfoResources.LanguageId;
            categorySearchSpec.BaseSearchSpec.Depth = 1;
            categorySearchSpec.BaseSearchSpec.FilterString = "";
            if(_searchText.Text.Length > 0)
                categorySearchSpec.BaseSearchSpec.FilterString = _searchText.Text;
            if(bStartAtRoot)
            {
                // clean up UI and restart at root
                _searchState = new SearchState();
                categorySearchSpec.BaseSearchSpec.RootCategory = null;
            }
            else
            {
                categorySearchSpec.BaseSearchSpec.RootCategory = _searchState.CurrentCategory;
            }
            SetContentFilter(categorySearchSpec.BaseSearchSpec);

            categorySearchSpec.BaseSearchSpec.Markets = new MarketSpecification[_multiYellowKeyPicker.CheckedYellowKeys.Count];
            int j = 0;
            foreach(DictionaryEntry de in _multiYellowKeyPicker.CheckedYellowKeys)
            {
                String YellowKeyValue = de.Value.ToString();
                categorySearchSpec.BaseSearchSpec.Markets[j] = new MarketSpecification();
                categorySearchSpec.BaseSearchSpec.Markets[j].InclusionRule = IncludeOrExclude.INCLUDE;
                // The picker value is rewritten to a Market enum name before parsing. For example
                // "M-Mkt" or "M_Mkt" becomes "Mmkt", and any "Alpha" becomes "Client". Enum.Parse
                // throws for a name the enum lacks, and this loop runs before the try block.
                YellowKeyValue = YellowKeyValue.Replace("M-Mkt", "Mmkt");
                YellowKeyValue = YellowKeyValue.Replace("M_Mkt", "Mmkt");
                YellowKeyValue = YellowKeyValue.Replace("Alpha", "Client");
                categorySearchSpec.BaseSearchSpec.Markets[j].Market = (Talrotro.Api.FieldsProxy.Market)Enum.Parse(typeof(Talrotro.Api.FieldsProxy.Market), YellowKeyValue);
                j++;
            }
            SetPropertyFilter(categorySearchSpec);
            try
            {
                AsyncCallback callback = new AsyncCallback(CategorySearchCallback);
                object asyncState = new object();
                // Inputs are disabled before the request goes out. CategorySearchCallback enables
                // them again.
                SetLoadingFields(true);
                _desktopProxy.BeginCategorySearch(categorySearchSpec, callback, asyncState);
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("DoCategorySearch Exception", e);
                SwitchToLocalCache();
            }
        }

        /// <summary>
        /// In BEst mode only. At the root, the request names its root category by name instead of
        /// by id, and asks for properties back under the filter from GetPropertyFilter.
        /// </summary>
        private void SetPropertyFilter(CategorySearchSpecification catSpec)
        {
            if (isBestCall)
            {
                if(catSpec.BaseSearchSpec.RootCategory == null)
                    catSpec.BaseSearchSpec.RootCategoryName = "BEst (Talrotro Estimates)";
                catSpec.BaseSearchSpec.PropertyFilter = GetPropertyFilter();
                catSpec.BaseSearchSpec.returnProperties = true;
                catSpec.BaseSearchSpec.returnPropertiesSpecified = true;
            }
        }
        /// <summary>
        /// The field-search version sets the same filter and property flags, without a root name.
        /// </summary>
        private void SetPropertyFilter(FieldsSearchSpecification fldSpec)
        {
            if (isBestCall)
            {
                fldSpec.BaseSearchSpec.PropertyFilter = GetPropertyFilter();
                fldSpec.BaseSearchSpec.returnProperties = true;
                fldSpec.BaseSearchSpec.returnPropertiesSpecified = true;
            }
        }

        /// <summary>
        /// A customization id is sent only on the multiple-securities chart path and only when
        /// "RealTime" is among the available field types.
        /// </summary>
        private void CustomizationSpecCheckAndSet(BaseSearchSpecification baseSearchSpec)
        {
            if (GetWizardPath() == WIZARD_PATH.MutipleSecuritiesChart
                && _multiYellowKeyPicker.AvailableFieldTypes.Contains("RealTime"))
                baseSearchSpec.customizationId = ChartsCustomizationId;
        }

        /// <summary>
        /// Requests one 20-item page of fields matching the search text and filters. A fresh search
        /// resets the offset and the more-data flag. Later pages come from NeedMoreData with the
        /// offset the callback advanced. It uses the same guard and market mapping as
        /// DoCategorySearch.
        /// </summary>
        private void DoFieldSearch(bool bStartAtBeginning)
        {
		    if(_multiYellowKeyPicker.CheckedFieldTypes == null ||
			    _multiYellowKeyPicker.CheckedFieldTypes.Count == 0 ||
                _multiYellowKeyPicker.CheckedFieldTypes.ContainsKey("None") ||
				_multiYellowKeyPicker.CheckedYellowKeys == null ||
			    _multiYellowKeyPicker.CheckedYellowKeys.Count == 0)
                return;

            if(bStartAtBeginning)
            {
                _fieldSearchListOffset = 0;
                _hasMoreData = false;
            }

            FieldsSearchSpecification fieldsSearchSpec = new FieldsSearchSpecification();
			fieldsSearchSpec.BaseSearchSpec = new BaseSearchSpecification();

            CustomizationSpecCheckAndSet(fieldsSearchSpec.BaseSearchSpec);
            
            fieldsSearchSpec.BaseSearchSpec.Language = BuildInfoResources.LanguageId;
            fieldsSearchSpec.BaseSearchSpec.FilterString = "";
            if (_searchText.Text.Length > 0)
			    fieldsSearchSpec.BaseSearchSpec.FilterString = _searchText.Text;
            // Index 0 is the prompt item, so a security is sent only for a real choice.
            if(comboBoxSecurity.SelectedIndex > 0)
                fieldsSearchSpec.security = comboBoxSecurity.SelectedItem.ToString();
			SetContentFilter(fieldsSearchSpec.BaseSearchSpec);

			fieldsSearchSpec.BaseSearchSpec.Markets = new MarketSpecification[_multiYellowKeyPicker.CheckedYellowKeys.Count];
			int j = 0;
			foreach(DictionaryEntry de in _multiYellowKeyPicker.CheckedYellowKeys)
			{
				String YellowKeyValue = de.Value.ToString();
				fieldsSearchSpec.BaseSearchSpec.Markets[j] = new MarketSpecification();
				fieldsSearchSpec.BaseSearchSpec.Markets[j].InclusionRule = IncludeOrExclude.INCLUDE;
                YellowKeyValue = YellowKeyValue.Replace("M-Mkt", "Mmkt");
                YellowKeyValue = YellowKeyValue.Replace("M_Mkt", "Mmkt");
                YellowKeyValue = YellowKeyValue.Replace("Alpha", "Client");
				fieldsSearchSpec.BaseSearchSpec.Markets[j].Market = (Talrotro.Api.FieldsProxy.Market)Enum.Parse(typeof(Talrotro.Api.FieldsProxy.Market), YellowKeyValue);
				j++;
			}
			
			// The window asks for Count items from Offset. Example: after two full pages the
			// offset is 40, so this asks for items 40 to 59.
			Talrotro.Api.FieldsProxy.Window window = new Talrotro.Api.FieldsProxy.Window();
			window.Count = FIELD_SEARCH_LIST_WINDOW_SIZE;
			window.Offset = _fieldSearchListOffset;
			fieldsSearchSpec.BaseSearchSpec.Window = window;
            SetPropertyFilter(fieldsSearchSpec);
		    try
		    {
		        AsyncCallback callback = new AsyncCallback(FieldSearchCallback);
		        object asyncState = new object();
		        SetLoadingFields(true);
		        _desktopProxy.BeginFieldsSearch(fieldsSearchSpec, callback, asyncState);
		        // The flag is set only after BeginFieldsSearch returns without throwing.
		        _dataPullInitiated = true;
		    }
		    catch (Exception e)
		    {
		        LOGGER.ErrorException("DoFieldSearch Exception", e);
		        SwitchToLocalCache();
		    }
            
        }

        /// <summary>
        /// Builds one ContentFilter per checked field type, in the picker's enumeration order. Each
        /// value is parsed by name, so the picker values must match enum names exactly.
        /// </summary>
        private void SetContentFilter(BaseSearchSpecification searchSpec)
        {
            int numContentFilters = _multiYellowKeyPicker.CheckedFieldTypes.Count;
            searchSpec.ContentFilter = new ContentFilter[numContentFilters];
            IDictionaryEnumerator cfIter = _multiYellowKeyPicker.CheckedFieldTypes.GetEnumerator();
            int i = 0;
            while (cfIter.MoveNext())
            {
                searchSpec.ContentFilter[i++] = (ContentFilter)Enum.Parse(typeof(ContentFilter), cfIter.Value.ToString());
            }

        }

        /// <summary>
        /// Public entry that looks up details for one or more fields, all identified by the same
        /// kind, for example calcrt ids. Results arrive in FieldLookUpCallback, which updates the
        /// description box and raises UpdateFieldInfo. Unlike the searches, it does not disable the
        /// inputs.
        /// </summary>
        public void DoFieldLookUp(ItemChoiceType fieldLookUpType, params string[] fields)
        {
			FieldLookupSpecification fieldsSearchSpec = new FieldLookupSpecification();

			fieldsSearchSpec.LanguageSpecified = true;
            fieldsSearchSpec.Language = BuildInfoResources.LanguageId;

            int count = fields.Length;
            fieldsSearchSpec.LookupIds = new FieldLookupIdentifier[count];
            for (int i = 0; i < count; i++)
            {
                FieldLookupIdentifier idElement = new FieldLookupIdentifier();
                idElement.Item = fields[i];
				idElement.ItemElementName = fieldLookUpType;

                fieldsSearchSpec.LookupIds[i] = idElement;
            }

			try
			{
				AsyncCallback callback = new AsyncCallback(FieldLookUpCallback);
				object asyncState = new object();
				_desktopProxy.BeginFieldsLookup(fieldsSearchSpec, callback, asyncState);
			}
			catch (Exception e)
			{
                LOGGER.ErrorException("DoFieldLookUp Exception", e);
				SwitchToLocalCache();
			}
        }

        /// <summary>
        /// On the UI thread, a Fatal status switches to local-cache mode and a Warning shows "not
        /// found" in the list. Neither returns, so any items in the response are still processed. A
        /// lookup entry without an extended description gives no field.
        /// </summary>
        private void FieldLookUpCallback(IAsyncResult result)
        {
            // Callback from separate thread, switch to UI Thread
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IAsyncResult>(FieldLookUpCallback), new Object[] {result});
                return;
            }
            try
            {
                FieldsServiceDesktopResponse response
                    = _desktopProxy.EndFieldsLookup(result);
                if (response == null)
                    return;

                if (response.Status.IsError == true)
                {
                    if (response.Status.Severity == ErrorSeverity.Fatal)
                    {
						LOGGER.Error("FieldLookUpCallback Callback Fatal Error:{0}", response.Status.Description);
						SwitchToLocalCache();
                    }
                    else if (response.Status.Severity == ErrorSeverity.Warning)
                    {
						LOGGER.Warn("FieldLookUpCallback Callback Warning Error:{0}", response.Status.Description);
                        SetNotFoundDisplay(false);
                    }
                }

                // When several lookups come back, each rewrites the description box, and the last
                // one stays.
                if (response.ResponseItems != null)
                {
                    var fields = new List<IField>();
                    foreach (ResponseItem fieldInfo in response.ResponseItems)
                    {
                        if (fieldInfo.Item is FieldLookupResponse)
                        {
                            IField field = ProcessFieldLookupResponse((FieldLookupResponse)fieldInfo.Item);
                            if (field != null)
                                fields.Add(field);
                        }
                    }
                    if (fields.Count > 0)
                        UpdateFieldInfo(fields.ToArray());
                }
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("FieldLookUpCallback Exception", e);
                SwitchToLocalCache();
            }
        }



        /// <summary>
        /// Adds one level of results to the tree. Categories get a placeholder child so they can be
        /// expanded, and fields become leaves. Inputs are enabled again after the try, even when an
        /// exception was caught. A null response returns from inside the try, so that step is
        /// skipped and the inputs stay disabled.
        /// </summary>
        private void CategorySearchCallback(IAsyncResult result)
        {
            // Callback from separate thread, switch to UI Thread
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IAsyncResult>(CategorySearchCallback), new Object[] {result});
                return;
            }

            try
            {
                  FieldsServiceDesktopResponse response 
                    = _desktopProxy.EndCategorySearch(result);
                if (response == null)
                    return;

                if (response.Status.IsError == true)
                {
                    if (response.Status.Severity == ErrorSeverity.Fatal)
                    {
						LOGGER.Error("CategorySearch Callback Fatal Error:{0}", response.Status.Description);
						SwitchToLocalCache();
                    }
                    else if (response.Status.Severity == ErrorSeverity.Warning)
                    {
						LOGGER.Warn("CategorySearch Callback Warning Error:{0}", response.Status.Description);
                        SetNotFoundDisplay(true);
                    }
                }

                if (response.ResponseItems != null)
                {
                    // Only a root search clears the tree. An expansion appends under
                    // CurrentRootNode and keeps the rest.
                    if (_searchState.CurrentRootNode == null)// if we aren't at root, don't clear the tree
                        _categorizedFieldsTree.Nodes.Clear();
                    
                    foreach (ResponseItem catInfoItem in response.ResponseItems)
                    {
                        if (catInfoItem.Item is Talrotro.Api.FieldsProxy.CategorySearchResponse)
                        {
                            Talrotro.Api.FieldsProxy.CategorySearchResponse catSearchResp 
                                = (Talrotro.Api.FieldsProxy.CategorySearchResponse)catInfoItem.Item;
                            if (catSearchResp.categoryValue.Item is Talrotro.Api.FieldsProxy.CategoryResponseInfo)
                            {
                                ProcessCategoryResponse((Talrotro.Api.FieldsProxy.CategoryResponseInfo)catSearchResp.categoryValue.Item);
                            }
                            else if (catSearchResp.categoryValue.Item is Talrotro.Api.FieldsProxy.FieldIdentity)
                            {
                                ProcessFieldIdentityResponse((Talrotro.Api.FieldsProxy.FieldIdentity)catSearchResp.categoryValue.Item);
                            }
                        }
                    }

                        // Enables Add All if the selected node now has field children.
                        EnableAddAll(_categorizedFieldsTree.SelectedNode);
                }
                else
                {
                       SetNotFoundDisplay(true);                        
                }
            }

            catch (Exception e)
            {
                LOGGER.ErrorException("CategorySearchCallback Exception", e);
                SwitchToLocalCache();
            }

            SetLoadingFields(false);
            _searchText.Focus();
        }

        private string GetCalcrtId(string mnemonic)
        {
            TreeNode [] node = _categorizedFieldsTree.Nodes.Find(mnemonic, true);
            if (node != null && node.Length > 0 && node[0].Tag is FieldIdentity)
            {
                return ((FieldIdentity)node[0].Tag).Id;
            }
            return null;
        }

        /// <summary>
        /// Appends a page of field results to the list and works out whether another page may
        /// exist. A caught exception switches to local-cache mode.
        /// </summary>
        private void FieldSearchCallback(IAsyncResult result)
        {
            // Callback from separate thread, switch to UI Thread
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IAsyncResult>(FieldSearchCallback), new Object[] {result});
                return;
            }   

            try
            {
                FieldsServiceDesktopResponse response 
                                = _desktopProxy.EndFieldsSearch(result);
                if (response == null)
                    return;

                if (response.Status.IsError == true)
                {
                    if (response.Status.Severity == ErrorSeverity.Fatal)
                    {
						LOGGER.Error("FieldSearchCallback Fatal Error:{0}", response.Status.Description);
						SwitchToLocalCache();
                        return;
                    }
                    else if (response.Status.Severity == ErrorSeverity.Warning)
                    {
						LOGGER.Warn("FieldSearchCallback Warining Error:{0}", response.Status.Description);
                        SetNotFoundDisplay(false);
                        SetLoadingFields(false);
                        _dataPullInitiated = false;
                        return;
                    }
                }

                if (response.ResponseItems != null)
                {
                    // Returns number of fields found
                    _fieldSearchListOffset += fieldSearchResultList1.AddResults(response);
                    // add calcrt mapping to cache for reverse lookups
                    // when charts ask for calcrt_ids for display, we quickly
                    // and efficiently resolve them locally
                    if(IsChartPath())
                    {
                        foreach (ResponseItem catInfoItem in response.ResponseItems)
                        {
                            FieldsSearchResponse resItem
                                = (catInfoItem.Item as FieldsSearchResponse);
                            if(resItem != null)
                                CalcrtCache.Instance.Cache[resItem.FieldInfo.Identity.Mnemonic]
                                                               = resItem.FieldInfo.Identity.Id;
                        }
                    }                   

                    // A full window means more pages may follow. Example: 20 items leaves the flag
                    // true and NeedMoreData can pull offset 20; 13 items sets it false.
                    _hasMoreData = (response.ResponseItems.Length == FIELD_SEARCH_LIST_WINDOW_SIZE);
                }
                else if(_hasMoreData) // might have gotten to end of data, treat it as if we don't have more data
                {
                    _hasMoreData = false;
                }
                else if (_fieldSearchListOffset == 0)
                    SetNotFoundDisplay(false);
            }

            catch (Exception e)
            {
                LOGGER.ErrorException("FieldSearchCallback Exception", e);
                SwitchToLocalCache();
            }
            
            // Loading is cleared and the pull flag reset even after a caught exception, so
            // NeedMoreData can start another page. A Warning does the same before it returns; the
            // early returns on Fatal or a null response skip this.
            SetLoadingFields(false);
            _dataPullInitiated = false;
        }

        /// <summary>
        /// The category node carries its CategoryResponseInfo in Tag, and a child whose Tag is a
        /// string. That string tag is how AfterExpand recognises a level not yet loaded. The node
        /// is added under CurrentRootNode, or at the top level when that is null.
        /// </summary>
        private void ProcessCategoryResponse(CategoryResponseInfo catResp)
        {
            _categoriesKey++;
            TreeNode catTreeNode = new TreeNode(catResp.Definition);
            catTreeNode.Name = _categoriesKey.ToString();
            catTreeNode.Tag = catResp;
            TreeNode dummyTreeNode = new TreeNode();
            dummyTreeNode.Tag = "DummyExpansionNode";
            catTreeNode.Nodes.Add(dummyTreeNode);
            TreeNodeCollection appendCollection;
            if (_searchState.CurrentRootNode == null)
            {
                appendCollection = _categorizedFieldsTree.Nodes;                
            }
            else
            {
                appendCollection = _searchState.CurrentRootNode.Nodes;
            } 
            try
            {
                appendCollection.Add(catTreeNode);
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("ProcessCategoryResponse, error adding tree node", e);
            }
        }

        /// <summary>
        /// On a chart path, the mnemonic-to-id pair is cached before the mnemonic is changed. Under
        /// a node whose text starts with "Custom Fields", the mnemonic is prefixed with '!'. The
        /// change is made on the response object itself, so the node text and later
        /// FieldIdentityField both see it.
        /// </summary>
        private void ProcessFieldIdentityResponse(FieldIdentity FieldIdentityResp)
        {
            if (IsChartPath())
            {
                CalcrtCache.Instance.Cache[FieldIdentityResp.Mnemonic] = FieldIdentityResp.Id;
            }
            if (_searchState.CurrentRootNode != null
                && _searchState.CurrentRootNode.Text.StartsWith("Custom Fields"))
                FieldIdentityResp.Mnemonic = '!' + FieldIdentityResp.Mnemonic;

            _categoriesKey++;
            TreeNode catTreeNode = new TreeNode(FieldIdentityResp.Definition + "   [" + FieldIdentityResp.Mnemonic + "]");
            catTreeNode.Name = _categoriesKey.ToString();
            catTreeNode.Tag = FieldIdentityResp;
            TreeNodeCollection appendCollection;
            if (_searchState.CurrentRootNode == null)
            {
                appendCollection = _categorizedFieldsTree.Nodes;                
            }
            else
            {
                appendCollection = _searchState.CurrentRootNode.Nodes;
            }
            try
            {
                appendCollection.Add(catTreeNode);
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("Field ProcessFieldIdentityResponse, error adding tree node", e);
            }
        }

        /// <summary>
        /// Writes a first line describing the field's data type, followed by the extended
        /// description with each \n turned into Environment.NewLine. In tool mode a field that is
        /// both gets "Available as Historical or Real-Time field". On the History path it gets
        /// "Historical field (also available as Real-Time field)". On other wizard paths a non-bulk
        /// field gets no first line, and bulk data always gets "Data Set field".
        /// </summary>
        private void SetExtendedDescriptionText(IField fld)
        {
            string sDFDescription = string.Empty;
			if (fld == null)
				return;

			if (fld.IsBulkData == false)
			{
                if (_fieldsSearchToolMode)
                {
                    // For FST
                    if (fld.IsHistorical)
                        sDFDescription = "Historical";

                    if (fld.IsRealTime)
                    {
                        if (sDFDescription != string.Empty)
                            sDFDescription += " or ";

                        sDFDescription += "Real-Time";
                    }

                    if (sDFDescription != string.Empty)
                        sDFDescription = String.Format("Available as {0} field", sDFDescription);
                }
                else
                {
                    // For the wizard
                    if (GetWizardPath() == WIZARD_PATH.History)
                    {
                        if (fld.IsHistorical)
                            sDFDescription = "Historical field";

                        if (fld.IsRealTime)
                        {
                            if (sDFDescription != string.Empty)
                                sDFDescription += " (also available as Real-Time field)";
                            else
                                sDFDescription = "Also available as Real-Time field";
                        }
                    }
                    else if (GetWizardPath() == WIZARD_PATH.MostRecent)
                    {
                        if (fld.IsRealTime)
                            sDFDescription = "Real-Time field";

                        if (fld.IsHistorical)
                        {
                            if (sDFDescription != string.Empty)
                                sDFDescription += " (also available as Historical field)";
                            else
                                sDFDescription = "Also available as Historical field";
                        }
                    }
                }
			}
			else
				sDFDescription += "Data Set field";

            if (sDFDescription != string.Empty)
                sDFDescription += Environment.NewLine;

            _extendedDescriptionText.Text = sDFDescription + fld.ExtendedDescription.Replace("\n", Environment.NewLine);
        }
		/// <summary>
		/// Returns null when the lookup has no extended description. SetExtendedDescriptionText
		/// then returns early, so the box keeps its earlier text.
		/// </summary>
		private IField ProcessFieldLookupResponse(Talrotro.Api.FieldsProxy.FieldLookupResponse flrsp)
        {
			IField fld = null;
                if (flrsp.FieldInfo.ExtendedDescription != null)
                {
                    fld = new FieldInfoField(flrsp.FieldInfo);
                }
            
            SetExtendedDescriptionText(fld);
            return fld;
        }

        /// <summary>
        /// Resets both views. The tree gets the padded loading node keyed KEY_STATUS_LOADING, and
        /// the list optionally shows a hint. The search text is cleared too, so callers that want
        /// to keep it save it and set it back.
        /// </summary>
        private void ClearSearchControls(bool withInfoMessage)
        {
            fieldSearchResultList1.ClearResults();
				if (withInfoMessage)
					fieldSearchResultList1.SetInfoMessage(Resources.MsgRunSearchForResults);

            _categorizedFieldsTree.Nodes.Clear();
            _categorizedFieldsTree.Nodes.Add(KEY_STATUS_LOADING, "                         " + Resources.StatusLoading);
            _extendedDescriptionText.Text = string.Empty;
            _searchText.Clear();
        }

        /// <summary>
        /// Marshals to the UI thread, then turns the inputs off while loading and back on after.
        /// The market button stays off in BEst mode or when disabled by the host. In local-cache
        /// mode the search inputs stay off. The search button ends disabled in every case; typing
        /// or a filter change turns it on again.
        /// </summary>
        private void SetLoadingFields(bool bLoading)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(SetLoadingFields), new Object[] {bLoading});
                return;
            }

            _searchText.Enabled = !(bLoading);
            _resetButton.Enabled = !(bLoading);
            _marketDropDownButton.Enabled = !(bLoading);
            if (isBestCall || _disableMarketDropDownButton)
                _marketDropDownButton.Enabled = false;

                _addButton.Enabled = !(bLoading);
                _moreDetailsButton.Enabled = !(bLoading);

                if (!bLoading)
                {
                    lock (_switchLocalCacheLock)
                    {
                        if (switchedToLocalCache == true)
                        {
                            _searchButton.Enabled = false;
                            _searchText.Enabled = false;
                            comboBoxSecurity.Enabled = false;
                        }
                    }
                }

			_searchButton.Enabled = false;
		}

        /// <summary>
        /// Repaints the market button and lets the user run the search with the new filters.
        /// </summary>
        private void OnSearchFilterUpdated()
        {
            _marketDropDownButton.Update();
            _searchButton.Enabled = true;
        }

        /// <summary>
        /// Only a field leaf can be added. A category node or the loading node does nothing.
        /// </summary>
        private void AddCategorizedListItemToSelected(TreeNode oNode)
        {
            if (oNode != null && oNode.Tag is Talrotro.Api.FieldsProxy.FieldIdentity)
            {
                NotifyAddFields(new FieldIdentityField((Talrotro.Api.FieldsProxy.FieldIdentity)oNode.Tag));
            }
        }

        private void AddListItemsToSelected()
        {
            NotifyAddFields(fieldSearchResultList1.SelectedFields);
        }

        /// <summary>
        /// Raises AddFields only when the host has subscribed.
        /// </summary>
        private void NotifyAddFields(params IField[] fields)
        {
            if (AddFields != null)
                AddFields(fields);
        }

        public event AddFieldsHandler AddFields;
        public event RemoveFavoriteHandler RemoveFavorite;
        public event UpdateFieldInfoHandler UpdateFieldInfo;

        /// <summary>
        /// With empty text, shows the category tab and reloads the tree from the root. With text,
        /// switches to the list tab if needed, clears the views while keeping the text, and runs
        /// both a field search and a filtered category search. Putting the text back fires
        /// TextChanged, which enables the button, so it is disabled again at the end.
        /// </summary>
        private void _searchButton_Click(object sender, EventArgs e)
        {
            if (_searchText.Text.Length == 0)
            {
                ClearSearchControls(true);
                this.tabControlSearchResult.SelectTab(tabPageCategory);
                DoCategorySearch(true);
            }
            else if (tabControlSearchResult.SelectedTab == tabPageList)
            {

                string oldSearchString = _searchText.Text;
                this.ClearSearchControls(false);

                _searchText.Text = oldSearchString;

                DoFieldSearch(true);
                DoCategorySearch(true);
            }
			else
			{
                this.tabControlSearchResult.SelectTab(tabPageList);

                string oldSearchString = _searchText.Text;
                this.ClearSearchControls(false);

                _searchText.Text = oldSearchString;

                DoFieldSearch(true);
                DoCategorySearch(true);
			}

            _searchButton.Enabled = false;
		}

        /// <summary>
        /// Draws two captions split by a bar. Example: a width of 105 gives halves of 50, the
        /// asset-class caption in 0 to 50, "|" in 50 to 55, and the field-type caption in 55 to 95,
        /// since the second half is narrowed by 10.
        /// </summary>
        private void _marketDropDownButton_Paint(object sender, PaintEventArgs e)
        {

        
            int iTotalWidth = _marketDropDownButton.ClientSize.Width;
            int iMiddleWidth = 5;
            int iButtonWidth = (iTotalWidth - iMiddleWidth) / 2;

            Rectangle rect = _marketDropDownButton.ClientRectangle;
            rect.Width = iButtonWidth;

            Graphics gp = e.Graphics;
            Font f = this.Font;
            TextRenderer.DrawText(gp, _rAssetClass, f, rect, _marketDropDownButton.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

            rect.X += iButtonWidth;
            rect.Width = iMiddleWidth;
            TextRenderer.DrawText(gp, "|", f, rect, _marketDropDownButton.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            rect.X += iMiddleWidth;
            rect.Width = iButtonWidth - 10;
            TextRenderer.DrawText(gp, _rFieldType, f, rect, _marketDropDownButton.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        private void _multiYellowKeyPicker_MarketSectorsUpdated(object sender, EventArgs a)
        {
             OnSearchFilterUpdated();
        }

		private void _multiYellowKeyPicker_FieldTypeUpdated(object sender, EventArgs a)
		{
			OnSearchFilterUpdated();
		}

        private void _searchText_TextChanged(object sender, EventArgs e)
        {
            _searchButton.Enabled = true;
        }

        private void _searchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter searches only while the button is enabled, so pressing Enter again with
            // unchanged text does nothing.
            if (e.KeyCode == Keys.Return && this._searchButton.Enabled)
                _searchButton_Click(sender, null);
        }

        /// <summary>
        /// Pulls the next page only when the last page was full and no page request is pending.
        /// </summary>
        private void fieldSearchResultList1_NeedMoreData()
        {
            if (_hasMoreData == true && _dataPullInitiated == false)
                DoFieldSearch(false);
        }

        private void _moreDetailsButton_CheckedChanged(object sender, EventArgs e)
        {
            fieldSearchResultList1.ShowMoreDetails = _moreDetailsButton.Checked;
        }

        /// <summary>
        /// Index 1 is the list tab and index 2 the favorites tab; everything else goes to the final
        /// branch, including the category tab at 0. The security selector is enabled only on the
        /// list tab and never in local-cache mode. The favorites tab shows the remove button and
        /// starts the first favorites load.
        /// </summary>
        private void tabControlSearchResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControlSearchResult.SelectedIndex == 1)
            {
                _addAllButton.Enabled = false;
                _addButton.Enabled = (fieldSearchResultList1.SelectedFields != null && fieldSearchResultList1.SelectedFields.GetLength(0) > 0);

                if (switchedToLocalCache != true)
                    comboBoxSecurity.Enabled = true;
            }
            else if (tabControlSearchResult.SelectedIndex == 2)
                FavoritesTreeViewAddButtonEnabledLogic();
            else if (tabControlSearchResult.SelectedIndex == 3)
                _addAllButton.Enabled = false;
            else
                EnableAddAll(_categorizedFieldsTree.SelectedNode);

            if (tabControlSearchResult.SelectedIndex != 1)
                comboBoxSecurity.Enabled = false;
   
            if (tabControlSearchResult.SelectedIndex == 2)
            {
                buttonRemove.Visible = true;
                if (treeViewFavorites.SelectedNode != null)
                    buttonRemove.Enabled = true;
                else
                    buttonRemove.Enabled = false;
                PopulateFavoriteFields();
            }
            else
            {
                buttonRemove.Visible = false;
            }

            if (tabControlSearchResult.SelectedIndex == 3)
                _marketDropDownButton.Enabled = false;
            else
                // A load leaves the reset button off, and the market button stays off with it.
                _marketDropDownButton.Enabled = _resetButton.Enabled && !(isBestCall || _disableMarketDropDownButton);
        }

        private void fieldSearchResultList1_SelectedResult(IField field)
        {
            SetExtendedDescriptionText(field);
        }

        /// <summary>
        /// Add All is turned off first because EnableAddAll can only turn it on. A field leaf
        /// starts a lookup, so its details fill the description box.
        /// </summary>
        private void _categorizedFieldsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _addAllButton.Enabled = false;

            if (e.Node.Tag is CategoryResponseInfo)
            {
                _extendedDescriptionText.Text = string.Empty;
                EnableAddAll(e.Node);
            }
            else if (e.Node.Tag is FieldIdentity)
            {
                _extendedDescriptionText.Text = string.Empty;
                DoFieldLookUp(ItemChoiceType.calcrtId, ((Talrotro.Api.FieldsProxy.FieldIdentity)(e.Node.Tag)).Id);
            }
        }

        /// <summary>
        /// Enables the button only when the node's first child is a field. An unexpanded category,
        /// whose first child is the placeholder, does not qualify.
        /// </summary>
        private void EnableAddAll(TreeNode node)
        {
            if (node != null
                && node.Nodes.Count > 0
                && node.Nodes[0].Tag is Talrotro.Api.FieldsProxy.FieldIdentity)
                _addAllButton.Enabled = true;
        }

        /// <summary>
        /// Points the search state at the expanded node so the results attach under it. A request
        /// is sent only when the placeholder is still there or the node has no children; it is
        /// removed first. A node already loaded is not fetched again, but its state is still
        /// recorded.
        /// </summary>
        private void _categorizedFieldsTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            _categorizedFieldsTree.BeginUpdate();
            TreeNode oNode = e.Node;
            if (oNode != null && oNode.Tag is CategoryResponseInfo)
            {
                _searchState.CurrentCategory = ((CategoryResponseInfo)(oNode.Tag)).Id;
                _searchState.CurrentRootNode = oNode;
                if (oNode.Nodes.Count > 0)
                {
                    if (oNode.Nodes[0].Tag is String)//get the dummy node off the node and go get the rest of the nodes
                    {
                        oNode.Nodes.RemoveAt(0);
                        DoCategorySearch(false);
                    }
                }
                else
                {
                    _extendedDescriptionText.Text = string.Empty;
                    DoCategorySearch(false);
                }
            }
            _categorizedFieldsTree.EndUpdate();
        }

        /// <summary>
        /// When the tree has a single root category, loads its children as an expansion would, but
        /// without expanding the node on screen.
        /// </summary>
        private void ExpandCategoriesFieldSearchIfOnlyOneCategoryReturns()
        {
            if (_categorizedFieldsTree.Nodes.Count == 1)
            {
                _categorizedFieldsTree.BeginUpdate();
                TreeNode oNode = _categorizedFieldsTree.Nodes[0];
                if (oNode != null && oNode.Tag is CategoryResponseInfo)
                {
                    _searchState.CurrentCategory = ((CategoryResponseInfo)(oNode.Tag)).Id;
                    _searchState.CurrentRootNode = oNode;
                    if (oNode.Nodes.Count > 0)
                    {
                        if (oNode.Nodes[0].Tag is String)//get the dummy node off the node and go get the rest of the nodes
                        {
                            oNode.Nodes.RemoveAt(0);
                            DoCategorySearch(false);
                        }
                    }
                    else
                    {
                        _extendedDescriptionText.Text = string.Empty;
                        DoCategorySearch(false);
                    }
                }

                _categorizedFieldsTree.EndUpdate();
            }
        }

        private void _categorizedFieldsTree_MouseDown(object sender, MouseEventArgs e)
        {
            _currentMouseLocation.X = e.X;
            _currentMouseLocation.Y = e.Y;
        }

        /// <summary>
        /// Clears the text and the picker filters. Running the search with empty text then reloads
        /// the category tree from the root.
        /// </summary>
        private void _resetButton_Click(object sender, EventArgs e)
        {
            _searchText.Clear();
            _multiYellowKeyPicker.ResetFilters();
            this._searchButton_Click(sender, e);
        }

        /// <summary>
        /// Uses the point recorded on the last MouseDown to find the node that was double-clicked.
        /// Only a field leaf is passed to the host.
        /// </summary>
        private void _categorizedFieldsTree_DoubleClick(object sender, EventArgs e)
        {
            _extendedDescriptionText.Text = string.Empty;
            TreeNode TheNode = _categorizedFieldsTree.GetNodeAt(_currentMouseLocation);
            if (TheNode != null && TheNode.Tag is FieldIdentity)
            {
                NotifyAddFields(new FieldIdentityField((FieldIdentity)TheNode.Tag));
            }
        }

        /// <summary>
        /// Adds from whichever tab is showing: the selected list rows, the selected tree field, or
        /// the selected favorite field.
        /// </summary>
        private void _addButton_Click(object sender, EventArgs e)
        {
            if (tabControlSearchResult.SelectedTab == tabPageList)
                AddListItemsToSelected();
            else if (tabControlSearchResult.SelectedTab == tabPageCategory)
                AddCategorizedListItemToSelected(_categorizedFieldsTree.SelectedNode);
            else if (tabControlSearchResult.SelectedTab == tabPageFavorites)
                AddFavoriteFieldToSelected();
        }

        private void AddFavoriteFieldToSelected()
        {
            TreeNode oNode = treeViewFavorites.SelectedNode;
            if (oNode != null && oNode.Tag is FieldInfo)
            {
                NotifyAddFields(new FavoriteFieldInfoField((FieldInfo)oNode.Tag));
            }
        }

        private void fieldSearchResultList1_DoubleClickResult(object sender, EventArgs e)
        {
            AddListItemsToSelected();
        }

        /// <summary>
        /// Makes the host's top-level window topmost only while the popup opens, then drops it
        /// back. When the click that closed the popup landed on this button, the popup is not
        /// reopened; the flag is cleared after every click so the next one opens it.
        /// </summary>
        private void _marketDropDownButton_Click(object sender, EventArgs e)
        {
            if (!isInsideMarketDropDownButton)
            {
                Control topParent = GetTopParent(this);
                SetWindowPos(topParent.Handle.ToInt32(), HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
                _popup.Show(_marketDropDownButton);
                SetWindowPos(topParent.Handle.ToInt32(), HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
            }
            isInsideMarketDropDownButton = false;
        }

		/// <summary>
		/// Climbs Parent links until a control with no parent is found.
		/// </summary>
		private static Control GetTopParent(Control ctl)
		{ 
			if (ctl.Parent == null)
				return ctl;
			else
				return GetTopParent(ctl.Parent);
		}

       
        /// <summary>
        /// On the favorites tab, a selected category adds all its child fields. Otherwise the
        /// children of the selected category-tree node that are fields are added, and subcategories
        /// are skipped. Nothing is raised when no field was found.
        /// </summary>
        private void _addAllButton_Click(object sender, EventArgs e)
        {
            List<IField> fields = new List<IField> ();

            if (tabControlSearchResult.SelectedTab == tabPageFavorites)
            {
                TreeNode oNode = treeViewFavorites.SelectedNode;
                if (oNode.Tag is string && (string)oNode.Tag == "Category")
                {
                    foreach (TreeNode node in oNode.Nodes)
                        fields.Add(new FavoriteFieldInfoField(node.Tag as FieldInfo));
                }
            }
            else
            {
                foreach (TreeNode node in _categorizedFieldsTree.SelectedNode.Nodes)
                {
                    if (node.Tag is FieldIdentity)
                    {
                        fields.Add(new FieldIdentityField(node.Tag as FieldIdentity));
                    }
                }
            }
            if (fields.Count > 0)
                NotifyAddFields(fields.ToArray());
            fields.Clear();
        }

        /// <summary>
        /// Records whether the cursor was over the market button when the popup closed. The Click
        /// handler reads this to avoid reopening the popup.
        /// </summary>
        void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            Point pt = Cursor.Position;
            isInsideMarketDropDownButton = RectangleToScreen(_marketDropDownButton.Bounds).Contains(pt);
        }
        void treeViewFavorites_AfterSelect(object sender, TreeViewEventArgs e)
        {
            FavoritesTreeViewAddButtonEnabledLogic();
        }

        /// <summary>
        /// A selected favorite field enables Add, disables Add All and looks up the field by its
        /// calcrt id for the description. A selected category does the reverse. Any selection
        /// enables Remove.
        /// </summary>
        void FavoritesTreeViewAddButtonEnabledLogic()
        {
            TreeNode oNode = treeViewFavorites.SelectedNode;

            if (oNode != null)
            {
                _extendedDescriptionText.Text = string.Empty;
                if (oNode.Tag is FieldInfo)
                {
                    _addButton.Enabled = true;
                    _addAllButton.Enabled = false;
                    DoFieldLookUp(ItemChoiceType.calcrtId, ((FieldInfo)(oNode.Tag)).calcrtId);
                }
                else
                {
                    _addButton.Enabled = false;
                    _addAllButton.Enabled = true;
                }
                buttonRemove.Enabled = true;
            }
            else
                buttonRemove.Visible = true;

        }

        private void treeViewFavorites_DoubleClick(object sender, EventArgs e)
        {
            AddFavoriteFieldToSelected();
        }

        /// <summary>
        /// A category node asks the host to remove the whole list. A field node sends its parent's
        /// category name and its own Name, which is the mnemonic.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            TreeNode oNode = treeViewFavorites.SelectedNode;
            if (oNode.Tag is string && (string)oNode.Tag == "Category")
                RemoveFavorite(oNode.Text, null);
            else
                RemoveFavorite(oNode.Parent.Text, oNode.Name);
        }

        /// <summary>
        /// Builds the BEst filter: three property filters, each requiring a property to have the
        /// given value, joined with AND.
        /// </summary>
        private FilterGroup GetPropertyFilter()
        {
            FilterGroup group = new FilterGroup();
            group.logicalOperator = LogicalOperator.AND;
            group.logicalOperatorSpecified = true;
            group.filters = new PropertyFilter[3];
            PropertyFilter PF1 = new PropertyFilter();
            PF1.hasValue = true;
            PF1.propertyValue = new PropertyValue();
            PF1.propertyValue.id = "fcat";
            PF1.propertyValue.value = "464";
            PropertyFilter PF2 = new PropertyFilter();
            PF2.hasValue = true;
            PF2.propertyValue = new PropertyValue();
            PF2.propertyValue.id = "fieldhistory";
            PF2.propertyValue.value = "true";
            PropertyFilter PF3 = new PropertyFilter();
            PF3.hasValue = true;
            PF3.propertyValue = new PropertyValue();
            PF3.propertyValue.id = "rvcategory";
            PF3.propertyValue.value = "458";
            group.filters[0] = PF1;
            group.filters[1] = PF2;
            group.filters[2] = PF3;
            return group;
        }

        /// <summary>
        /// Reruns the search as the search button would. With the search box empty, this reloads
        /// the category tree from the root.
        /// </summary>
        private void comboBoxSecurity_SelectedIndexChanged(object sender, EventArgs e)
        {
            _searchButton_Click(null, null);
        }





    }
}
