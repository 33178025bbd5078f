/*
 * Stand-in for the shared utility library (Talrotro.Util, Talrotro.Util.Api.DataTypes): the item
 * a drop-down shows by its text while holding a value, and a security as the chart wizards hand
 * it in.
 */
namespace Talrotro.Util
{
    /// <summary>
    /// An item that a list control shows by its text and that carries DisplayObject.
    /// </summary>
    public class DisplayItem<T>
    {
        public DisplayItem(T displayObject, string text)
        {
            DisplayObject = displayObject;
            Text = text;
        }

        public T DisplayObject { get; }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace Talrotro.Util.Api.DataTypes
{
    public class Security
    {
        public Security(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }

        public string DisplayName { get; }
    }
}
