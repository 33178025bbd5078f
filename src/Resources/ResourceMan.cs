namespace Talrotro.OfficeTools.Resources
{
    using System.Collections.Generic;
    using System.Drawing;

    public enum ImageIdentifier
    {
        RealtimeFieldType,
        DatasetFieldType,
        HistoricalFieldType
    }

    /// <summary>
    /// The add-in's shared images. The art is not part of this project: each image is a blank
    /// 16x16 placeholder.
    /// </summary>
    public static class ResourceMan
    {
        private static readonly Dictionary<ImageIdentifier, Image> _images = new Dictionary<ImageIdentifier, Image>();

        public static Image GetImage(ImageIdentifier id)
        {
            lock (_images)
            {
                Image image;
                if (!_images.TryGetValue(id, out image))
                    _images[id] = image = new Bitmap(16, 16);
                return image;
            }
        }
    }
}
