using App.Cameras;
using Utilities;

namespace App.Core
{
  /// <summary>
  /// Defines a view factor given a screen's layout, assuming the camera is fixed at a given layout, and that the window is resized while the layout is unchanged.
  /// </summary>
  public static class LayoutScaler
  {
    #region Constants =======================================================

    /// <summary>
    /// Expected screen aspect ratio for a phone in portrait. GetAspectScale divides the screen
    /// ratio by it, and GetScaleFactors shrinks the layout only when the screen ratio falls below
    /// it.
    /// </summary>
    private const float A_EpsPhoneP = 0.73f;

    /// <summary>
    /// Expected aspect ratio for a phone in landscape; used the same way as the portrait threshold.
    /// </summary>
    private const float A_EpsPhoneL = 1.61f;

    /// <summary>
    /// Expected aspect ratio for a tablet in portrait.
    /// </summary>
    private const float A_EpsPadP = 0.8f;

    /// <summary>
    /// Expected aspect ratio for a tablet in landscape.
    /// </summary>
    private const float A_EpsPadL = 1.44f;

    #endregion

    #region Public Static Methods ===========================================

    /// <summary>
    /// Gets the table size for the layout, optionally stretched, adjusted for the camera and fitted to the screen.
    /// </summary>
    /// <param name="settings">Settings with screen ratio.  Required.</param>
    /// <param name="setsScale">Sets to reposition, or null.</param>
    /// <param name="cameraSettings">Camera settings, or null.</param>
    /// <param name="w">The table width.</param>
    /// <param name="h">The table height.</param>
    /// <param name="z">The table depth.</param>
    /// <param name="layout">The layout for calculations.</param>
    /// <param name="tableXEnd">Optional width multiplier.</param>
    /// <param name="tableYEnd">Optional height multiplier.</param>
    public static void ApplyLayoutSize(DisplayProfile settings, Board setsScale, CameraController2 cameraSettings, out float w, out float h, out float z, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset, float? tableXEnd = null, float? tableYEnd = null)
    {
      // Both portrait layouts share one base size here. A tablet's extra width comes from the
      // camera aspect step further down.
      switch (settings.A(layout))
      {
      case DisplayProfile.Layout.Desktop:
      {
        w = 75f;
        h = 60f;
        z = -23.5f;
      }
      break;
      case DisplayProfile.Layout.PhonePortrait:
      case DisplayProfile.Layout.TabletPortrait:
      {
        w = 45f;
        h = 62f;
        z = -27f;
      }
      break;
      case DisplayProfile.Layout.PhoneLandscape:
      {
        w = 114f;
        h = 71.5f;
        z = -28f;
      }
      break;
      case DisplayProfile.Layout.TabletLandscape:
      {
        w = 102f;
        h = 80f;
        z = -28f;
      }
      break;
      // An unknown layout returns 1 x 1 x 0 straight away, so no multiplier, camera adjustment or
      // set bounds are applied.
      default:
      {
        Log2.LogStep("Bad layout.");
        w = 1f;
        h = 1f;
        z = 0f;
        return;
      }
      }

      // The multipliers apply to the base size before the camera ratio and the small-screen
      // factors. For example, a desktop width of 75 with tableXEnd 1.2 becomes 90.
      if (tableXEnd.HasValue)
      {
        w = w * tableXEnd.Value;
      }
      if (tableYEnd.HasValue)
      {
        h = h * tableYEnd.Value;
        Log2.LogStep("Not tested (tableYEnd)");
      }

      // A tablet camera is compared with the matching phone camera. If the tablet aspect is 0.75
      // and the phone's is 0.5, the portrait width 45 becomes 67.5. Only one axis is stretched, so
      // the table keeps its height in portrait and its width in landscape.
      CameraController2.CameraSetting cameraSetting = cameraSettings?.SelectCameraForLayout(layout);
      if (cameraSetting != null)
      {
        switch (settings.A(layout))
        {
        case DisplayProfile.Layout.TabletPortrait:
          w = w * (cameraSetting.Aspect / cameraSettings.SelectCameraForLayout(DisplayProfile.Layout.PhonePortrait).Aspect);
          break;
        case DisplayProfile.Layout.TabletLandscape:
          h = h * (cameraSetting.Aspect / cameraSettings.SelectCameraForLayout(DisplayProfile.Layout.PhoneLandscape).Aspect);
          break;
        }
      }

      float tweakW;
      float tweakH;

      // The sets are positioned using the size before the small-screen factors are applied. Moving
      // this call after GetScaleFactors would make the sets shrink together with the table.
      if (setsScale != null)
      {
        // Only the width is scaled by the screen-to-expected aspect ratio here. Otherwise both
        // dimensions get a fixed 3% margin.
        if (settings.a(layout))
        {
          float mod = GetAspectScale(settings, layout);
          setsScale.SetLayoutBounds(layout, 0f, 0f, w * mod, h, true, true);
        }
        else
        {
          setsScale.SetLayoutBounds(layout, 0f, 0f, w * 1.03f, h * 1.03f, true, true);
        }
      }

      // The small-screen factors are applied last, after the sets were positioned.
      GetScaleFactors(settings, out tweakW, out tweakH, layout);

      w = w * tweakW;

      h = h * tweakH;
    }

    /// <summary>
    /// Gets the width and height scale factors so that the layout fits really small screens.
    /// </summary>
    /// <param name="settings">Used to get the screen metrics.  Required.</param>
    /// <param name="w">The width scale factor.</param>
    /// <param name="h">The height scale factor.</param>
    /// <param name="layout">The layout for calculations.</param>
    public static void GetScaleFactors(DisplayProfile settings, out float w, out float h, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
    {
      float width = 1f;
      float height = 1f;

      // The factors stay at 1 unless the layout passes the a check and the screen ratio ScreenMetrics.Sp is
      // below the device's expected ratio. When the ratio is below the threshold, the fudge value
      // is less than 1, so width and height shrink by the same amount. For example, a ratio of
      // 0.657 in phone portrait gives 0.9.
      if (settings.a(layout))
      {
        if (settings.E(layout))  //     ---- portrait
        {
          float fudge = GetAspectScale(settings, layout);
          // && binds tighter than ||, so each device check pairs only with its own threshold.
          if (settings.B(layout) && settings.ScreenMetrics.Sp < A_EpsPhoneP || settings.c(layout) && settings.ScreenMetrics.Sp < A_EpsPadP) // for really small screens
          {
            width *= fudge;
            height *= fudge;
          }
        }
        else  //    ----- landscape
        {
          float fudge = GetAspectScale(settings, layout);
          if (settings.B(layout) && settings.ScreenMetrics.Sp < A_EpsPhoneL || settings.c(layout) && settings.ScreenMetrics.Sp < A_EpsPadL) // for really small screens
          {
            width *= fudge;
            height *= fudge;
          }
        }
      }

      w = width;
      h = height;
    }

    /// <summary>
    /// Same as GetScaleFactors, except that when ScreenMetrics.SO is below 1 a shrunken height is reset to 1
    /// and only the width stays reduced.
    /// </summary>
    public static void GetClampedScaleFactors(DisplayProfile settings, out float w, out float h, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
    {
      LayoutScaler.GetScaleFactors(settings, out w, out h, layout);

      // if there is extra blank area on the the right crop this size board
      if (settings.ScreenMetrics.SO < 1f && h < 1f)
      {
        // maximize the used height to cover the space
        h = 1f;
      }
    }

    /// <summary>
    /// Gets the ratio of the screen aspect to the expected aspect of the layout.
    /// </summary>
    /// <param name="settings"></param>
    /// <param name="layout"></param>
    /// <returns></returns>
    public static float GetAspectScale(DisplayProfile settings, DisplayProfile.Layout layout)
    {
      // Layouts that fail the a check always get 1, so callers can multiply by the result without
      // checking first.
      if (!settings.a(layout))
      {
        Log2.LogNoteH(null);
        return 1f;
      }
      // The result is the screen ratio divided by the expected ratio for the device and
      // orientation. It is 1 exactly at the expected ratio and below 1 on narrower screens.
      if (settings.B(layout))  // Phone
      {
        if (settings.E(layout))
        {
          return settings.ScreenMetrics.Sp / A_EpsPhoneP;
        }
        else
        {
          return settings.ScreenMetrics.Sp / A_EpsPhoneL;
        }
      }
      else if (settings.E(layout)) // Portrait tablet
      {
        return settings.ScreenMetrics.Sp / A_EpsPadP;
      }
      else // Landscape tablet
      {
        return settings.ScreenMetrics.Sp / A_EpsPadL;
      }
    }

    /// <summary>
    /// Returns the width fudge factor.
    /// </summary>
    /// <param name="settings">What is used to determine the ratio.</param>
    /// <param name="layout">The layout for calculations.</param>
    /// <returns>The fudge factor to make the layout fit without squishing too much.</returns>
    public static float GetWidthScale(DisplayProfile settings, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
    {
      float width;
      float height;

      LayoutScaler.GetScaleFactors(settings, out width, out height, layout);

      return width;
    }

    /// <summary>
    /// The out arguments are passed in swapped order, so the local named width holds the height
    /// factor, and that is what is returned.
    /// </summary>
    public static float GetHeightScale(DisplayProfile settings, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
    {
      float width;
      float height;

      LayoutScaler.GetScaleFactors(settings, out height, out width, layout);

      return width;
    }

    /// <summary>
    /// Same sizing as ApplyLayoutSize, but with no depth output and no tableXEnd or tableYEnd
    /// multipliers. Sets are repositioned only when modify is true. An unknown layout falls back to
    /// 100 x 100 and continues through the remaining steps instead of returning, and the method
    /// always returns true.
    /// </summary>
    public static bool TryApplyLayoutSize(DisplayProfile settings, CameraController2 cameraSettings, Board setsScale, DisplayProfile.Layout layout, out float w, out float h, bool modify)
    {
      switch(settings.A(layout))
      {
      case DisplayProfile.Layout.Desktop:
        {
          w = 75f;
          h = 60f;
        }
        break;
      case DisplayProfile.Layout.PhonePortrait:
      case DisplayProfile.Layout.TabletPortrait:
        {
          w = 45f;
          h = 62f;
        }
        break;
      case DisplayProfile.Layout.PhoneLandscape:
        {
          w = 114f;
          h = 71.5f;
        }
        break;
      case DisplayProfile.Layout.TabletLandscape:
        {
          w = 102f;
          h = 80f;
        }
        break;
      default:
        {
          Log2.LogNoteH(null);
          w = 100f;
          h = 100f;
        }
        break;
      }

      CameraController2.CameraSetting cameraSetting = cameraSettings?.SelectCameraForLayout(layout);
      if(cameraSetting != null)
      {
        switch(settings.A(layout))
        {
        case DisplayProfile.Layout.TabletPortrait:
          w = w * (cameraSetting.Aspect / cameraSettings.SelectCameraForLayout(DisplayProfile.Layout.PhonePortrait).Aspect);
          break;
        case DisplayProfile.Layout.TabletLandscape:
          h = h * (cameraSetting.Aspect / cameraSettings.SelectCameraForLayout(DisplayProfile.Layout.PhoneLandscape).Aspect);
          break;
        }
      }

      float tweakW;
      float tweakH;

      if (modify && setsScale != null)
      {
        if (settings.a(layout))
        {
          float mod = GetAspectScale(settings, layout);
          setsScale.SetLayoutBounds(layout, 0f, 0f, w * mod, h, true, true); // for phones, do not resize the sets, but do move them as needed
        }
        else
        {
          setsScale.SetLayoutBounds(layout, 0f, 0f, w * 1.03f, h * 1.03f, true, true); // for tablets, adjust the size up a little
        }
      }

      LayoutScaler.GetScaleFactors(settings, out tweakW, out tweakH, layout);

      w = w * tweakW;

      h = h * tweakH;
      return true;
    }
    #endregion
  }
}
