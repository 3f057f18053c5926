using App.Widgets;
using Engine;
using Utilities;

namespace App.Cameras
{
  public class TrophyRenderer
  {
    private static readonly string star = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/Star.jpg");
    private static readonly string spread = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/TrophySpread.tga");
    private static readonly string gold = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/GoldTrophy.png");
    private static readonly string silver = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/SilverTrophy.png");
    private static readonly string bronze = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/BronzeTrophy.png");

    private readonly DisplayProfile game;
    private Texture[] trophyTextures;
    private TrophySpreadSystem spreadSystem;
    private Texture starTexture;
    private TrophyKind? loadedKind;

    public enum TrophyKind : sbyte
    {
      Bronze = 0,
      Silver = 1,
      Gold = 2,
    }

    public enum TrophyTier : sbyte
    {
      Tier0 = 0,
      Tier1 = 1,
      Tier2 = 2,
      Tier3 = 3,
      Tier4 = 4,
    }

#region external

    public TrophyRenderer(DisplayProfile game)
    {
      this.game = game;
    }

    public bool LoadTrophySprites(TrophyKind? kind = null)
    {
      if(trophyTextures != null &&
         loadedKind == kind)
      {
        //
        // Already made.
        //
        return true;
      }

      loadedKind = kind;

      trophyTextures = new Texture[3];
      for(int trophyIndex = 0; trophyIndex < 3; trophyIndex++)
      {
        trophyTextures[trophyIndex] = new Texture(game, null, false);
      }

      if(kind == null || kind == TrophyKind.Gold)
      {
        // Gold
        if(!trophyTextures[(int)TrophyKind.Gold].Load(gold, true, Texture.RenderPass.Default))
        {
          UnloadSprites();
          return false;
        }
      }

      if(kind == null || kind == TrophyKind.Silver)
      {
        // Silver
        if(!trophyTextures[(int)TrophyKind.Silver].Load(silver, true, Texture.RenderPass.Default))
        {
          UnloadSprites();
          return false;
        }
      }

      if(kind == null || kind == TrophyKind.Bronze)
      {
        // Bronze
        if(!trophyTextures[(int)TrophyKind.Bronze].Load(bronze, true, Texture.RenderPass.Default))
        {
          UnloadSprites();
          return false;
        }
      }

      return true;
    }

    public void UnloadSprites()
    {
      if(trophyTextures != null)
      {
        for(int trophyIndex = 0; trophyIndex < 3; trophyIndex++)
        {
          trophyTextures[trophyIndex]?.Delete();
          trophyTextures[trophyIndex] = null;
        }

        trophyTextures = null;
      }

      loadedKind = default;
    }

    private bool CreateCabinetSystem()
    {
      if(starTexture != null)
      {
        return true;
      }

      starTexture = new Texture(game, null, false);
      if(!starTexture.Load(star, false, Texture.RenderPass.Default))
      {
        starTexture = null;
        return false;
      }

      return true;
    }

    public bool LoadSpread()
    {
      if(!CreateCabinetSystem())
      {
        return false;
      }

      spreadSystem = new TrophySpreadSystem(game);
      if(!spreadSystem.Configure(100, 1f, starTexture, spread))
      {
        spreadSystem = null;
        return false;
      }

      spreadSystem.GetConfig().Origin.Y = 0f;
      if(!spreadSystem.Start(true, true))
      {
        spreadSystem = null;
        return false;
      }

      return true;
    }

    public void UnloadSpread()
    {
      spreadSystem = null;
      starTexture = null;
    }

    public Texture GetSprite(TrophyKind kind)
    {
      if(kind < TrophyKind.Bronze || kind > TrophyKind.Gold)
      {
        Log2.LogNoteD(null);
        return null;
      }

      if(trophyTextures == null)
      {
        Log2.LogNoteR(null);
        return null;
      }

      return trophyTextures[(int)kind];
    }

    public bool HasSpread()
    {
      return spreadSystem != null;
    }

    public TrophySpreadSystem GetSpread(bool required = false)
    {
      if(spreadSystem == null)
      {
        Log2.LogNoteR(null);
        return null;
      }

      return spreadSystem;
    }

    public bool DrawTrophy(TextRenderer textRenderer, UserCabinet.Trophy trophy, in Dimension area, bool fitToArea = true, float opacity = 1f)
    {
      if(trophy?.IsValid() != true)
      {
        Log2.LogNoteD(null);
        return false;
      }

      if(trophyTextures == null)
      {
        Log2.LogNoteR(null);
        return false;
      }

      bool frameStarted = game.Instance.UpdateFrame(true);
      bool batching = game.Instance.IsBatching();

      Size size = GetTrophySize(trophy.Kind, trophy.Tier);
      size.W *= 2f;

      Dimension trophyArea;
      if(fitToArea)
      {
        trophyArea = DimensionExtensions.ScaleFromBottomCenter(in area, size.W, size.H);
        trophyArea.Y--;
        trophyArea.H += size.H * 3f;
        if(game.IsLayout(DisplayProfile.Layout.Unset))
        {
          trophyArea = DimensionExtensions.SetWidthAroundCenter(in trophyArea, trophyArea.H * size.W * 2f / size.H);
        }
        else
        {
          trophyArea = DimensionExtensions.SetWidthAroundCenter(in trophyArea, trophyArea.H * size.W / size.H);
        }
      }
      else
      {
        trophyArea = area;
      }

      Texture texture = GetSprite(trophy.Kind);
      if(texture != null)
      {
        texture.SetOpacity(opacity);
        texture.Draw(in trophyArea);
      }

      if(batching)
      {
        game.Instance.EndBatch();
      }

      if(textRenderer != null)
      {
        float centerX = trophyArea.CenterX;
        float unit = trophyArea.W / 60f;
        if(!fitToArea)
        {
          unit *= 0.7f;
        }

        textRenderer.BeginDrawing(1, true);
        ColourRGB black = Colour.Black;
        ColourRGBA colour = new ColourRGBA(in black, opacity * (fitToArea ? 0.4f : 0.2f));
        textRenderer.SetColourValue(in colour);

        if(StringUtil.HasText(trophy.Title))
        {
          string title = trophy.Title;
          if(title.Length > 10)
          {
            title = title.Substring(0, 10);
          }

          if(title.Length <= 7)
          {
            MakeText(unit * 0.7f);
          }
          else
          {
            MakeText(unit * 0.5f);
          }

          textRenderer.DrawTextCentred(centerX, trophyArea.InterpolateY(0.17f), new LocalizedText(title), false);
        }

        if(trophy.Date.Year >= 2022)
        {
          MakeText(unit * 0.37f);
          textRenderer.DrawTextCentred(centerX, trophyArea.InterpolateY(0.3f), new LocalizedText(string.Format("{0:d}", trophy.Date)), false);
        }

        if(StringUtil.HasText(trophy.Label))
        {
          if(trophy.Label.Length > 8)
          {
            Log2.LogHint("Base text too long.");
            trophy.Label = trophy.Label.Substring(0, 8);
          }

          MakeText(unit * 0.38f);
          textRenderer.DrawTextCentred(centerX, trophyArea.InterpolateY(0.85f), new LocalizedText(trophy.Label), false);
        }

        textRenderer.EndDrawing();
      }

      if(frameStarted)
      {
        game.Instance.FinishFrame();
      }

      return true;

      void MakeText(float textSize)
      {
        if(game.IsLayout(DisplayProfile.Layout.Unset))
        {
          textRenderer.SetScale(textSize, textSize * 0.666f);
        }
        else
        {
          textRenderer.SetUniformScaleInUnits(textSize);
        }
      }
    }

    public bool DrawSpread(TrophyKind kind, float x, float y, float width, float height, float scale)
    {
      if(spreadSystem == null)
      {
        return false;
      }

      float spreadScale = scale;
      if(kind == TrophyKind.Silver)
      {
        spreadScale *= 0.5f;
      }
      else if(kind == TrophyKind.Bronze)
      {
        spreadScale *= 0.3f;
      }

      bool frameStarted = game.Instance.UpdateFrame(true);
      game.Instance.SetViewTransform(x, y, 0f, width, height, 1f);
      spreadSystem.Draw(false, false, true, 1, null, spreadScale);

      if(frameStarted)
      {
        game.Instance.FinishFrame();
      }

      return true;
    }

    public static Size GetTrophySize(TrophyKind kind, TrophyTier tier)
    {
      // Full size.
      Size size = new Size(0.3125f, 1.0f);

      // Scale down.
      float shrink = 0.92f;
      if(kind <= TrophyKind.Silver)
      {
        size *= shrink;
      }

      if(kind <= TrophyKind.Bronze)
      {
        size *= shrink;
      }

      shrink = 0.8f;
      if(tier <= TrophyTier.Tier3)
      {
        size *= shrink;
      }

      if(tier <= TrophyTier.Tier2)
      {
        size *= shrink;
      }

      if(tier <= TrophyTier.Tier1)
      {
        size *= shrink;
      }

      if(tier <= TrophyTier.Tier0)
      {
        size *= shrink;
      }

      return size;
    }

#endregion external
  }
}
