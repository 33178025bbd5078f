namespace Talrotro.OfficeTools.DataModel
{
    using System;
    using System.Collections.Generic;
    using Talrotro.Api.FavoriteFieldsProxyService;

    public enum FavoriteFieldsModelAction
    {
        Add,
        Update,
        Remove,
        RemoveField
    }

    /// <summary>
    /// One favourite list: its fields by mnemonic and the service's identifier for it.
    /// </summary>
    public class FavoriteFieldsItem
    {
        public Dictionary<string, FieldInfo> Fields { get; } = new Dictionary<string, FieldInfo>(StringComparer.OrdinalIgnoreCase);

        public string ListIdentifier { get; set; }
    }

    public class FavoriteFieldsModelEventArgs : EventArgs
    {
        public FavoriteFieldsModelAction Action { get; set; }
        public string CategoryName { get; set; }
        public FavoriteFieldsItem FavoriteFieldsItem { get; set; }

        /// <summary>
        /// The fields just added (Update) or removed (RemoveField).
        /// </summary>
        public List<FieldInfo> UpdatedFields { get; set; }

        /// <summary>
        /// True for the user's changes, which the service must keep; false for what was loaded
        /// from it.
        /// </summary>
        public bool BASServicePersist { get; set; }
    }

    /// <summary>
    /// The user's favourite lists of fields, by name. Every change raises
    /// FavoriteFieldsStateChanged.
    /// </summary>
    public class FavoriteFieldsModel
    {
        public delegate void FavoriteFieldsModelHandler(object sender, EventArgs e);

        public event FavoriteFieldsModelHandler FavoriteFieldsStateChanged;

        private readonly Dictionary<string, FavoriteFieldsItem> _categories = new Dictionary<string, FavoriteFieldsItem>();

        public IEnumerable<string> CategoryNames => _categories.Keys;

        /// <summary>
        /// Adds an empty list loaded from the service; a list already held (the lists are asked
        /// for again while the store was empty) only takes the identifier.
        /// </summary>
        public void AddCategory(string name, string listIdentifier)
        {
            if (_categories.ContainsKey(name))
            {
                RegisterListIdentifier(name, listIdentifier);
                return;
            }
            var item = new FavoriteFieldsItem { ListIdentifier = listIdentifier };
            _categories[name] = item;
            Raise(FavoriteFieldsModelAction.Add, name, item, null, false);
        }

        /// <summary>
        /// Adds a new list of the user's; false when a list of that name exists.
        /// </summary>
        public bool AddCategory(string name, List<FieldInfo> fields)
        {
            if (_categories.ContainsKey(name))
                return false;
            var item = new FavoriteFieldsItem();
            foreach (FieldInfo field in fields)
                item.Fields[field.mnemonic] = field;
            _categories[name] = item;
            Raise(FavoriteFieldsModelAction.Add, name, item, null, true);
            return true;
        }

        /// <summary>
        /// Adds to a list the fields it lacks.
        /// </summary>
        public void AddFields(string name, List<FieldInfo> fields, bool persist)
        {
            FavoriteFieldsItem item = _categories[name];
            var added = new List<FieldInfo>();
            foreach (FieldInfo field in fields)
            {
                if (!item.Fields.ContainsKey(field.mnemonic))
                {
                    item.Fields[field.mnemonic] = field;
                    added.Add(field);
                }
            }
            if (added.Count > 0)
                Raise(FavoriteFieldsModelAction.Update, name, item, added, persist);
        }

        public void AddField(string name, FieldInfo field, bool persist)
        {
            AddFields(name, new List<FieldInfo> { field }, persist);
        }

        public void RemoveCategory(string name)
        {
            FavoriteFieldsItem item;
            if (_categories.TryGetValue(name, out item))
            {
                _categories.Remove(name);
                Raise(FavoriteFieldsModelAction.Remove, name, item, null, true);
            }
        }

        public void RemoveField(string name, string mnemonic)
        {
            FavoriteFieldsItem item;
            FieldInfo field;
            if (_categories.TryGetValue(name, out item) && item.Fields.TryGetValue(mnemonic, out field))
            {
                item.Fields.Remove(mnemonic);
                Raise(FavoriteFieldsModelAction.RemoveField, name, item, new List<FieldInfo> { field }, true);
            }
        }

        /// <summary>
        /// Keeps the identifier the service gave a newly created list.
        /// </summary>
        public void RegisterListIdentifier(string name, string listIdentifier)
        {
            FavoriteFieldsItem item;
            if (_categories.TryGetValue(name, out item))
                item.ListIdentifier = listIdentifier;
        }

        private void Raise(FavoriteFieldsModelAction action, string name, FavoriteFieldsItem item, List<FieldInfo> updated, bool persist)
        {
            FavoriteFieldsStateChanged?.Invoke(this, new FavoriteFieldsModelEventArgs
            {
                Action = action,
                CategoryName = name,
                FavoriteFieldsItem = item,
                UpdatedFields = updated,
                BASServicePersist = persist
            });
        }
    }
}
