/*
 * Keeps the selected fields in order; callers read them as a copied array and change them by
 * adding, removing or replacing, where FieldBase fields match by mnemonic whatever the case.
 */
namespace Talrotro.OfficeTools.DataModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The selected fields, in order.
    /// </summary>
    public interface ISelectedFieldsModel
    {
        IField[] Fields { get; }

        void Add(IField field);

        void Remove(IField[] fields);

        /// <summary>
        /// Replaces the field equal to the given one (same mnemonic).
        /// </summary>
        void Update(IField field);
    }

    public class FieldList : ISelectedFieldsModel
    {
        private readonly List<IField> _fields = new List<IField>();

        public FieldList()
        {
        }

        public FieldList(IField[] fields)
        {
            _fields.AddRange(fields);
        }

        /// <summary>
        /// A new array each call, so changing it leaves the list as it is.
        /// </summary>
        public IField[] Fields => _fields.ToArray();

        public void Add(IField field)
        {
            _fields.Add(field);
        }

        public void Remove(IField[] fields)
        {
            // Each given field drops only the first equal entry; a field not in the list is
            // skipped.
            foreach (IField field in fields)
                _fields.Remove(field);
        }

        public void Update(IField field)
        {
            // An update for a mnemonic not in the list is ignored; a match is replaced in place,
            // so the order holds.
            int index = _fields.FindIndex(field.Equals);
            if (index >= 0)
                _fields[index] = field;
        }

        /// <summary>
        /// The fields' mnemonics, in order.
        /// </summary>
        public static List<string> BuildMnemonicList(IField[] fields)
        {
            return new List<string>(Array.ConvertAll(fields, field => field.Mnemonic));
        }
    }
}
