/*
 * Stand-in for the metadata library (Talrotro.Api.Metadata): the standard asset classes (yellow
 * keys), the pricing scenarios with their reactive fields and overrides as the scenario schema
 * describes them, a small sample set of scenarios (SampleScenarios.xml, embedded), and the
 * override metadata read from them.
 */
namespace Talrotro.Api.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public enum YellowKey { Govt, Corp, Mtge, M_Mkt, Muni, Pfd, Equity, Comdty, Index, Curncy, Alpha }

    public static class YellowKeyListAdapter
    {
        public static readonly YellowKey[] AllStandard = (YellowKey[])Enum.GetValues(typeof(YellowKey));

        /// <summary>
        /// The asset-class labels as users know them, e.g. "M-Mkt" for M_Mkt.
        /// </summary>
        public static string[] ToStringArray(YellowKey[] yellowKeys)
        {
            return Array.ConvertAll(yellowKeys, key => key.ToString().Replace('_', '-'));
        }
    }

    [XmlRoot("Scenarios")]
    public class ScenariosType
    {
        [XmlElement("MarketSectorCategory")]
        public MarketSectorCategoryType[] MarketSectorCategory { get; set; }
    }

    public class MarketSectorCategoryType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("FunctionScenario")]
        public FunctionScenarioType[] FunctionScenario { get; set; }
    }

    /// <summary>
    /// A scenario of a host function: its Items are nested scenarios, one bid/ask pair, or its
    /// reactive fields.
    /// </summary>
    public class FunctionScenarioType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Function { get; set; }

        [XmlElement("FunctionScenario", typeof(FunctionScenarioType))]
        [XmlElement("BidAsk", typeof(BidAskScenarioType))]
        [XmlElement("Reactive", typeof(ReactiveFieldType))]
        public object[] Items { get; set; }
    }

    public class BidAskScenarioType
    {
        [XmlElement("Bid")]
        public ReactiveFieldType[] Bid { get; set; }

        [XmlElement("Ask")]
        public ReactiveFieldType[] Ask { get; set; }
    }

    /// <summary>
    /// A field whose value reacts to the overrides listed with it.
    /// </summary>
    public class ReactiveFieldType
    {
        [XmlAttribute]
        public string Mnemonic { get; set; }

        [XmlElement("Override")]
        public string[] Override { get; set; }
    }

    public static class ScenariosSerializer
    {
        private static ScenariosType _sampleScenarios;

        public static ScenariosType SampleScenarios
        {
            get
            {
                if (_sampleScenarios == null)
                {
                    using (var stream = typeof(ScenariosSerializer).Assembly.GetManifestResourceStream("SampleScenarios.xml"))
                        _sampleScenarios = (ScenariosType)new XmlSerializer(typeof(ScenariosType)).Deserialize(stream);
                }
                return _sampleScenarios;
            }
        }
    }

    /// <summary>
    /// Which fields override each reactive field of a set of scenarios.
    /// </summary>
    public class OverrideMetadata
    {
        private readonly Dictionary<string, string[]> _overrides = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public OverrideMetadata(ScenariosType scenarios)
        {
            foreach (var category in scenarios.MarketSectorCategory)
                Collect(category.FunctionScenario);
        }

        /// <summary>
        /// The override mnemonics of a reactive field (any object with a Mnemonic), none if it has
        /// none.
        /// </summary>
        public string[] LookupOverridableFields(object field)
        {
            string[] overrides;
            return _overrides.TryGetValue((string)((dynamic)field).Mnemonic, out overrides) ? overrides : new string[0];
        }

        private void Collect(IEnumerable<object> items)
        {
            foreach (var item in items)
            {
                if (item is FunctionScenarioType scenario)
                    Collect(scenario.Items);
                else if (item is BidAskScenarioType bidAsk)
                {
                    Collect(bidAsk.Bid ?? new ReactiveFieldType[0]);
                    Collect(bidAsk.Ask ?? new ReactiveFieldType[0]);
                }
                else if (item is ReactiveFieldType reactive)
                    _overrides[reactive.Mnemonic] = reactive.Override ?? new string[0];
            }
        }
    }
}
