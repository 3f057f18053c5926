using Engine;

namespace App.Widgets
{
  /// <summary>
  /// The short names the skin loader and the widgets call the renderer by.
  /// </summary>
  public partial class Renderer
  {
    public bool A(string name, string filename, bool alpha, Texture.RenderPass loadMode)
    {
      return AddTextureSource(name, filename, alpha, loadMode);
    }

    public TextureButton A(string name, string normal_tex, TexCoords normal_tc, string high_tex, TexCoords high_tc,
                           string pressed_tex, TexCoords press_tc, string disabled_tex, TexCoords dis_tc)
    {
      return CreateButton(name, normal_tex, normal_tc, high_tex, high_tc, pressed_tex, press_tc, disabled_tex, dis_tc);
    }

    public bool A(string name, int horizontalMode, float leftCapUv, float horizontalCapWidth,
                  int verticalMode, float bottomCapUv, float verticalCapHeight)
    {
      return SetButtonLayout(name, horizontalMode, leftCapUv, horizontalCapWidth, verticalMode, bottomCapUv, verticalCapHeight);
    }

    public bool A(string name, float up, float down, float multiple)
    {
      return SetButtonPadding(name, up, down, multiple);
    }

    public bool A(string name, State state, float r, float g, float b, float a)
    {
      return SetStateTintRgba(name, state, r, g, b, a);
    }

    public bool A(StandardTexture num)
    {
      return ClearStdTexture(num);
    }

    public bool A(StdOverlay num)
    {
      return ClearStdOverlay(num);
    }

    public bool A(StandardTexture num, string name, string tex, TexCoords normal_tc, string high, TexCoords high_tc,
                  string pressed, TexCoords pressed_tc, string disabled, TexCoords disabled_tc)
    {
      return BindStdTexture(num, name, tex, normal_tc, high, high_tc, pressed, pressed_tc, disabled, disabled_tc);
    }

    public bool A(StdOverlay num, string name, string tex, TexCoords normal_tc, string high, TexCoords high_tc,
                  string pressed, TexCoords pressed_tc, string disabled, TexCoords disabled_tc)
    {
      return BindStdOverlay(num, name, tex, normal_tc, high, high_tc, pressed, pressed_tc, disabled, disabled_tc);
    }

    public bool A(StandardTexture num, State state, float r, float g, float b, float a)
    {
      return SetStdStateTintRgba(num, state, r, g, b, a);
    }

    public bool A(StdOverlay num, State state, float r, float g, float b, float a)
    {
      return SetStdOverlayStateTintRgba(num, state, r, g, b, a);
    }

    public bool A(int texbutid, State state, float x, float y, float w, float h, ColourRGBA? colour)
    {
      return DrawButtonRect(texbutid, state, x, y, w, h, colour);
    }

    public bool A(int texbutid, State state, Dimension dim, ColourRGBA? colour)
    {
      return DrawButton(texbutid, state, dim, colour);
    }

    public bool A(StandardTexture num, State state, Dimension dim, ColourRGBA? colour)
    {
      return DrawStdButton(num, state, dim, colour);
    }

    public int a(StandardTexture num)
    {
      return GetStdTextureIndex(num);
    }

    public int a(string name)
    {
      return GetButtonIndex(name);
    }

    public string B(StandardTexture num)
    {
      return GetStdTextureId(num);
    }

    public string B(StdOverlay num)
    {
      return GetStdOverlayId(num);
    }

    public int Get(StandardTexture num)
    {
      return GetStdTextureIndex(num);
    }

    public bool Draw(int texbutid, State state, float x, float y, float w, float h, ColourRGBA? colour)
    {
      return DrawButtonRect(texbutid, state, x, y, w, h, colour);
    }

    public bool DrawTexture(StandardTexture num, State state, Dimension dim, ColourRGBA? colour)
    {
      return DrawStdButton(num, state, dim, colour);
    }

    public bool DrawOverlay(StdOverlay num, Dimension dim, ColourRGBA? colour)
    {
      return DrawStdOverlay(num, dim, colour);
    }
  }
}
