/*
 * Stand-in for the remote favourite fields service behind the favourites client
 * (Talrotro.Api.FavoriteFieldsProxyService): a small working replacement that keeps each user's
 * field lists in one XML file per user, in the folder that the FAVORITES_DIR environment variable
 * names, else in Talrotro/Favorites under the user's local application data folder. The file is
 * read at each request and written after each change; answers come on a worker thread, as the
 * remote service's do. Identifiers a request leaves out are looked up in the fields service.
 */
namespace Talrotro.Api.FavoriteFieldsProxyService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Talrotro.Api.FieldsProxy;

    public class FavoriteFieldsService : IFavoriteFieldsServiceProxy
    {
        /// <summary>Keeps concurrent requests (from any instance) from reading and writing the store at once.</summary>
        private static readonly object _storeLock = new object();
        private readonly string _path;

        public FavoriteFieldsService()
        {
            string folder = Environment.GetEnvironmentVariable("FAVORITES_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talrotro", "Favorites");
            char[] invalid = Path.GetInvalidFileNameChars();
            string user = new string(Environment.UserName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            _path = Path.Combine(folder, user + ".xml");
        }

        public IAsyncResult BeginRequest(Request request, AsyncCallback callback, object asyncState)
        {
            return ServiceCall<Response>.Begin(() => new Response { Item = Answer(request?.Item) }, callback, asyncState);
        }

        /// <summary>
        /// The answer; a store that cannot be read or written throws FavoriteFieldsProxyException.
        /// </summary>
        public Response EndRequest(IAsyncResult result)
        {
            return ServiceCall<Response>.End(result, e => e as FavoriteFieldsProxyException
                ?? new FavoriteFieldsProxyException("The favourite fields request failed: " + e.Message, e));
        }

        public void Dispose()
        {
        }

        private object Answer(object item)
        {
            FieldInfo[] fields = (item as CreateFieldListRequest)?.fields ?? (item as UpdateFieldListRequest)?.fields;
            Dictionary<string, string> calcrtIds = LookUpCalcrtIds(fields);
            lock (_storeLock)
            {
                XElement store = Load();
                XElement list;
                switch (item)
                {
                    case CreateFieldListRequest create:
                        if (store.Elements("list").Any(l => string.Equals((string)l.Attribute("name"), create.name, StringComparison.OrdinalIgnoreCase)))
                            return Error("DUPLICATE_NAME", "A favourites list named '" + create.name + "' already exists.");
                        string id = Guid.NewGuid().ToString("N");
                        store.Add(ListElement(id, create.name, create.fields, calcrtIds));
                        Save(store);
                        return id;

                    case UpdateFieldListRequest update:
                        list = Find(store, update.listIdentifier);
                        if (list == null)
                            return UnknownList(update.listIdentifier);
                        list.ReplaceWith(ListElement(update.listIdentifier, update.name, update.fields, calcrtIds));
                        Save(store);
                        return update.listIdentifier;

                    case DeleteFieldListRequest delete:
                        list = Find(store, delete.listIdentifier);
                        if (list == null)
                            return UnknownList(delete.listIdentifier);
                        list.Remove();
                        Save(store);
                        return delete.listIdentifier;

                    case FieldListsByUserRequest _:
                        FieldListSummary[] summaries = store.Elements("list").Select(l => new FieldListSummary
                        {
                            name = (string)l.Attribute("name"),
                            listIdentifier = (string)l.Attribute("id")
                        }).ToArray();
                        return new FieldListsByUserResponse { Item = new FieldListSummaries { fieldList = summaries.Length == 0 ? null : summaries } };

                    case FieldListRequest detail:
                        list = Find(store, detail.listIdentifier);
                        if (list == null)
                            return new FieldListResponse { Item = UnknownList(detail.listIdentifier) };
                        return new FieldListResponse
                        {
                            Item = new FieldListDetail
                            {
                                name = (string)list.Attribute("name"),
                                fields = list.Elements("field").Select(f => new FieldInfo
                                {
                                    mnemonic = (string)f.Attribute("mnemonic"),
                                    description = (string)f.Attribute("description"),
                                    calcrtId = (string)f.Attribute("calcrtId")
                                }).ToArray()
                            }
                        };

                    default:
                        return Error("UNKNOWN_REQUEST", "The favourite fields service does not know the request " + (item?.GetType().Name ?? "(none)") + ".");
                }
            }
        }

        private XElement Load()
        {
            try
            {
                return File.Exists(_path) ? XElement.Load(_path) : new XElement("favorites");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException)
            {
                throw new FavoriteFieldsProxyException("Could not read the favourite lists from " + _path + ": " + e.Message, e);
            }
        }

        private void Save(XElement store)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                store.Save(_path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new FavoriteFieldsProxyException("Could not save the favourite lists to " + _path + ": " + e.Message, e);
            }
        }

        private static XElement Find(XElement store, string listIdentifier)
        {
            return store.Elements("list").FirstOrDefault(l => (string)l.Attribute("id") == listIdentifier);
        }

        private static XElement ListElement(string id, string name, FieldInfo[] fields, Dictionary<string, string> calcrtIds)
        {
            return new XElement("list", Attribute("id", id), Attribute("name", name),
                (fields ?? new FieldInfo[0]).Where(f => f != null).Select(f => new XElement("field",
                    Attribute("mnemonic", f.mnemonic),
                    Attribute("description", f.description),
                    Attribute("calcrtId", !string.IsNullOrEmpty(f.calcrtId) || f.mnemonic == null
                        ? f.calcrtId
                        : calcrtIds.TryGetValue(f.mnemonic, out string found) ? found : null))));
        }

        /// <summary>An attribute, or nothing (which XElement skips) for a value left out.</summary>
        private static XAttribute Attribute(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        private static ErrorInfo UnknownList(string listIdentifier)
        {
            return Error("UNKNOWN_LIST", "There is no favourites list with the identifier '" + listIdentifier + "'.");
        }

        private static ErrorInfo Error(string code, string description)
        {
            return new ErrorInfo { code = code, description = description };
        }

        /// <summary>
        /// The catalogue identifiers, by mnemonic, of the fields that came without one, asked of the
        /// fields service (synchronously: this runs on the request's worker thread). A failed
        /// lookup finds nothing.
        /// </summary>
        private static Dictionary<string, string> LookUpCalcrtIds(FieldInfo[] fields)
        {
            var calcrtIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string[] mnemonics = (fields ?? new FieldInfo[0])
                .Where(f => f != null && string.IsNullOrEmpty(f.calcrtId) && !string.IsNullOrEmpty(f.mnemonic))
                .Select(f => f.mnemonic).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (mnemonics.Length == 0)
                return calcrtIds;
            try
            {
                using (IFieldsServiceProxy proxy = FieldServiceProxyFactory.GetFieldsServiceProxy())
                {
                    var spec = new FieldLookupSpecification
                    {
                        LookupIds = mnemonics.Select(m => new FieldLookupIdentifier { Item = m, ItemElementName = ItemChoiceType.MNEMONIC }).ToArray()
                    };
                    FieldsServiceDesktopResponse response = proxy.EndFieldsLookup(proxy.BeginFieldsLookup(spec, null, null));
                    foreach (ResponseItem responseItem in response?.ResponseItems ?? new ResponseItem[0])
                    {
                        FieldIdentity identity = (responseItem?.Item as FieldLookupResponse)?.FieldInfo?.Identity;
                        if (identity?.Mnemonic != null && !string.IsNullOrEmpty(identity.Id))
                            calcrtIds[identity.Mnemonic] = identity.Id;
                    }
                }
            }
            catch (Exception)
            {
                // The fields service could not answer: the identifiers stay left out.
            }
            return calcrtIds;
        }
    }
}
