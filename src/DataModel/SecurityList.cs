namespace Talrotro.OfficeTools.DataModel
{
    using System.Collections.Generic;
    using Talrotro.Util.Api.DataTypes;

    /// <summary>
    /// The securities a wizard works on; the field search can show values for one of them.
    /// </summary>
    public class SecurityList
    {
        public SecurityList(IEnumerable<Security> securities)
        {
            Securities = new List<Security>(securities);
        }

        public List<Security> Securities { get; }
    }
}
