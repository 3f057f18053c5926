/*
 * Maps each DisplayProfile.Layout value to a human-readable label as an extension method, so
 * callers can write layout.ToDisplayName().
 */
namespace Utilities
{
    public static class LayoutDisplayNames
    {
        public static string ToDisplayName(this DisplayProfile.Layout e)
        {
            switch (e)
            {
                case DisplayProfile.Layout.Desktop: return "Desktop";
                case DisplayProfile.Layout.PhonePortrait: return "Phone Portrait";
                case DisplayProfile.Layout.PhoneLandscape: return "Phone Landscape";
                case DisplayProfile.Layout.TabletPortrait: return "Tablet Portrait";
                case DisplayProfile.Layout.TabletLandscape: return "Tablet Landscape";
                // Any value not matched above, such as an integer cast to the enum, yields
                // "Unknown" instead of throwing.
                default: return "Unknown";
            }
        }
    }
}
