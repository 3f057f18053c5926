using Engine;
using Utilities;

namespace App.Widgets
{
      /// <summary>
      /// The short names the skin loader and the widgets call the font registry by.
      /// </summary>
      public partial class FontRegistry
      {
            public int A(int fontIndex, string styleName, float width, float height, ColourRGBA colour)
            {
                  return AddStyle(fontIndex, styleName, width, height, colour);
            }

            public int A(string id)
            {
                  return RegisterProgramFont(id);
            }

            public bool a()
            {
                  return AddStandardFont();
            }

            public TextRenderer A(int index, bool logErrors)
            {
                  return GetFontGraphics(index, logErrors);
            }

            public TextRenderer A(bool logErrors)
            {
                  return GetStandardFontGraphics(logErrors);
            }

            public TextRenderer GetRenderer(int index, bool logErrors)
            {
                  return GetFontGraphics(index, logErrors);
            }

            public TextRenderer Get(string id, bool logErrors)
            {
                  return GetNamedFontGraphics(id, logErrors);
            }
      }
}
