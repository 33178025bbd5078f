namespace Talrotro.OfficeTools.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.Api.Metadata;

    /// <summary>
    /// The scenarios to pick from and the fields of the picked one. Fields not yet described by
    /// the fields service come back as MnemonicOnlyField while a lookup runs; its answer raises
    /// UpdatedFieldListAvailable (or, for overrides, the update model's event) on a worker thread.
    /// </summary>
    public class ScenarioSelectionModel
    {
        public delegate void UpdatedFieldListAvailableHandler();

        public event UpdatedFieldListAvailableHandler UpdatedFieldListAvailable;

        private readonly IFieldsServiceProxy _proxy = FieldServiceProxyFactory.GetFieldsServiceProxy();
        private readonly object _lock = new object();

        /// <summary>
        /// Each mnemonic looked up so far, with its field, or null when the service does not know it.
        /// </summary>
        private readonly Dictionary<string, IField> _lookedUp = new Dictionary<string, IField>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The mnemonics of the field list last asked for; null once it is cleared.
        /// </summary>
        private string[] _currentFieldList;

        public ScenarioSelectionModel(ScenariosType scenarios)
        {
            AvailableScenarios = scenarios;
        }

        public ScenariosType AvailableScenarios { get; }

        /// <summary>
        /// The reactive fields of the scenario at the tree path (category index first), of its bid
        /// or ask side when isBid is set.
        /// </summary>
        public IField[] GetFieldList(bool? isBid, List<int> indices)
        {
            object[] items = AvailableScenarios.MarketSectorCategory[indices[0]].FunctionScenario[indices[1]].Items;
            for (int i = 2; i < indices.Count; i++)
                items = ((FunctionScenarioType)items[indices[i]]).Items;

            IEnumerable<ReactiveFieldType> reactives = items.OfType<ReactiveFieldType>();
            if (isBid.HasValue)
            {
                var bidAsk = (BidAskScenarioType)items[0];
                reactives = (isBid.Value ? bidAsk.Bid : bidAsk.Ask) ?? new ReactiveFieldType[0];
            }
            string[] mnemonics = reactives.Select(reactive => reactive.Mnemonic).ToArray();
            lock (_lock)
                _currentFieldList = mnemonics;
            return Resolve(mnemonics, true, () =>
            {
                lock (_lock)
                {
                    if (_currentFieldList != mnemonics)
                        return;
                }
                UpdatedFieldListAvailable?.Invoke();
            });
        }

        /// <summary>
        /// The override fields of the given mnemonics; when they still need a lookup, its answer
        /// comes through the update model.
        /// </summary>
        /// <param name="removeUnknown">Leave out the overrides the fields service does not know.</param>
        public IField[] GetFilteredOverrides(string[] mnemonics, OverrideListUpdateModel updateModel, bool removeUnknown)
        {
            string id = string.Join(",", mnemonics);
            updateModel.Requested(id);
            return Resolve(mnemonics, removeUnknown, () => updateModel.Answered(id, Resolve(mnemonics, removeUnknown, null)));
        }

        /// <summary>
        /// Forgets the field list last asked for, so that a late lookup answer raises nothing.
        /// </summary>
        public void ClearFieldList()
        {
            lock (_lock)
                _currentFieldList = null;
        }

        public void CleanUp()
        {
            _proxy.Dispose();
        }

        /// <summary>
        /// The looked-up fields of the mnemonics when all are known; otherwise MnemonicOnlyFields,
        /// and a lookup of the others whose answer calls answered.
        /// </summary>
        private IField[] Resolve(string[] mnemonics, bool removeUnknown, Action answered)
        {
            string[] missing;
            lock (_lock)
            {
                missing = mnemonics.Where(mnemonic => !_lookedUp.ContainsKey(mnemonic)).ToArray();
                if (missing.Length == 0)
                {
                    return mnemonics.Select(mnemonic => _lookedUp[mnemonic] ?? (removeUnknown ? null : new MnemonicOnlyField(mnemonic)))
                        .Where(field => field != null).ToArray();
                }
            }

            var spec = new FieldLookupSpecification
            {
                LanguageSpecified = true,
                Language = BuildInfoResources.LanguageId,
                LookupIds = missing.Select(mnemonic => new FieldLookupIdentifier { Item = mnemonic, ItemElementName = ItemChoiceType.MNEMONIC }).ToArray()
            };
            _proxy.BeginFieldsLookup(spec, result =>
            {
                FieldsServiceDesktopResponse response = _proxy.EndFieldsLookup(result);
                lock (_lock)
                {
                    foreach (string mnemonic in missing)
                        _lookedUp[mnemonic] = null;
                    foreach (ResponseItem item in response.ResponseItems ?? new ResponseItem[0])
                    {
                        var lookup = item.Item as FieldLookupResponse;
                        if (lookup != null)
                            _lookedUp[lookup.FieldInfo.Identity.Mnemonic] = new FieldInfoField(lookup.FieldInfo);
                    }
                }
                answered?.Invoke();
            }, null);
            return mnemonics.Select(mnemonic => (IField)new MnemonicOnlyField(mnemonic)).ToArray();
        }
    }

    /// <summary>
    /// Hands on the answers to override requests; only the answer to the latest request counts.
    /// </summary>
    public class OverrideListUpdateModel
    {
        public delegate void UpdateOverrideListAvailableHandler(string id, IField[] overrides);

        public event UpdateOverrideListAvailableHandler UpdateOverrideListAvailable;

        private readonly object _lock = new object();
        private string _latestId;
        private string _answerId;
        private IField[] _answer;

        /// <param name="model">Not kept: each override request names the update model that answers it.</param>
        public OverrideListUpdateModel(ScenarioSelectionModel model)
        {
        }

        /// <summary>
        /// The id of the latest override request when these overrides answer it; null otherwise.
        /// </summary>
        public string GetOverrideRequestId(IField[] overrides)
        {
            lock (_lock)
                return ReferenceEquals(overrides, _answer) && _answerId == _latestId ? _answerId : null;
        }

        internal void Requested(string id)
        {
            lock (_lock)
                _latestId = id;
        }

        internal void Answered(string id, IField[] overrides)
        {
            lock (_lock)
            {
                _answerId = id;
                _answer = overrides;
            }
            UpdateOverrideListAvailable?.Invoke(id, overrides);
        }
    }
}
