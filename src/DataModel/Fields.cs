namespace Talrotro.OfficeTools.DataModel
{
    using System;
    using Talrotro.Api.FieldsProxy;
    using FieldInfo = Talrotro.Api.FavoriteFieldsProxyService.FieldInfo;

    /// <summary>
    /// A data field as the selection shows and sends it.
    /// </summary>
    public interface IField
    {
        string Mnemonic { get; }
        string Description { get; }
        string ExtendedDescription { get; }
        bool IsRealTime { get; }
        bool IsBulkData { get; }
        bool IsHistorical { get; }
        bool IsStatic { get; }
    }

    /// <summary>
    /// Fields of every kind are equal when their mnemonics are, whatever the case, so a looked-up
    /// field replaces the typed or dropped one it answers.
    /// </summary>
    public abstract class FieldBase : IField
    {
        protected FieldBase(string mnemonic, string description)
        {
            Mnemonic = mnemonic;
            Description = description;
        }

        public string Mnemonic { get; }
        public string Description { get; }
        public virtual string ExtendedDescription => string.Empty;
        public virtual bool IsRealTime => false;
        public virtual bool IsBulkData => false;
        public virtual bool IsHistorical => false;
        public virtual bool IsStatic => false;

        public override bool Equals(object obj)
        {
            var other = obj as IField;
            return other != null && string.Equals(Mnemonic, other.Mnemonic, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Mnemonic ?? string.Empty);
        }

        public override string ToString()
        {
            return Mnemonic;
        }
    }

    /// <summary>
    /// A field with the full description the fields service answers.
    /// </summary>
    public class FieldInfoField : FieldBase
    {
        private readonly FieldInfoType _info;

        public FieldInfoField(FieldInfoType info)
            : base(info.Identity.Mnemonic, info.Identity.Definition)
        {
            _info = info;
        }

        public override string ExtendedDescription => _info.ExtendedDescription ?? string.Empty;
        public override bool IsRealTime => _info.Attributes != null && _info.Attributes.IsRealTime;
        public override bool IsBulkData => _info.Attributes != null && _info.Attributes.IsBulkData;
        public override bool IsHistorical => _info.Attributes != null && _info.Attributes.IsHistorical;
        public override bool IsStatic => _info.Attributes != null && _info.Attributes.IsStatic;
    }

    /// <summary>
    /// A typed, dropped or imported mnemonic, shown as itself until its lookup answers.
    /// </summary>
    public class MnemonicOnlyField : FieldBase
    {
        public MnemonicOnlyField(string mnemonic)
            : base(mnemonic, mnemonic)
        {
        }
    }

    /// <summary>
    /// A field picked from the category tree.
    /// </summary>
    public class FieldIdentityField : FieldBase
    {
        public FieldIdentityField(FieldIdentity identity)
            : base(identity.Mnemonic, identity.Definition)
        {
            Id = identity.Id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// A field of a favourite list.
    /// </summary>
    public class FavoriteFieldInfoField : FieldBase
    {
        public FavoriteFieldInfoField(FieldInfo info)
            : base(info.mnemonic, info.description)
        {
        }
    }
}
