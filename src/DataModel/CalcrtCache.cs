namespace Talrotro.OfficeTools.DataModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Mnemonic to calcrt id, filled from searches on the chart paths so that charts can resolve
    /// ids locally.
    /// </summary>
    public sealed class CalcrtCache
    {
        public static readonly CalcrtCache Instance = new CalcrtCache();

        private CalcrtCache()
        {
        }

        public Dictionary<string, string> Cache { get; } = new Dictionary<string, string>();
    }
}
