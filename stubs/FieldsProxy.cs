/*
 * Stand-in for the fields service client (Talrotro.Api.FieldsProxy): the request, response and
 * enum types the tool reads and writes, the proxy interface and its factory. The factory hands out
 * FieldsService, a small working replacement of the remote service that answers from a field
 * catalogue data file (FieldsCatalogue.xml beside this assembly, or the file that the
 * FIELDS_CATALOGUE environment variable names).
 */
namespace Talrotro.Api.FieldsProxy
{
    using System;

    public enum ContentFilter { ADVANCEDSEARCH, BQUANT, BQL, CALC, BGURUIND, BGURUTOP }

    public enum Market { Govt, Corp, Mtge, Mmkt, Muni, Pfd, Equity, Comdty, Index, Curncy, Client }

    public enum IncludeOrExclude { INCLUDE, EXCLUDE }

    public enum ItemChoiceType { MNEMONIC, calcrtId }

    public enum LogicalOperator { AND, OR }

    public enum ErrorSeverity { Info, Warning, Fatal }

    public enum ApiDatasource { STANDARD, PERSONAL }

    public class MarketSpecification
    {
        public IncludeOrExclude InclusionRule { get; set; }
        public Market Market { get; set; }
    }

    public class Window
    {
        public int Count { get; set; }
        public int Offset { get; set; }
    }

    public class PropertyValue
    {
        public string id { get; set; }
        public string value { get; set; }
    }

    public class PropertyFilter
    {
        public bool hasValue { get; set; }
        public PropertyValue propertyValue { get; set; }
    }

    public class FilterGroup
    {
        public LogicalOperator logicalOperator { get; set; }
        public bool logicalOperatorSpecified { get; set; }
        public PropertyFilter[] filters { get; set; }
    }

    public class BaseSearchSpecification
    {
        public string customizationId { get; set; }
        public int Language { get; set; }
        public int Depth { get; set; }
        public string FilterString { get; set; }
        public string RootCategory { get; set; }
        public string RootCategoryName { get; set; }
        public ContentFilter[] ContentFilter { get; set; }
        public MarketSpecification[] Markets { get; set; }
        public Window Window { get; set; }
        public FilterGroup PropertyFilter { get; set; }
        public bool returnProperties { get; set; }
        public bool returnPropertiesSpecified { get; set; }
    }

    public class CategorySearchSpecification
    {
        public BaseSearchSpecification BaseSearchSpec { get; set; }
    }

    public class FieldsSearchSpecification
    {
        public BaseSearchSpecification BaseSearchSpec { get; set; }
        public string security { get; set; }
    }

    public class FieldLookupIdentifier
    {
        public string Item { get; set; }
        public ItemChoiceType ItemElementName { get; set; }
    }

    public class FieldLookupSpecification
    {
        public bool LanguageSpecified { get; set; }
        public int Language { get; set; }
        public FieldLookupIdentifier[] LookupIds { get; set; }
    }

    public class FieldIdentity
    {
        public string Id { get; set; }
        public string Mnemonic { get; set; }
        public string Definition { get; set; }
    }

    public class FieldAttributes
    {
        public bool IsRealTime { get; set; }
        public bool IsHistorical { get; set; }
        public bool IsBulkData { get; set; }
        public bool IsStatic { get; set; }
        public ApiDatasource[] ApiDatasourceFlags { get; set; }
    }

    /// <summary>
    /// A field's full description; named apart from the favourites service's FieldInfo.
    /// </summary>
    public class FieldInfoType
    {
        public FieldIdentity Identity { get; set; }
        public string ExtendedDescription { get; set; }
        public FieldAttributes Attributes { get; set; }
        public PropertyValue[] Properties { get; set; }
        public string value { get; set; }
    }

    public class CategoryResponseInfo
    {
        public string Id { get; set; }
        public string Definition { get; set; }
    }

    public class CategoryValue
    {
        /// <summary>A CategoryResponseInfo or a FieldIdentity.</summary>
        public object Item { get; set; }
    }

    public class CategorySearchResponse
    {
        public CategoryValue categoryValue { get; set; }
    }

    public class FieldsSearchResponse
    {
        public FieldInfoType FieldInfo { get; set; }
        public CategoryResponseInfo[] CategoryInfo { get; set; }
    }

    public class FieldLookupResponse
    {
        public FieldInfoType FieldInfo { get; set; }
    }

    public class ResponseItem
    {
        public object Item { get; set; }
    }

    public class ResponseStatus
    {
        public bool IsError { get; set; }
        public ErrorSeverity Severity { get; set; }
        public string Description { get; set; }
    }

    public class FieldsServiceDesktopResponse
    {
        public ResponseStatus Status { get; set; }
        public ResponseItem[] ResponseItems { get; set; }
    }

    public interface IFieldsServiceProxy : IDisposable
    {
        IAsyncResult BeginCategorySearch(CategorySearchSpecification spec, AsyncCallback callback, object asyncState);
        FieldsServiceDesktopResponse EndCategorySearch(IAsyncResult result);
        IAsyncResult BeginFieldsSearch(FieldsSearchSpecification spec, AsyncCallback callback, object asyncState);
        FieldsServiceDesktopResponse EndFieldsSearch(IAsyncResult result);
        IAsyncResult BeginFieldsLookup(FieldLookupSpecification spec, AsyncCallback callback, object asyncState);
        FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult result);
    }

    public static class FieldServiceProxyFactory
    {
        public static IFieldsServiceProxy GetFieldsServiceProxy()
        {
            return new FieldsService();
        }
    }
}
