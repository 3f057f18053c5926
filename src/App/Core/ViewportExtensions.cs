/*
 * Formats an XNA Viewport as "[ X, Y ], [ W x H ]", for example "[ 0, 0 ], [ 1280 x 720 ]".
 */
namespace App.Core
{
    using Microsoft.Xna.Framework.Graphics;

    public static class ViewportExtensions
    {
        public static string ToDisplayString(this ref Viewport e)
        {
            return string.Format("[ {0}, {1} ], [ {2} x {3} ]", e.X, e.Y, e.Width,
                                 e.Height);
        }
    }
}
