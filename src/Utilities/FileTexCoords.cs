namespace Utilities
{
    using Engine;

    public static class FileTexCoords
    {
        /// <summary>
        /// Texture coordinates for a picture loaded from a file. MonoGame loads pictures top row
        /// first, the order TexCoords uses, so they need no flip here.
        /// </summary>
        public static TexCoords a(in TexCoords coords)
        {
            return coords;
        }
    }
}
