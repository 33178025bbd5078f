/*
 * Stand-in for the remote fields service behind Talrotro.Api.FieldsProxy: answers category
 * searches, field searches and field lookups from the field catalogue data file
 * (FieldsCatalogue.xml beside this assembly, or the file the FIELDS_CATALOGUE environment variable
 * names), each on a worker thread as the remote service does.
 */
namespace Talrotro.Api.FieldsProxy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// A working replacement of the remote fields service. The catalogue is read once, on the first
    /// call; a catalogue that cannot be read is the service being down, and every answer is then a
    /// Fatal status.
    /// </summary>
    public class FieldsService : IFieldsServiceProxy
    {
        private readonly Lazy<Catalogue> _catalogue = new Lazy<Catalogue>(Load);

        public IAsyncResult BeginCategorySearch(CategorySearchSpecification spec, AsyncCallback callback, object asyncState) =>
            Begin(catalogue => CategorySearch(catalogue, spec.BaseSearchSpec), callback, asyncState);
        public FieldsServiceDesktopResponse EndCategorySearch(IAsyncResult result) => End(result);

        public IAsyncResult BeginFieldsSearch(FieldsSearchSpecification spec, AsyncCallback callback, object asyncState) =>
            Begin(catalogue => FieldsSearch(catalogue, spec), callback, asyncState);
        public FieldsServiceDesktopResponse EndFieldsSearch(IAsyncResult result) => End(result);

        public IAsyncResult BeginFieldsLookup(FieldLookupSpecification spec, AsyncCallback callback, object asyncState) =>
            Begin(catalogue => FieldsLookup(catalogue, spec), callback, asyncState);
        public FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult result) => End(result);

        public void Dispose() { }

        private IAsyncResult Begin(Func<Catalogue, FieldsServiceDesktopResponse> answer, AsyncCallback callback, object asyncState)
        {
            return ServiceCall<FieldsServiceDesktopResponse>.Begin(() =>
            {
                Catalogue catalogue;
                try
                {
                    catalogue = _catalogue.Value;
                }
                catch (Exception e)
                {
                    return Answer(null, Status(ErrorSeverity.Fatal, "The field catalogue cannot be read: " + e.Message));
                }
                return answer(catalogue);
            }, callback, asyncState);
        }

        private static FieldsServiceDesktopResponse End(IAsyncResult result) =>
            ServiceCall<FieldsServiceDesktopResponse>.End(result, e => new InvalidOperationException("The fields service failed: " + e.Message, e));

        /// <summary>
        /// The subcategories of the root that hold a matching field anywhere below them, then the
        /// root's own matching fields.
        /// </summary>
        private static FieldsServiceDesktopResponse CategorySearch(Catalogue catalogue, BaseSearchSpecification spec)
        {
            Category root = FindRoot(catalogue, spec);
            if (root == null)
                return Answer(null);
            List<Field> matching = catalogue.Fields.Where(f => Matches(f, spec)).ToList();
            IEnumerable<object> children = root.Categories
                .Where(c => matching.Any(f => f.IsUnder(c)))
                .Select(c => (object)new CategoryResponseInfo { Id = c.Id, Definition = c.Name })
                .Concat(matching.Where(f => f.Category == root).Select(Identity));
            return Answer(children.Select(child => new ResponseItem
            {
                Item = new CategorySearchResponse { categoryValue = new CategoryValue { Item = child } }
            }));
        }

        private static FieldsServiceDesktopResponse FieldsSearch(Catalogue catalogue, FieldsSearchSpecification spec)
        {
            BaseSearchSpecification search = spec.BaseSearchSpec;
            Category root = FindRoot(catalogue, search);
            if (root == null)
                return Answer(null);
            IEnumerable<Field> found = catalogue.Fields.Where(f => f.IsUnder(root) && Matches(f, search));
            if (search.Window != null)
                found = found.Skip(Math.Max(0, search.Window.Offset)).Take(search.Window.Count);
            return Answer(found.Select(f => new ResponseItem
            {
                Item = new FieldsSearchResponse
                {
                    FieldInfo = Info(f, search.returnProperties, spec.security),
                    CategoryInfo = f.Category.Path().Select(c => new CategoryResponseInfo { Id = c.Id, Definition = c.Name }).ToArray()
                }
            }));
        }

        /// <summary>
        /// Looks each id up by calcrtId or by mnemonic; a mnemonic with a leading '!' names a custom
        /// (personal) field and keeps the '!' in the answer. Ids not found give a Warning.
        /// </summary>
        private static FieldsServiceDesktopResponse FieldsLookup(Catalogue catalogue, FieldLookupSpecification spec)
        {
            var items = new List<ResponseItem>();
            var missing = new List<string>();
            foreach (FieldLookupIdentifier id in spec.LookupIds ?? new FieldLookupIdentifier[0])
            {
                string text = id.Item ?? string.Empty;
                bool custom = id.ItemElementName == ItemChoiceType.MNEMONIC && text.StartsWith("!");
                string name = custom ? text.Substring(1) : text;
                Field field = catalogue.Fields.FirstOrDefault(f => id.ItemElementName == ItemChoiceType.calcrtId
                    ? string.Equals(f.Id, name, StringComparison.OrdinalIgnoreCase)
                    : string.Equals(f.Mnemonic, name, StringComparison.OrdinalIgnoreCase) && (!custom || f.Datasource == ApiDatasource.PERSONAL));
                if (field == null)
                {
                    missing.Add(text);
                    continue;
                }
                FieldInfoType info = Info(field, false, null);
                if (custom)
                    info.Identity.Mnemonic = "!" + info.Identity.Mnemonic;
                items.Add(new ResponseItem { Item = new FieldLookupResponse { FieldInfo = info } });
            }
            return Answer(items, missing.Count == 0 ? null
                : Status(ErrorSeverity.Warning, "Fields not found: " + string.Join(", ", missing)));
        }

        /// <summary>
        /// The category the search starts from: RootCategory by id, else RootCategoryName by name,
        /// else the top of the catalogue; null when the one asked for does not exist.
        /// </summary>
        private static Category FindRoot(Catalogue catalogue, BaseSearchSpecification spec)
        {
            if (!string.IsNullOrEmpty(spec.RootCategory))
                return catalogue.Categories.FirstOrDefault(c => c.Id == spec.RootCategory);
            if (!string.IsNullOrEmpty(spec.RootCategoryName))
                return catalogue.Categories.FirstOrDefault(c => c.Name == spec.RootCategoryName);
            return catalogue.Top;
        }

        private static bool Matches(Field field, BaseSearchSpecification spec)
        {
            string text = spec.FilterString;
            if (!string.IsNullOrEmpty(text)
                && field.Mnemonic.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0
                && field.Description.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            MarketSpecification[] markets = spec.Markets ?? new MarketSpecification[0];
            var included = markets.Where(m => m.InclusionRule == IncludeOrExclude.INCLUDE).ToList();
            if (included.Count > 0 && !included.Any(m => field.Markets.Contains(m.Market)))
                return false;
            if (markets.Any(m => m.InclusionRule == IncludeOrExclude.EXCLUDE && field.Markets.Contains(m.Market)))
                return false;
            if (spec.ContentFilter != null && spec.ContentFilter.Length > 0 && !spec.ContentFilter.Any(field.Content.Contains))
                return false;
            if (!string.IsNullOrEmpty(spec.customizationId) && !field.Customizations.Contains(spec.customizationId))
                return false;
            FilterGroup group = spec.PropertyFilter;
            if (group?.filters == null || group.filters.Length == 0)
                return true;
            Func<PropertyFilter, bool> holds = pf => field.Properties.Any(p =>
                p.Key == pf.propertyValue.id && p.Value == pf.propertyValue.value) == pf.hasValue;
            return group.logicalOperatorSpecified && group.logicalOperator == LogicalOperator.OR
                ? group.filters.Any(holds)
                : group.filters.All(holds);
        }

        private static FieldIdentity Identity(Field field) =>
            new FieldIdentity { Id = field.Id, Mnemonic = field.Mnemonic, Definition = field.Description };

        /// <summary>
        /// A fresh full description of the field, with its value for the security when one is named.
        /// </summary>
        private static FieldInfoType Info(Field field, bool withProperties, string security)
        {
            string value = null;
            if (!string.IsNullOrEmpty(security))
                field.Values.TryGetValue(security, out value);
            return new FieldInfoType
            {
                Identity = Identity(field),
                ExtendedDescription = field.ExtendedDescription,
                Attributes = new FieldAttributes
                {
                    IsRealTime = field.Types.Contains("RealTime"),
                    IsHistorical = field.Types.Contains("Historical"),
                    IsBulkData = field.Types.Contains("BulkData"),
                    IsStatic = field.Types.Contains("Static"),
                    ApiDatasourceFlags = new[] { field.Datasource }
                },
                Properties = withProperties ? field.Properties.Select(p => new PropertyValue { id = p.Key, value = p.Value }).ToArray() : null,
                value = value
            };
        }

        private static ResponseStatus Status(ErrorSeverity severity, string description) =>
            new ResponseStatus { IsError = true, Severity = severity, Description = description };

        /// <summary>
        /// An answer with the items, or with null items when there are none.
        /// </summary>
        private static FieldsServiceDesktopResponse Answer(IEnumerable<ResponseItem> items, ResponseStatus status = null)
        {
            ResponseItem[] array = items?.ToArray();
            return new FieldsServiceDesktopResponse
            {
                Status = status ?? new ResponseStatus { Severity = ErrorSeverity.Info },
                ResponseItems = array != null && array.Length > 0 ? array : null
            };
        }

        private static Catalogue Load()
        {
            string path = Environment.GetEnvironmentVariable("FIELDS_CATALOGUE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(FieldsService).Assembly.CodeBase).LocalPath), "FieldsCatalogue.xml");
            var catalogue = new Catalogue();
            catalogue.Top = LoadCategory(XDocument.Load(path).Root, null, catalogue);
            return catalogue;
        }

        private static Category LoadCategory(XElement element, Category parent, Catalogue catalogue)
        {
            var category = new Category { Id = (string)element.Attribute("Id"), Name = (string)element.Attribute("Name"), Parent = parent };
            if (parent != null)
            {
                parent.Categories.Add(category);
                catalogue.Categories.Add(category);
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name == "Category")
                    LoadCategory(child, category, catalogue);
                if (child.Name != "Field")
                    continue;
                var field = new Field
                {
                    Id = Required(child, "Id"),
                    Mnemonic = Required(child, "Mnemonic"),
                    Description = Required(child, "Description"),
                    ExtendedDescription = (string)child.Element("ExtendedDescription") ?? string.Empty,
                    Types = new HashSet<string>(Words(child, "Types")),
                    Markets = new HashSet<Market>(Words(child, "Markets").Select(w => (Market)Enum.Parse(typeof(Market), w))),
                    Content = new HashSet<ContentFilter>(Words(child, "Content").Select(w => (ContentFilter)Enum.Parse(typeof(ContentFilter), w))),
                    Customizations = new HashSet<string>(Words(child, "Customizations")),
                    Datasource = (ApiDatasource)Enum.Parse(typeof(ApiDatasource), (string)child.Attribute("Datasource") ?? "STANDARD"),
                    Properties = child.Elements("Property").Select(p => new KeyValuePair<string, string>(Required(p, "Id"), Required(p, "Value"))).ToList(),
                    Values = child.Elements("Value").ToDictionary(v => Required(v, "Security"), v => v.Value, StringComparer.OrdinalIgnoreCase),
                    Category = category
                };
                catalogue.Fields.Add(field);
            }
            return category;
        }

        private static string Required(XElement element, string attribute) => (string)element.Attribute(attribute)
            ?? throw new InvalidDataException("A " + element.Name + " element lacks its " + attribute + " attribute");

        private static string[] Words(XElement element, string attribute) =>
            ((string)element.Attribute(attribute) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The categories and fields in catalogue order; Top stands for the whole catalogue.</summary>
        private class Catalogue
        {
            public Category Top;
            public readonly List<Category> Categories = new List<Category>();
            public readonly List<Field> Fields = new List<Field>();
        }

        private class Category
        {
            public string Id, Name;
            public Category Parent;
            public readonly List<Category> Categories = new List<Category>();

            /// <summary>The categories from the top category down to this one.</summary>
            public IEnumerable<Category> Path()
            {
                var path = new List<Category>();
                for (Category c = this; c.Parent != null; c = c.Parent)
                    path.Insert(0, c);
                return path;
            }
        }

        private class Field
        {
            public string Id, Mnemonic, Description, ExtendedDescription;
            public HashSet<string> Types;
            public HashSet<Market> Markets;
            public HashSet<ContentFilter> Content;
            public HashSet<string> Customizations;
            public ApiDatasource Datasource;
            public List<KeyValuePair<string, string>> Properties;
            public Dictionary<string, string> Values;
            public Category Category;

            public bool IsUnder(Category category)
            {
                for (Category c = Category; c != null; c = c.Parent)
                    if (c == category)
                        return true;
                return false;
            }
        }
    }
}
