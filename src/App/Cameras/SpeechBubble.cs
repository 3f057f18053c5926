/*
 * Draws a cartoon face with a speech balloon beside it, and animates blinking, eye pulses and
 * flashes, a talking mouth and happy or sad mouth emphasis. A caller runs Update once per frame to
 * advance the effect timers and stage machines and to expire spoken segments, then calls
 * ShowBubble or DrawAll to render. LayoutBubble turns the target rectangle, the AvatarData
 * settings and the live timers into pixel rectangles held in fields, and every Draw method reads
 * those fields, so layout must run before drawing for the current frame's animation to show.
 * RefreshAll derives colours from the settings and caches them, so it must run again whenever the
 * settings change. Say stores text as a timed segment and passes it to SetText for mouth movement
 * and emoticon-driven emphasis; DrawSegments places the balloon at the mouth beside the jaw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine;
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Cameras {
  public class SpeechBubble {
    /// <summary>
    /// Shared 0.3 factor reused by the pulse timers, the eye raise under flashes, closed-eye
    /// deflation, head and eye width mapping, lip heights and mouth droop, so changing it moves
    /// many features at once.
    /// </summary>
    private const float FeatureScale = 0.3f;
    /// <summary>
    /// Passed as both BHl and BHM of every pulse timer.
    /// </summary>
    private const float PulseRate = 15f;
    
    private const float UnitScale = 1f;
    /// <summary>
    /// Passed as both BHl and BHM of the flash timers, and as an argument when an on-screen balloon
    /// wider than 50 pixels is drawn.
    /// </summary>
    private const float FlashRate = 20f;

    /// <summary>
    /// Mouth opening, written each frame by UpdateTyping from typingSequence and zeroed by
    /// ClearText. DrawMouth moves each lip's inner edge by 0.6 of its height times this value, so 0
    /// keeps the lips closed and hides the mouth inside.
    /// </summary>
    private float typingLevel = 0f;
    /// <summary>
    /// Signed emphasis that the happy and sad stage machines keep within -1..1. DrawMouth turns it
    /// into smile = emphasisLevel * 0.6 + 0.4, so 0 gives a slight smile of 0.4, 1 gives 1 and -1
    /// gives -0.2, a droop.
    /// </summary>
    private float emphasisLevel;

    /// <summary>
    /// Toggled by UpdateBlink. nextBlinkChange starts at DateTime.MinValue, so the first update
    /// after construction begins a blink at once.
    /// </summary>
    private bool isBlinking = false;
    private DateTime nextBlinkChange;
    /// <summary>
    /// Pupil offsets read by ApplyTilt. They lie in -1..1 after SetTilt or SetTiltNormalized, but
    /// any strength scales them further with no clamp afterwards.
    /// </summary>
    private float tiltX;
    private float tiltY;
    /// <summary>
    /// Effect timers, where null means inactive. The Start methods replace them, the Update methods
    /// set them to null once B() returns true, and LayoutBubble, UpdateEyebrowCorners and DrawEyes
    /// test for null before reading BHQ. Upper timers act on the right eye and eyebrow, lower
    /// timers on the left.
    /// </summary>
    private TimeUtil.Timer2 upperPulse;
    private TimeUtil.Timer2 lowerPulse;
    private TimeUtil.Timer2 upperFlash;
    private TimeUtil.Timer2 lowerFlash;

    /// <summary>
    /// While true, DrawEyes takes the closed-eye branch unless a pulse timer is running.
    /// </summary>
    private bool isHeld = false;

    // Emphasis effect:
    private sbyte happyStage = 0;
    /// <summary>
    /// Wall-clock time at which the happy hold, stage 2, ends.
    /// </summary>
    private DateTime happyHoldUntil;
    /// <summary>
    /// Sad emphasis stage: 0 idle, 1 falling toward -1, 2 holding, 3 rising back to 0. happyStage
    /// uses the same numbering toward +1.
    /// </summary>
    private sbyte sadStage = 0;
    private DateTime sadHoldUntil;
    /// <summary>
    /// True while typingSequence drives typingLevel. ClearText clears it, and UpdateTyping calls
    /// ClearText when the sequence finishes.
    /// </summary>
    private bool isTyping = false;
    private SyllableSequence typingSequence;

    // Emphasis detection:
    private string[] happyEmoticons = null;
    /// <summary>
    /// Built on the first SetText call whose text passes the character pre-check, then reused.
    /// </summary>
    private string[] sadEmoticons = null;
    private string[] winkEmoticons = null;

    /// <summary>
    /// Feature rectangles in drawing coordinates, all recomputed by LayoutBubble. Left and right
    /// pairs are mirrored across bounds.CenterX.
    /// </summary>
    private Dimension headArea;
    private Dimension jawArea;
    private Dimension leftLineArea;
    private Dimension rightLineArea;
    private Dimension hairArea;
    private Dimension beardArea;
    private Dimension moustacheArea;
    private Dimension rightEyebrowArea;
    /// <summary>
    /// Quads built from the eyebrow rectangles by UpdateEyebrowCorners so that each edge can be
    /// tilted on its own.
    /// </summary>
    private FourCornerPoints rightEyebrowCorners;
    private FourCornerPoints leftEyebrowCorners;
    private Dimension leftEyebrowArea;
    private Dimension rightEyeArea;
    private Dimension leftEyeArea;
    private Dimension rightPupilArea;
    private Dimension leftPupilArea;
    private Dimension rightClosedEyeArea;
    private Dimension leftClosedEyeArea;
    private Dimension rightEarArea;
    private Dimension leftEarArea;
    private Dimension noseArea;
    private Dimension mouthArea;
    private Dimension rightGlassesArea;
    private Dimension leftGlassesArea;
    private Dimension upperLeftLipArea;
    private Dimension upperRightLipArea;
    private Dimension lowerLeftLipArea;
    private Dimension lowerRightLipArea;
    private Dimension leftMouthInsideArea;
    private Dimension rightMouthInsideArea;
    private Dimension rightBodyArea;
    private Dimension leftBodyArea;
    /// <summary>
    /// Body halves kept as quads so that ResizeLeftHeight and ResizeRightHeight can change the
    /// outer edges only.
    /// </summary>
    private FourCornerPoints rightBodyCorners;
    private FourCornerPoints leftBodyCorners;
    /// <summary>
    /// Shared by decor and speech drawing. GetDecorPadding stores the decor frame here during
    /// layout and DrawDecor reads it; DrawSegments later overwrites it with the speech balloon,
    /// which is why DrawAll draws decor before text.
    /// </summary>
    private Dimension balloonArea;
    /// <summary>
    /// Added to every feature Y at the end of LayoutBubble, and reset to 0 at the start of each
    /// layout.
    /// </summary>
    private float verticalShift;
    /// <summary>
    /// Templates read by ScaleArea. X and Y are offsets as fractions of the reference width and
    /// height; W and H are added to 1 to scale the reference size. For example, jawTemplate's W of
    /// -0.468 yields a jaw 0.532 of the head width. The X of the jaw, beard, moustache, nose and
    /// mouth templates is overwritten on every layout.
    /// </summary>
    private Dimension jawTemplate = new Dimension(0,     0.536f, -0.468f, -0.756f);
    private Dimension lineTemplate = new Dimension(0.239f, 0.146f, -0.472f, -0.351f);
    private Dimension hairTemplate = new Dimension(0.055f, -0.074f,  -0.11f,  0.271f);
    private Dimension beardTemplate = new Dimension(0,     0.472f, -0.426f, -0.535f);
    private Dimension moustacheTemplate = new Dimension(0,     0.578f, -0.752f, -0.845f);
    private Dimension rightEyeTemplate = new Dimension(0.337f, 0.432f, -0.868f, -0.933f);
    private Dimension leftEyeTemplate = new Dimension(0,     0.432f, -0.868f, -0.933f);
    private Dimension rightPupilTemplate = new Dimension(0.376f, 0.448f, -0.946f, -0.962f);
    private Dimension leftPupilTemplate = new Dimension(0.571f, 0.448f, -0.946f, -0.962f);
    private Dimension rightEyebrowTemplate = new Dimension(0.29f,  0.37f,  -0.799f,  -0.925f);
    private Dimension leftEyebrowTemplate = new Dimension(0,     0.37f,   -0.799f,  -0.925f);
    private Dimension rightEarTemplate = new Dimension(0.25f,  0.426f, -0.93f,   -0.846f);
    private Dimension leftEarTemplate = new Dimension(0,     0.426f,  -0.93f,   -0.846f);
    private Dimension noseTemplate = new Dimension(0,    0.412f,  -0.844f,  -0.8f);
    private Dimension mouthTemplate = new Dimension(0,    0.608f,  -0.806f,  -0.888f);
    private Dimension glassesTemplate = new Dimension(0,    0.376f,  -0.77f,   -0.841f);
    private Dimension bodyTemplate = new Dimension(0,    0.656f,  -0.54f,   -0.662f);
    /// <summary>
    /// Layout target after decor padding. It starts at 640 by 480 and is replaced on every
    /// LayoutBubble; SetTilt, DrawSegments and the mirroring steps read it.
    /// </summary>
    private Dimension bounds = new Dimension(0, 0, 640, 480);
    private readonly DisplayProfile display;
    private TextRenderer textRenderer;
    private AvatarTextures textures;
    private ColourRGB skinColour;
    private ColourRGB hairColour;
    private ColourRGB upperLipColour;
    private ColourRGB lowerLipColour;
    private ColourRGBA lineColour;
    private ColourRGBA frecklesColour;
    private ColourRGBA beardColour;
    private ColourRGBA eyebrowColour;
    private ColourRGBA glassesColour;
    private ColourRGB eyeWhiteColour;
    private ColourRGB mouthInsideColour;
    /// <summary>
    /// Lip base tints. RefreshBaseColours combines each with the skin colour through MathUtil.A
    /// with 0.6 to get the drawn lip colours.
    /// </summary>
    private ColourRGB upperLipTint = new ColourRGB("#d08078").B(0.1f);
    private ColourRGB lowerLipTint = new ColourRGB("#d08078");
    /// <summary>
    /// Index into JawCoords, chosen by UpdateSpriteIndex.
    /// </summary>
    private int jawIndex = 0;
    /// <summary>
    /// Set by ApplySettings, Hide and ResetAndHide.
    /// </summary>
    internal bool isShown = false;
    public AvatarData settings;
    /// <summary>
    /// Returns the same AvatarData instance as settings.
    /// </summary>
    public AvatarData aOD => settings;
    private BubbleDecor decor = new BubbleDecor();

    internal const int DefaultVariant = 1;
    /// <summary>
    /// Null when nothing is being said. Say clears the list and adds a single segment,
    /// UpdateSegments removes expired segments and sets the list back to null once it is empty, and
    /// DrawSegments draws only the first entry.
    /// </summary>
    private List<BubbleSegment> segments;
    private System.Nullable<BubbleSide> anchorSide; // Text align.
    private System.Nullable<float> textScale; // Text size multiplier.

    /// <summary>
    /// Static, so FlipLayout affects every instance, and nothing here sets it back. When true, the
    /// balloon uses the odd frame index and the text is drawn black instead of white.
    /// </summary>
    private static bool isFlipped = false;
    
    /// <summary>
    /// Called on each DrawSegments. A null provider or a null result makes every line plain text.
    /// </summary>
    private EmoteProvider emoteProvider;
    /// <summary>
    /// Global alpha applied by ApplyColour and DrawBox, where null means none. SetMaxFadeAlpha
    /// stores null for values of 1 or more.
    /// </summary>
    private System.Nullable<float> fadeAlpha;
    /// <summary>
    /// Shade amount passed to ColourRGB.B in ApplyColour. SetMinFadeAlpha stores null for values of
    /// 0 or less.
    /// </summary>
    private System.Nullable<float> darkening;
    private const float MinorScale = 0.2f;
    /// <summary>
    /// Background last pushed to FramesLayer. DrawDecor compares against it so the layer is
    /// re-tinted only when decor.background changes.
    /// </summary>
    private System.Nullable<ColourRGBA> appliedDecorBackground;

    private static readonly bool BlinkEnabled = true;

    /// <summary>
    /// Starts the happy ramp from the current emphasisLevel. sadStage is left as it is, so both
    /// machines can move emphasisLevel in the same frame.
    /// </summary>
    public void StartOpening() {
      happyStage = 1;
    } // StartOpening

    /// <summary>
    /// Starts the sad ramp from the current emphasisLevel, mirroring StartOpening.
    /// </summary>
    public void StartClosing() {
      sadStage = 1;
    } // StartClosing

    /// <summary>
    /// Starts lip movement for the text and, when detectEmotion is set, looks for one emoticon and
    /// triggers the matching effect. The lists are searched in the order happy, sad, wink, and the
    /// first hit wins: "ok :) :(" gives the happy ramp and "sure ;)" gives an upper pulse. Text for
    /// which StringUtil.A is true is logged and ignored, leaving any running typing untouched.
    /// </summary>
    public void SetText (string text, bool detectEmotion) {
      if (StringUtil.A(text)) {
        Log2.LogCritical("No text."); return;
      }

      isTyping = true;

      // A fresh sequence replaces any previous one, so new text restarts the mouth animation.
      typingSequence = new SyllableSequence(display, text);

      if (detectEmotion) {
        if (text != null) {
          bool found = false;

          // Cheap pre-check: the happy and sad lists are scanned only when the text holds at least
          // one of these four characters.
          if (text.Contains("-") || text.Contains(":") || text.Contains("8") || text.Contains("=")) {
            // Both lists are filled together because both are scanned inside this branch.
            if (happyEmoticons == null) {
              happyEmoticons = new [] { ":-)", ":)", ":-]", ":]", ":->", ":>", "8-)", "8)", ":-}", ":}", ":o)", ":c)", ":^)", "=]", "=)", ":-D", ":D", "=D", "=3", "-))", ":'-)", ":')" };
              sadEmoticons = new [] { "-(", ":(", ":-c", ":c", ":-<", ":<", ":-[", ":[", ":-||", ":{", ":@", ";(", ":'-(", ":'(", ":=(", "D:", "D8", "D;", "D=", ":-/", ":/", ":-.", ":\\", "=/", "=\\", ":L", "=L", ":S" };
            } // if

            foreach (string happy in happyEmoticons) {
              if (text.Contains(happy)) {
                StartOpening();

                found = true;

                break;
              } // if
            } // foreach

            // Sad faces are tried only if no happy face matched.
            if (!found) {
              foreach (string sad in sadEmoticons) {
                if (text.Contains(sad)) {
                  StartClosing();

                  found = true;

                  break;
                } // if
              } // foreach
            } // if
          } // if

          if (!found) {
            // Winks are tried only when neither a happy nor a sad face matched and the text holds
            // a semicolon or an asterisk.
            if (text.Contains(";") || text.Contains("*")) {
              if (winkEmoticons == null) {
                winkEmoticons = new [] { ";-)", ";)", "*-)", "*)", ";‑]", ";]", ";^)", ";>", ";D", ";3" };
              } // if

              foreach (string wink in winkEmoticons) {
                if (text.Contains(wink)) {
                  // A wink pulses only the upper timer, which narrows the right eye and moves the
                  // right eyebrow.
                  StartUpperPulse(1, 1);

                  found = true;

                  return;
                } // if
              } // foreach
            } // if
          } // if
        } // if
      } // if
    } // SetText

    /// <summary>
    /// Stops mouth movement at once. With typingLevel at 0, DrawMouth draws closed lips and no
    /// mouth inside.
    /// </summary>
    public void ClearText() {
      isTyping = false;
      typingLevel = 0;
    } // ClearText

    /// <summary>
    /// Runs every effect step once per frame. Happy then sad emphasis run last, so if both are
    /// active the sad step sees the happy step's change from the same frame.
    /// </summary>
    private void UpdateEffects() {
      UpdateBlink();
      UpdateFlashes();

      UpdatePulses();
      UpdateTyping();

      UpdateHappyEmphasis();
      UpdateSadEmphasis();
    } // UpdateEffects

    /// <summary>
    /// Stage machine for a smile. Stage 1 raises emphasisLevel at 2 per second (0 to 1 in 0.5 s),
    /// stage 2 holds for 0.6 s of wall-clock time, and stage 3 lowers it at 1 per second back to 0.
    /// At 60 fps, each frame in stage 1 adds about 0.033.
    /// </summary>
    private void UpdateHappyEmphasis() {
      if (happyStage <= 0) {
        return;
      }

      switch (happyStage) {
        case 1:
          // Based on frame time, so the ramp speed does not depend on frame rate; the hold below
          // uses DateTime.UtcNow instead.
          emphasisLevel += (2 * display.DeltaSeconds);

          // Clamps before changing stage, so the overshoot from a long frame never leaves the
          // range.
          if (emphasisLevel >= 1f) {
            emphasisLevel = 1f;

            happyHoldUntil = DateTime.UtcNow.AddSeconds(0.6d);

            happyStage = 2;
          } // if

          break;

        case 2:
          if (DateTime.UtcNow >= happyHoldUntil) {
            happyStage = 3;
          } // if

          break;

        case 3:
          emphasisLevel -= (1 * display.DeltaSeconds);

          if (emphasisLevel <= 0f) {
            emphasisLevel = 0f;

            happyStage = 0;
          } // if

          break;
      } // switch
    } // UpdateHappyEmphasis

    /// <summary>
    /// Mirror of the happy machine toward -1. It falls at 2 per second, holds for 1.5 s, then rises
    /// at 1 per second to 0. Starting from 0, it reaches -1 after 0.5 s and is back at 0 about 3 s
    /// after starting.
    /// </summary>
    private void UpdateSadEmphasis () {
      if (sadStage <= 0) {
        return;
      }

      switch (sadStage) {
        case 1:
          emphasisLevel -= (2 * display.DeltaSeconds);

          if (emphasisLevel <= -1f) {
            emphasisLevel = -1f;

            sadHoldUntil = DateTime.UtcNow.AddSeconds(1.5d);

            sadStage = 2;
          } // if

          break;

        case 2:
          if (DateTime.UtcNow >= sadHoldUntil) {
            sadStage = 3;
          } // if

          break;

        case 3:
          emphasisLevel += (1 * display.DeltaSeconds);

          if (emphasisLevel >= 0f) {
            emphasisLevel = 0f;

            sadStage = 0;
          } // if

          break;
      } // switch
    } // UpdateSadEmphasis

    /// <summary>
    /// Alternates between an open period of TimeUtil.A(2.4f, 4f, false) seconds and a closed period
    /// of TimeUtil.A(100, 150, false) milliseconds, checked against wall-clock time each frame.
    /// DrawEyes reads isBlinking.
    /// </summary>
    private void UpdateBlink () {
      if (BlinkEnabled) {
        if (!isBlinking) {
          if (DateTime.UtcNow > nextBlinkChange) {
            isBlinking = true;

            nextBlinkChange = DateTime.UtcNow.AddMilliseconds(TimeUtil.A(100, 150, false));
          } // if
        }
        else {
          if (DateTime.UtcNow > nextBlinkChange) {
            isBlinking = false;

            nextBlinkChange = DateTime.UtcNow.AddSeconds(TimeUtil.A(2.4f, 4f, false));
          } // if
        } // if
      } // if
    } // UpdateBlink

    /// <summary>
    /// Aims the pupils along the X and Y difference from origin to target, ignoring Z. invertY
    /// negates the Y difference for coordinate systems whose Y grows the opposite way from the
    /// screen.
    /// </summary>
    public void SetTiltFromPoints (Vector3 target, Vector3 origin, bool invertY, System.Nullable<float> strength = null) {
      if (invertY) {
        SetTiltNormalized(new Vector2(target.X - origin.X, -(target.Y - origin.Y)), strength);
      } else {
        SetTiltNormalized(new Vector2(target.X - origin.X, target.Y - origin.Y), strength);
      } // if
    } // SetTiltFromPoints
    
    /// <summary>
    /// Tilt from a screen point. X maps linearly across bounds: with a bounds X of 0 and width of
    /// 640, a point at 480 gives (480 - 320) / 320 = 0.5, and points outside give -1 or 1. Y is
    /// measured from the right eye centre over half the bounds height, so the right eye rectangle
    /// must already be laid out.
    /// </summary>
    public void SetTilt (Vector2 point, System.Nullable<float> strength = null) {
      if (point.X < bounds.X) {
        tiltX = -1f;
      } else if (point.X >= bounds.Right) {
        tiltX = 1f;
      } else {
        tiltX = (point.X - bounds.CenterX) / bounds.HalfWidth;
      } // if

      float eyeCentre = rightEyeArea.CenterY;

      if (point.Y < eyeCentre - bounds.HalfHeight) {
        tiltY = -1f;
      } else if (point.Y > eyeCentre + bounds.HalfHeight) {
        tiltY = 1;
      } else {
        tiltY = (point.Y - eyeCentre) / bounds.HalfHeight;
      } // if

      ScaleTilt(strength);
    } // SetTilt

    /// <summary>
    /// Divides the direction by its dominant component so that component ends at magnitude 1 and
    /// the other keeps its ratio. A zero vector resets the tilt instead of dividing by zero.
    /// </summary>
    public void SetTiltNormalized (Vector2 direction, System.Nullable<float> strength = null) {
      if (direction.X == 0 && direction.Y == 0) {
        ResetTilt();
        
        return;
      } // if
      
      if (MathUtil.A(direction.X) > MathUtil.A(direction.Y)) {
        // Y is divided before X in this branch because X is the divisor; dividing X first would
        // change the divisor before Y used it. The else branch does the same with the roles
        // swapped.
        direction.Y /= MathUtil.A(direction.X);
        direction.X /= MathUtil.A(direction.X);
      } else {
        direction.X /= MathUtil.A(direction.Y);
        direction.Y /= MathUtil.A(direction.Y);
      } // if

      tiltX = direction.X;
      tiltY = direction.Y;

      ScaleTilt(strength);
    } // SetTiltNormalized

    public void ResetTilt() {
      tiltX = 0;
      tiltY = 0;
    } // ResetTilt

    /// <summary>
    /// Looks straight down (tiltX 0, tiltY 1), then scales by strength.
    /// </summary>
    public void SetTiltDown (System.Nullable<float> strength = null) {
      tiltX = 0;
      tiltY = 1;
      
      ScaleTilt(strength);
    } // SetTiltDown

    /// <summary>
    /// A null strength leaves the tilt as it is; 0.5 halves both axes and 2 doubles them, with no
    /// clamp.
    /// </summary>
    private void ScaleTilt(System.Nullable<float> strength) {
      if (strength != null) {
        tiltX *= strength.Value;
        tiltY *= strength.Value;
      } // if
    } // ScaleTilt

    /// <summary>
    /// A new timer replaces any running upper pulse, restarting it; amount goes into BHL.
    /// </summary>
    public void StartUpperPulse (float amount = 1, float speed = 1) {
      upperPulse = new TimeUtil.Timer2(display) { BHL = amount, BHl = PulseRate, BHM = PulseRate, BHN = FeatureScale };
    } // StartUpperPulse

    public void StartLowerPulse (float amount = 1, float speed = 1) {
      lowerPulse = new TimeUtil.Timer2(display) { BHL = amount, BHl = PulseRate, BHM = PulseRate, BHN = FeatureScale };
    } // StartLowerPulse
    
    public void StartPulses (float amount = 1, float speed = 1) {
      StartUpperPulse(amount, speed);
      StartLowerPulse(amount, speed);
    } // StartPulses

    /// <summary>
    /// Flash timers use a BHN of 1, where pulses use FeatureScale.
    /// </summary>
    public void StartUpperFlash (float amount = 1, float speed = 1) {
      upperFlash = new TimeUtil.Timer2(display) { BHL = amount, BHl = FlashRate, BHM = FlashRate, BHN = 1d };
    } // StartUpperFlash

    public void StartLowerFlash (float amount = 1, float speed = 1) {
      lowerFlash = new TimeUtil.Timer2(display) { BHL = amount, BHl = FlashRate, BHM = FlashRate, BHN = 1d };
    } // StartLowerFlash

    public void StartFlashes (float amount = 1, float speed = 1) {
      StartUpperFlash(amount, speed);
      StartLowerFlash(amount, speed);
    } // StartFlashes

    /// <summary>
    /// Emphasis here means the pair of flashes, which raise both eyes and eyebrows.
    /// </summary>
    public void StartEmphasis (float amount = 1, float speed = 1) {
      StartFlashes(amount, speed);
    } // StartEmphasis

    /// <summary>
    /// Sets isHeld, which DrawEyes treats as a reason to draw the closed eyes.
    /// </summary>
    public void HoldOpen () {
      isHeld = true;
    } // HoldOpen

    public void ReleaseHold () {
      isHeld = false;
    } // ReleaseHold

    /// <summary>
    /// Drops a pulse timer once B() returns true, so the next layout returns to the resting eye
    /// height.
    /// </summary>
    private void UpdatePulses () {
      if (upperPulse != null && upperPulse.B()) {
        upperPulse = null;
      } // if

      if (lowerPulse != null && lowerPulse.B()) {
        lowerPulse = null;
      } // if
    } // UpdatePulses

    private void UpdateFlashes () {
      if (upperFlash != null && upperFlash.B()) {
        upperFlash = null;
      } // if

      if (lowerFlash != null && lowerFlash.B()) {
        lowerFlash = null;
      } // if
    } // UpdateFlashes

    /// <summary>
    /// Pulls the next mouth opening from typingSequence each frame and stops typing once the
    /// sequence reports it has finished. A missing sequence while typing is logged and treated as
    /// finished.
    /// </summary>
    private void UpdateTyping () {
      if (!isTyping) {
        return;
      } // if

      if (typingSequence == null) {
        Log2.LogNoteH(default);

        ClearText();

        return;
      } // if

      bool finished;

      typingLevel = typingSequence.NextValue(out finished);

      if (finished) {
        ClearText();
      } // if
    } // UpdateTyping

    /// <summary>
    /// Computes every feature rectangle from area, the settings and the live timers, then applies
    /// tilt and rebuilds the eyebrow quads. Run it each frame before drawing, because flashes,
    /// pulses and tilt are built into the rectangles here and nowhere else.
    /// </summary>
    public void LayoutBubble (in Dimension area) {
      // Padding is read from the unpadded area. When decor is active, this call also stores the
      // decor frame in balloonArea.
      System.Nullable<BubblePadding> padding = this.GetDecorPadding(in area);

      bounds = area;

      if (padding != null) {
        // Example: an area of (0, 0, 100, 100) with decor active gives paddings of 1, 4 and 4, so
        // bounds become X 1, W 98, Y 0 (top and bottom padding cancel) and H 96.
        bounds.X += padding.Value.paddingX;
        bounds.W -= (padding.Value.paddingX * 2);
        bounds.Y -= (padding.Value.paddingTop - padding.Value.paddingBottom);
        bounds.H -= padding.Value.paddingBottom;
      } // if

      // Snapshot of the padded size. ScaleArea uses it for every feature placed relative to bounds
      // rather than headArea.
      float width = bounds.W;
      float height = bounds.H;

      // Centres these templates horizontally before use. The value is rewritten on every call, so
      // it does not drift.
      jawTemplate.X = -jawTemplate.HalfWidth;
      beardTemplate.X = -beardTemplate.HalfWidth;
      moustacheTemplate.X = -moustacheTemplate.HalfWidth;
      noseTemplate.X = -noseTemplate.HalfWidth;
      mouthTemplate.X = -mouthTemplate.HalfWidth;

      // One body rectangle split at the bounds centre: the right-hand one ends at the centre and
      // the left-hand one starts there.
      rightBodyArea = ScaleArea(width, height, in bounds, in bodyTemplate);
      leftBodyArea = rightBodyArea;
      leftBodyArea.X = bounds.CenterX;
      rightBodyArea.Right = bounds.CenterX;

      // A settings.MouthSize of 1 gives 0.3, 2 gives 0 and 0 gives 0.6. The result changes the
      // outer edge height of each body half, anchored at the top.
      float outline = (2f - settings.MouthSize) * FeatureScale;

      rightBodyCorners = new FourCornerPoints(in rightBodyArea);
      leftBodyCorners = new FourCornerPoints(in leftBodyArea);

      if (outline != 0) {
        rightBodyCorners.ResizeLeftHeight(outline, FourCornerPoints.ResizeAnchor.Top);
        leftBodyCorners.ResizeRightHeight(outline, FourCornerPoints.ResizeAnchor.Top);
      } // if

      // MapSetting maps the 0..2 setting to 0..1 with 0.5 at 1, so headScale ranges from 0.9 to
      // 1.2 and is 1.05 at the middle setting. It widens the head, hair, beard, moustache, ears,
      // glasses, eye spacing and mouth.
      float headScale = MapSetting(ref settings.Face, 0, 1, 0.5f) * FeatureScale + 0.9f;
      headArea = bounds;
      headArea = DimensionExtensions.SetSizeAroundCenter2(in headArea, headScale, 1);

      verticalShift = 0;

      // Each factor below follows the same pattern: the setting is mapped to 0..1 with 0.5 in the
      // middle, then scaled and offset. At the middle setting, eyeWidth is 0.5 * 0.3 + 0.5 = 0.65
      // and eyeHeight is 0.9.
      float eyeWidth = MapSetting(ref settings.LegLength, 0, 1, 0.5f) * FeatureScale + 0.5f;
      float eyeHeight = MapSetting(ref settings.ArmLength, 0, 1, 0.5f) * 0.6f + 0.6f;
      float noseHeight = MapSetting(ref settings.ShoeSize, 0, 1, 0.5f) * 0.4f + 0.7f;
      float noseWidth = MapSetting(ref settings.BeltSize, 0, 1, 0.5f) * 0.4f + 0.6f;
      float noseOffset = MapSetting(ref settings.HatSize, 0, 1, 0.5f) * 0.04f - 0.03f;
      float mouthWidth = (MapSetting(ref settings.ScarfSize, 0, 1, 0.5f) * 0.5f + 0.6f) * headScale;
      float mouthHeight = MapSetting(ref settings.AccentSize, 0, 1, 0.5f) * MinorScale + 0.9f;
      float upperLipHeight = MapSetting(ref settings.CollarSize, 0, 1, 0.5f) * 0.4f + 0.8f;
      float lowerLipHeight = MapSetting(ref settings.CuffSize, 0, 1, 0.5f) * 0.8f + 0.7f;
      float glassesHeight = MapSetting(ref settings.StripeWidth, 0, 1, 0.5f) * 0.8f + 0.6f;
      // chin is 0.75 at the middle setting, so jawExtension = head height * 0.06 * 0.55. With a
      // 400-pixel head, that adds 13.2 pixels to the jaw, beard and moustache, and a quarter of it
      // moves the mouth down.
      float chin = MapSetting(ref settings.ChinSize, 0, 1, 0.5f) * 1.5f;
      float jawExtension = headArea.H * 0.06f * (chin - MinorScale);

      // The jaw and skin lines are placed from headArea, so they follow headScale; the other
      // features use bounds.
      jawArea = ScaleArea(headArea.W, headArea.H, in headArea, in jawTemplate);
      jawArea.H += jawExtension;

      Dimension lineArea = ScaleArea(headArea.W, headArea.H, in headArea, in lineTemplate);
      hairArea = ScaleArea(width, height, in bounds, in hairTemplate);
      beardArea = ScaleArea(width, height, in bounds, in beardTemplate);
      beardArea.H += jawExtension;
      moustacheArea = ScaleArea(width, height, in bounds, in moustacheTemplate);
      moustacheArea.H += jawExtension;
      rightEyebrowArea = ScaleArea(width, height, in bounds, in rightEyebrowTemplate);
      leftEyebrowArea = ScaleArea(width, height, in bounds, in leftEyebrowTemplate);

      {
        // Eyebrow spacing maps 0..2 to 0.8..1.3 with 1 in the middle, and goes in as the second
        // size factor for both eyebrows.
        float eyebrowSpacing = MapSetting(ref settings.EyeSpacing, 0.8f, 1.3f, 1);

        rightEyebrowArea = DimensionExtensions.SetSizeAroundCenter2(in rightEyebrowArea, 1, eyebrowSpacing);
        leftEyebrowArea = DimensionExtensions.SetSizeAroundCenter2(in leftEyebrowArea, 1, eyebrowSpacing);
      } // block

      rightEyeArea = ScaleArea(width, height, in bounds, in rightEyeTemplate);

      leftEyeArea = ScaleArea(width, height, in bounds, in leftEyeTemplate);
      // The left eye copies the right eye's Y and size so both start identical; only X comes from
      // its own template.
      leftEyeArea.Y = rightEyeArea.Y;
      leftEyeArea.W = rightEyeArea.W;
      leftEyeArea.H = rightEyeArea.H;

      float rightRaise;

      // A flash raises the top of the eye by BHQ times 0.3 of its height while the bottom stays
      // put, so Y decreases and H grows by the same amount.
      if (upperFlash != null) {
        rightRaise = upperFlash.BHQ * rightEyeArea.H * FeatureScale;

        rightEyeArea.Y -= rightRaise;
        rightEyeArea.H += rightRaise;
      } else {
        rightRaise = 0;
      } // if

      float leftRaise;

      if (lowerFlash != null) {
        leftRaise = lowerFlash.BHQ * leftEyeArea.H * FeatureScale;

        leftEyeArea.Y -= leftRaise;
        leftEyeArea.H += leftRaise;
      } else {
        leftRaise = 0;
      } // if

      float rightEyeHeight;

      // A pulse shrinks the eye height factor toward 0.1 using eyeHeight * 0.9 * (1 - BHQ) + 0.1.
      // With an eyeHeight of 0.9, a BHQ of 1 gives 0.1 and a BHQ of 0 gives 0.91.
      if (upperPulse != null) {
        rightEyeHeight = eyeHeight * (0.9f * (1f - upperPulse.BHQ)) + 0.1f;
      } else {
        rightEyeHeight = eyeHeight;
      } // if

      float leftEyeHeight;

      if (lowerPulse != null) {
        leftEyeHeight = eyeHeight * (0.9f * (1f - lowerPulse.BHQ)) + 0.1f;
      } else {
        leftEyeHeight = eyeHeight;
      } // if

      rightPupilArea = ScaleArea(width, height, in bounds, in rightPupilTemplate);
      leftPupilArea = ScaleArea(width, height, in bounds, in leftPupilTemplate);
      // Pupils follow half of the eye raise, staying inside the taller eye.
      rightPupilArea.Y -= rightRaise * 0.5f;
      leftPupilArea.Y -= leftRaise * 0.5f;

      // Horizontal offsets are taken as fractions of the hair width before the hair is widened by
      // headScale, then reapplied afterwards, so the spacing grows with the head. Example: a hair
      // centre of 320, a hair width of 200 and a right eye right edge of 290 give 0.15; with a
      // headScale of 1.1 the hair is 220 wide and the edge moves to 320 - 33 = 287.
      float rightEyebrowOffset = (hairArea.CenterX - rightEyebrowArea.Right) / hairArea.W;
      float leftEyebrowOffset = (leftEyebrowArea.X - hairArea.CenterX) / hairArea.W;
      float rightEyeOffset = (hairArea.CenterX - rightEyeArea.Right) / hairArea.W;
      float leftEyeOffset = (leftEyeArea.X - hairArea.CenterX) / hairArea.W;
      float rightPupilOffset = (hairArea.CenterX - rightPupilArea.CenterX) / hairArea.W;
      float leftPupilOffset = (leftPupilArea.CenterX - hairArea.CenterX) / hairArea.W;

      // The skin-line rectangle is cut into two halves so the left and right textures can be drawn
      // mirrored.
      leftLineArea = new Dimension(lineArea.X, lineArea.Y, lineArea.HalfWidth, lineArea.H);
      rightLineArea = new Dimension(lineArea.CenterX, lineArea.Y, lineArea.HalfWidth, lineArea.H);

      hairArea = DimensionExtensions.SetSizeAroundCenter2(in hairArea, headScale, 1);
      beardArea = DimensionExtensions.SetSizeAroundCenter2(in beardArea, headScale, 1);
      moustacheArea = DimensionExtensions.SetSizeAroundCenter2(in moustacheArea, headScale, 1);
      rightEyebrowArea.W *= headScale;
      leftEyebrowArea.W *= headScale;
      rightEyebrowArea.Right = hairArea.CenterX - rightEyebrowOffset * hairArea.W;
      leftEyebrowArea.X = hairArea.CenterX + leftEyebrowOffset * hairArea.W;
      rightEyeArea.W *= headScale;
      leftEyeArea.W *= headScale;
      rightEyeArea.Right = hairArea.CenterX - rightEyeOffset * hairArea.W;
      leftEyeArea.X = hairArea.CenterX + leftEyeOffset * hairArea.W;
      rightPupilArea.CenterX = hairArea.CenterX - rightPupilOffset * hairArea.W;
      leftPupilArea.CenterX = hairArea.CenterX + leftPupilOffset * hairArea.W;

      // eyeWidth and the pulse-adjusted heights are applied around each centre, after the
      // horizontal placement.
      rightEyebrowArea = DimensionExtensions.SetSizeAroundCenter2(in rightEyebrowArea, eyeWidth, 1);
      leftEyebrowArea = DimensionExtensions.SetSizeAroundCenter2(in leftEyebrowArea, eyeWidth, 1);
      rightEyeArea = DimensionExtensions.SetSizeAroundCenter2(in rightEyeArea, eyeWidth, rightEyeHeight);
      leftEyeArea = DimensionExtensions.SetSizeAroundCenter2(in leftEyeArea, eyeWidth, leftEyeHeight);
      rightPupilArea = DimensionExtensions.SetSizeAroundCenter2(in rightPupilArea, eyeWidth, rightEyeHeight);
      leftPupilArea = DimensionExtensions.SetSizeAroundCenter2(in leftPupilArea, eyeWidth, leftEyeHeight);

      // The left eyebrow and eye are mirrored from the right ones across bounds.CenterX, so the
      // pair ends up symmetric whatever the templates did. A centre of 320 and a right edge of 290
      // put the left X at 350.
      leftEyebrowArea.X = bounds.CenterX + (bounds.CenterX - rightEyebrowArea.Right);
      leftEyeArea.X = bounds.CenterX + (bounds.CenterX - rightEyeArea.Right);

      {
        float closedTop = FeatureScale;
        float closedBottom = 0.1f;

        // The closed-eye shape keeps the eye width and is cut down from the top by FeatureScale
        // and from the bottom by 0.1, both relative to the eye height.
        rightClosedEyeArea = DimensionExtensions.DeflateRelative(in rightEyeArea, 0, closedTop, 0, closedBottom);
        leftClosedEyeArea = DimensionExtensions.DeflateRelative(in leftEyeArea, 0, closedTop, 0, closedBottom);
      } // block

      rightEarArea = ScaleArea(width, height, in bounds, in rightEarTemplate);
      leftEarArea = ScaleArea(width, height, in bounds, in leftEarTemplate);

      {
        float earHeight = MapSetting(ref settings.HandSize, 0.8f, 1.2f, 1);
        float earWidth = MapSetting(ref settings.FootSize, 0.8f, 1.3f, 1);

        // Each ear is scaled from its outer top corner so it grows away from the head; earWidth
        // includes headScale.
        rightEarArea = DimensionExtensions.ScaleFromTopRight(in rightEarArea, earWidth * headScale, earHeight);
        leftEarArea = DimensionExtensions.ScaleFromTopLeft(in leftEarArea, earWidth * headScale, earHeight);
      } // block

      // The right ear's inner edge is pushed out from the centre by headScale, then the left ear
      // is mirrored from it.
      rightEarArea.Right = bounds.CenterX - (bounds.CenterX - rightEarArea.Right) * headScale;
      leftEarArea.X = bounds.CenterX + (bounds.CenterX - rightEarArea.Right);

      noseArea = ScaleArea(width, height, in bounds, in noseTemplate);
      noseArea = DimensionExtensions.SetSizeAroundCenter2(in noseArea, noseWidth, noseHeight);
      // noseOffset ranges from -0.03 to 0.01 and is -0.01 at the middle setting, which lifts the
      // nose by 1% of the bounds height.
      noseArea.Y += noseOffset * bounds.H;

      mouthArea = ScaleArea(width, height, in bounds, in mouthTemplate);
      mouthArea.Y += jawExtension / 4f;
      // mouthWidth already includes headScale; mouthHeight goes in as the second factor.
      mouthArea = DimensionExtensions.ScaleWidthAroundCenter(in mouthArea, mouthWidth, mouthHeight);

      // Each lip half is 40% of the mouth width and the halves meet at the mouth centre, so the
      // lips cover the middle 80%.
      upperLeftLipArea.W = mouthArea.W * 0.4f;
      upperLeftLipArea.X = mouthArea.CenterX - upperLeftLipArea.W;
      upperRightLipArea.W = upperLeftLipArea.W;
      upperRightLipArea.X = mouthArea.CenterX;
      lowerLeftLipArea.W = upperLeftLipArea.W;
      lowerLeftLipArea.X = upperLeftLipArea.X;
      lowerRightLipArea.W = upperRightLipArea.W;
      lowerRightLipArea.X = upperRightLipArea.X;
      // The upper lip height is mouth height * 0.3 * upperLipHeight, placed so that at an
      // upperLipHeight of 1 it ends at the mouth centre. Example: a mouth height of 40 and centre
      // of 200 give an upper lip 12 high, from 188 to 200. A lowerLipHeight of 1.1 (its middle
      // value) gives a lower lip 13.2 high starting at 200 - 3.2 = 196.8, overlapping the upper
      // lip.
      upperLeftLipArea.H = mouthArea.H * FeatureScale * upperLipHeight;
      upperLeftLipArea.Y = mouthArea.CenterY - mouthArea.H * FeatureScale * (upperLipHeight * 0.5f + 0.5f);
      upperRightLipArea.H = upperLeftLipArea.H;
      upperRightLipArea.Y = upperLeftLipArea.Y;
      lowerLeftLipArea.H = mouthArea.H * FeatureScale * lowerLipHeight;
      lowerLeftLipArea.Y = upperLeftLipArea.Bottom - mouthArea.H * 0.08f * upperLipHeight;
      lowerRightLipArea.H = lowerLeftLipArea.H;
      lowerRightLipArea.Y = lowerLeftLipArea.Y;

      // The mouth inside spans from the top of the upper lip to the bottom of the lower lip, so it
      // shows wherever the lips part.
      leftMouthInsideArea.X = upperLeftLipArea.X;
      leftMouthInsideArea.W = upperLeftLipArea.W;
      rightMouthInsideArea.X = upperRightLipArea.X;
      rightMouthInsideArea.W = upperRightLipArea.W;
      leftMouthInsideArea.Y = upperLeftLipArea.Y;
      leftMouthInsideArea.H = lowerLeftLipArea.Bottom - leftMouthInsideArea.Y;
      rightMouthInsideArea.H = leftMouthInsideArea.H;
      rightMouthInsideArea.Y = leftMouthInsideArea.Y;

      float mouthTop = mouthArea.Y + headArea.H * 0f;

      // Cuts the nose's bottom at the mouth top so the nose never reaches into the mouth.
      if (noseArea.Bottom >= mouthTop) {
        noseArea.Bottom = mouthTop;
      } // if

      rightGlassesArea = ScaleArea(width, height, in bounds, in glassesTemplate);
      rightGlassesArea = DimensionExtensions.SetSizeAroundCenter2(in rightGlassesArea, 1, glassesHeight);
      rightGlassesArea.W *= headScale;
      // The glasses are split at the bounds centre, like the body.
      leftGlassesArea = rightGlassesArea;
      leftGlassesArea.X = bounds.CenterX;
      rightGlassesArea.Right = bounds.CenterX;

      // Every feature is moved by the same verticalShift, so relative positions are kept.
      headArea.Y += verticalShift;
      jawArea.Y += verticalShift;
      leftLineArea.Y += verticalShift;
      rightLineArea.Y += verticalShift;
      hairArea.Y += verticalShift;
      beardArea.Y += verticalShift;
      moustacheArea.Y += verticalShift;
      rightEyebrowArea.Y += verticalShift;
      leftEyebrowArea.Y += verticalShift;
      rightEyeArea.Y += verticalShift;
      leftEyeArea.Y += verticalShift;
      rightClosedEyeArea.Y += verticalShift;
      leftClosedEyeArea.Y += verticalShift;
      rightPupilArea.Y += verticalShift;
      leftPupilArea.Y += verticalShift;
      rightEarArea.Y += verticalShift;
      leftEarArea.Y += verticalShift;
      noseArea.Y += verticalShift;
      mouthArea.Y += verticalShift;
      upperLeftLipArea.Y += verticalShift;
      upperRightLipArea.Y += verticalShift;
      lowerLeftLipArea.Y += verticalShift;
      lowerRightLipArea.Y += verticalShift;
      leftMouthInsideArea.Y += verticalShift;
      rightMouthInsideArea.Y += verticalShift;
      rightGlassesArea.Y += verticalShift;

      // The body quads are translated separately because they are corner points, not rectangles.
      Vector2 shift = new Vector2(0, verticalShift);
      rightBodyCorners.Translate(in shift);
      leftBodyCorners.Translate(in shift);
      // Tilt is applied after all pupil placement so its offsets are not undone; the eyebrow quads
      // are built last, from the final eyebrow rectangles.
      ApplyTilt();
      UpdateEyebrowCorners();
    } // LayoutBubble

    /// <summary>
    /// Moves both pupils by the tilt. The horizontal offset is tiltX * eye width * 0.18 and the
    /// vertical offset is tiltY * eye height * verticalFactor. The pupil on the side the tilt
    /// points to moves fully and the other moves 95% as far: an eye width of 50 and a tiltX of 1
    /// move the right pupil 9 pixels and the left 8.55.
    /// </summary>
    private void ApplyTilt() {
      float verticalFactor = 0.18f;

      if (tiltX < -0.5f) {
        // Only below -0.5 does this change the factor, by 0.1 * (0.5 + tiltX); at a tiltX of -1
        // the factor becomes 0.18 - 0.05 = 0.13.
        verticalFactor += 0.1f * (0.5f - -tiltX);
      } // if

      float offsetX = tiltX * rightEyeArea.W * 0.18f;
      float offsetY = tiltY * rightEyeArea.H * verticalFactor;

      if (offsetX != 0) { // X
        if (offsetX > 0) {
          rightPupilArea.X += offsetX;
          leftPupilArea.X += offsetX * 0.95f;
        } else {
          rightPupilArea.X += offsetX * 0.95f;
          leftPupilArea.X += offsetX;
        } // if
      } // if

      if (offsetY != 0) { // Y
        rightPupilArea.Y += offsetY;
        leftPupilArea.Y += offsetY;
      } // if
    } // ApplyTilt

    /// <summary>
    /// Rebuilds the eyebrow quads from the laid-out rectangles each time, so edge shifts never
    /// accumulate between frames. Flashes move edges toward smaller Y by BHQ times a fraction of
    /// half the eye height; pulses move one edge toward larger Y by BHQ times the full eye height.
    /// </summary>
    private void UpdateEyebrowCorners () {
      Vector2 offset;

      rightEyebrowCorners = new FourCornerPoints(in rightEyebrowArea);
      leftEyebrowCorners = new FourCornerPoints(in leftEyebrowArea);

      // With both flashes, the outer edges move by 0.7 and the inner edges by 0.3 of half the eye
      // height.
      if (upperFlash != null && lowerFlash != null) {
        offset = new Vector2(0f, -upperFlash.BHQ * rightEyeArea.HalfHeight * 0.7f);
        rightEyebrowCorners.ShiftRightEdge(in offset);

        offset = new Vector2(0f, -lowerFlash.BHQ * leftEyeArea.HalfHeight * 0.7f);
        leftEyebrowCorners.ShiftLeftEdge(in offset);

        offset = new Vector2(0f, -upperFlash.BHQ * rightEyeArea.HalfHeight * FeatureScale);
        rightEyebrowCorners.ShiftLeftEdge(in offset);

        offset = new Vector2(0f, -lowerFlash.BHQ * leftEyeArea.HalfHeight * FeatureScale);
        leftEyebrowCorners.ShiftRightEdge(in offset);
      } else if (upperFlash != null || lowerFlash != null) {
        if (upperFlash != null) {
          offset = new Vector2(0f, -upperFlash.BHQ * rightEyeArea.HalfHeight * 0.7f);
          rightEyebrowCorners.ShiftLeftEdge(in offset);

          offset = new Vector2(0f, -upperFlash.BHQ * rightEyeArea.HalfHeight * FeatureScale);
          rightEyebrowCorners.ShiftRightEdge(in offset);
        } // if

        if (lowerFlash != null) {
          offset = new Vector2(0f, -lowerFlash.BHQ * leftEyeArea.HalfHeight * 0.7f);
          leftEyebrowCorners.ShiftRightEdge(in offset);

          offset = new Vector2(0f, -lowerFlash.BHQ * leftEyeArea.HalfHeight * FeatureScale);
          leftEyebrowCorners.ShiftLeftEdge(in offset);
        } // if
      } // if

      // Each pulse pushes the outer edge of its matching eyebrow toward larger Y as the eye
      // narrows.
      if (upperPulse != null) {
        offset = new Vector2(0f, upperPulse.BHQ * rightEyeArea.H);
        rightEyebrowCorners.ShiftRightEdge(in offset);
      } // if

      if (lowerPulse != null) {
        offset = new Vector2(0f, lowerPulse.BHQ * leftEyeArea.H);
        leftEyebrowCorners.ShiftLeftEdge(in offset);
      } // if
    } // UpdateEyebrowCorners

    /// <summary>
    /// Places a template relative to a reference rectangle, using a width and height passed
    /// separately. Example: bounds of (0, 0, 640, 480) with rightEyeTemplate give X 0.337 * 640 =
    /// 215.68, Y 0.432 * 480 = 207.36, W 640 * 0.132 = 84.48 and H 480 * 0.067 = 32.16.
    /// </summary>
    private static Dimension ScaleArea(float width, float height, in Dimension area, in Dimension adjust) {
      return new Dimension(
        area.X + adjust.X * width,
        area.Y + adjust.Y * height,
        area.W * (1f + adjust.W),
        area.H * (1f + adjust.H)
      );
    } // ScaleArea

    /// <summary>
    /// Builds default settings and colours. The feature rectangles keep their default values until
    /// the first LayoutBubble, ShowBubble or ApplySettings call.
    /// </summary>
    public SpeechBubble(DisplayProfile display, TextRenderer textRenderer, AvatarTextures textures) {
      this.display = display;
      this.textRenderer = textRenderer;
      this.textures = textures;

      Initialise();

      InitialiseExtras();
    } // SpeechBubble

    /// <summary>
    /// Switching textures re-derives every cached colour.
    /// </summary>
    public void SetSkin (AvatarTextures textures) {
      this.textures = textures;

      RefreshAll();
    } // SetSkin

    /// <summary>
    /// Only swaps the renderer; existing segments keep the widths measured with the old one.
    /// </summary>
    public void SetPainter (TextRenderer textRenderer) {
      this.textRenderer = textRenderer;
    } // SetPainter

    private void Initialise() {
      settings = new AvatarData();

      RefreshAll();
    } // Initialise

    /// <summary>
    /// Loads settings text from path. A parse failure, or a Version other than 2, replaces the
    /// settings with defaults, hides the avatar and returns false. Success validates the items,
    /// shows the avatar and returns true. In both cases ApplySettings lays out again and refreshes
    /// the colours.
    /// </summary>
    public bool LoadSettings (string path) {
      if (settings == null) {
        settings = new AvatarData();
      } // if

      string text = FileStore.c(path);

      if (!settings.ParseAvatarText(text)) {
        settings = new AvatarData();

        ApplySettings(false);

        return false;
      } // if

      if (settings.Version != 2) {
        Log2.LogStep($"Bad version: {2.ToString()}");

        settings = new AvatarData();

        ApplySettings(false);

        return false;
      } // if

      settings.ValidateItems();

      ApplySettings(true);

      return true;
    } // LoadSettings

    /// <summary>
    /// Items are validated before the text is built; the result of FileStore.A is returned.
    /// </summary>
    public bool SaveSettings (string path) {
      settings.ValidateItems();

      return FileStore.A(path, settings.ToAvatarText(null));
    } // SaveSettings

    /// <summary>
    /// A null argument leaves isShown as it was. The method recomputes the jaw index, lays out
    /// again at the current bounds and refreshes the colours.
    /// </summary>
    public void ApplySettings (System.Nullable<bool> shown = null) {
      if (shown != null) {
        isShown = shown.Value;
      } // if
      
      UpdateSpriteIndex();
      LayoutBubble(in bounds);

      RefreshAll();
    } // ApplySettings

    public void Hide () {
      isShown = false;
    } // Hide

    /// <summary>
    /// Randomises the settings and hides the avatar, refreshing the jaw index and colours; the
    /// layout waits for the next LayoutBubble.
    /// </summary>
    public void ResetAndHide() {
      settings.Randomise();
      isShown = false;
      
      UpdateSpriteIndex();
      RefreshAll();
    } // ResetAndHide

    /// <summary>
    /// A ShirtStyle of 9 or more forces jaw 1; below that, the jaw comes from
    /// settings.EyebrowStyle.
    /// </summary>
    public void UpdateSpriteIndex () {
      if (settings.ShirtStyle >= 9) {
        jawIndex = 1;
      } else {
        jawIndex = settings.EyebrowStyle;
      } // if
    } // UpdateSpriteIndex

    /// <summary>
    /// Piecewise-linear map of a 0..2 setting, where 0 gives min, 1 gives middle and 2 gives max.
    /// With 0.8, 1.3 and 1, a setting of 0.5 gives 0.9 and 1.5 gives 1.15. A value outside 0..2 is
    /// logged and written back through the ref as 1, so the stored setting is corrected too.
    /// </summary>
    private float MapSetting (ref float setting, float min, float max, float middle = 1f) {
      if (setting < 0 || setting > 2) {
        Log2.LogStep($"Bad setting: {setting.ToString()}");
        
        setting = 1;
      } // if

      if (setting == 1) {
        return middle;
      } // if

      if (setting < 1) {
        return (middle - min) * setting + min;
      } // if

      return (max - middle) * (setting - 1f) + middle;
    } // MapSetting

    /// <summary>
    /// Linear search for the tone whose Code equals code. Any failure is logged and returns -1.
    /// </summary>
    private int IndexOfTone (AvatarData.SkinTone[] tones, ScreenId code) {
      if (ArrayUtil.A(tones, false)) {
        Log2.LogNoteH(default);

        return -1;
      } // if

      if (!code.a()) {
        Log2.LogStep("No id.");

        return -1;
      } // if

      for (int index = 0; index < tones.Length; index++) {
        if (code == tones[index].Code) {
          return index;
        } // if
      } // for

      Log2.LogStep($"Id not found: {code.ToString()}");

      return -1;
    } // IndexOfTone

    /// <summary>
    /// The same search as IndexOfTone, but returns the tone colour and falls back to Colour.Black.
    /// </summary>
    private ColourRGB ColourOfTone (AvatarData.SkinTone[] tones, ScreenId code) {
      if (ArrayUtil.A(tones, false)) {
        Log2.LogNoteH(default);

        return Colour.Black;
      } // if
      
      if (!code.a()) {
        Log2.LogStep("No id.");

        return Colour.Black;
      } // if

      for (int index = 0; index < tones.Length; index++) {
        if (code == tones[index].Code) {
          return tones[index].Colour;
        } // if
      } // for

      Log2.LogStep($"Id not found: {code.ToString()}");
      
      return Colour.Black;
    } // ColourOfTone

    /// <summary>
    /// Replaces the settings with defaults and refreshes the colours; no layout runs here.
    /// </summary>
    public void ResetSettings() {
      settings = new AvatarData();

      RefreshAll();
    } // ResetSettings

    /// <summary>
    /// Per-frame step that changes state only and draws nothing.
    /// </summary>
    public void Update () {
      UpdateEffects();

      UpdateSegments();
    } // Update

    /// <summary>
    /// Lays out, then draws, in one call. With fitSquare, an area that is not square, or any area
    /// when widescreen is set, goes through FitSquare first; for example, an 800 by 600 area
    /// becomes (100, 0, 600, 600).
    /// </summary>
    public void ShowBubble (in Dimension area, bool fitSquare = false, bool onScreen = true, bool drawText = true, bool widescreen = false) {
      if (fitSquare) {
        if (widescreen || area.W != area.H) {
          Dimension square = FitSquare(in area, widescreen);

          LayoutBubble(in square);
        } else {
          LayoutBubble(in area);
        } // if
      } else {
        LayoutBubble(in area);
      } // if

      DrawAll(onScreen, drawText);
    } // ShowBubble

    /// <summary>
    /// Lays out like ShowBubble but draws only the decor, with no text and no avatar.
    /// </summary>
    public void ShowBubbleSimple (in Dimension area, bool fitSquare = false, bool onScreen = true) {
      if (fitSquare && area.W != area.H) {
        Dimension square = FitSquare(in area);
      
        LayoutBubble(in square);
      } else {
        LayoutBubble(in area);
      } // if

      DrawAll(onScreen, false, true, false);
    } // ShowBubbleSimple

    /// <summary>
    /// Draws only the marker box over the area or its centred square; no layout runs.
    /// </summary>
    public void ShowBubbleWithColour (in Dimension area, bool fitSquare = false, bool onScreen = true, System.Nullable<ColourRGBA> colour = null) {
      if (fitSquare && area.W != area.H) {
        Dimension square = FitSquare(in area);
      
        DrawBox(in square, onScreen, colour);
      } else {
        DrawBox(in area, onScreen, colour);
      } // if
    } // ShowBubbleWithColour

    /// <summary>
    /// Returns a square of the shorter side, centred along the longer one. Only when widescreen is
    /// set and display.F(DisplayProfile.Layout.Unset) is true is the square widened about its
    /// centre by 1.7777779, so a 600-pixel square becomes about 1066.7 wide.
    /// </summary>
    private Dimension FitSquare (in Dimension area, bool widescreen = false) {
      if (!widescreen || !display.F(DisplayProfile.Layout.Unset)) {
        if (area.W < area.H) {
          return new Dimension(area.X, area.CenterY - area.HalfWidth, area.W, area.W);
        } else {
          return new Dimension(area.CenterX - area.HalfHeight, area.Y, area.H, area.H);
        } // if
      } // if

      if (area.W < area.H) {
        Dimension tall = new Dimension(area.X, area.CenterY - area.HalfWidth, area.W, area.W);

        return DimensionExtensions.ScaleWidthAroundCenter(in tall, 1.7777779f);
      } // if

      Dimension wide = new Dimension(area.CenterX - area.HalfHeight, area.Y, area.H, area.H);

      return DimensionExtensions.ScaleWidthAroundCenter(in wide, 1.7777779f);
    } // FitSquare

    /// <summary>
    /// Re-derives all cached colours from the settings. Call it after any settings change, or
    /// drawing keeps the old colours.
    /// </summary>
    public void RefreshAll () {
      RefreshBaseColours();
      RefreshAccentColours();
      RefreshFillColour();
      RefreshWhiteColours();
    } // RefreshAll

    internal void RefreshBaseColours() {
      skinColour = AvatarData.SkinColours[settings.SkinIndex];
      skinColour = skinColour.a(settings.EyeSize * 0.1f);
      skinColour = skinColour.b(settings.NoseSize * MinorScale);

      // The alpha is 0.2 plus 0.8 times the amount, so 0 gives 0.2 and 1 gives 1.
      lineColour = new ColourRGBA(in skinColour, MinorScale + settings.DetailAmount * 0.8f);
      frecklesColour = new ColourRGBA(in skinColour, MinorScale + settings.MarkAmount * 0.8f);
      upperLipColour = ColourRgbaConverter.a(MathUtil.A((ColourRGBA) upperLipTint, (ColourRGBA) skinColour, 0.6f));
      lowerLipColour = ColourRgbaConverter.a(MathUtil.A((ColourRGBA) lowerLipTint, (ColourRGBA) skinColour, 0.6f));
    } // RefreshBaseColours

    internal void RefreshAccentColours() {
      // The hair colour starts from the Backgrounds tone matching settings.BackgroundCode, or from
      // black when no tone matches.
      hairColour = ColourOfTone(AvatarData.Backgrounds, settings.BackgroundCode);
      hairColour = hairColour.B(settings.EarSize * MinorScale);
      hairColour = hairColour.b(settings.CheekSize * 0.5f);
      
      // LipWidth values below 0.5 and from 0.5 up pick different MathUtil.A inputs. Below 0.5 the
      // inputs are black, the hair colour and LipWidth + 0.5; from 0.5 up they are the hair
      // colour, white and (LipWidth - 0.5) * 1.2.
      if (settings.LipWidth < 0.5f) {
        beardColour = MathUtil.A((ColourRGBA) Colour.Black, (ColourRGBA) hairColour, settings.LipWidth + 0.5f);
      } else {
        beardColour = MathUtil.A((ColourRGBA) hairColour, (ColourRGBA) Colour.White, (settings.LipWidth - 0.5f) * 1.2f);
      } // if

      // Beard alpha: styles 14 and up are opaque, and styles 4, 5 and 13 keep 0.8 plus a fifth of
      // the existing alpha. All other styles use LipHeight * 0.8 + 0.2.
      if (settings.ShirtStyle >= 14) {
        beardColour.A = 1;
      } else if (settings.ShirtStyle == 4 || settings.ShirtStyle == 5 || settings.ShirtStyle == 13) {
        beardColour.A = 0.8f + (beardColour.A * MinorScale);
      } else {
        beardColour.A = (settings.LipHeight * 0.8f) + MinorScale;
      } // if

      ColourRGB eyebrowBase = hairColour.B(settings.EyeOpenness * 0.15f);
      
      // The alpha falls from 1 at an EyeTilt of 0 to 0.5 at an EyeTilt of 1.
      eyebrowColour = new ColourRGBA(in eyebrowBase, (1 - settings.EyeTilt) * 0.5f + 0.5f);
    } // RefreshAccentColours

    internal void RefreshFillColour() {
      // The glasses colour comes from the palette, with alpha StripeSize * 0.8 + 0.2.
      glassesColour = new ColourRGBA(in AvatarData.PaletteColours[settings.PaletteIndex], settings.StripeSize * 0.8f + MinorScale);
    } // RefreshFillColour

    internal void RefreshWhiteColours() {
      eyeWhiteColour = Colour.White.B(MinorScale);
      mouthInsideColour = Colour.White;
    } // RefreshWhiteColours

    /// <summary>
    /// Sets the static flag for every instance; this class has no way to turn it off.
    /// </summary>
    public static void FlipLayout () {
      isFlipped = true;
    } // FlipLayout

    private void InitialiseExtras () {
    } // InitialiseExtras

    public void SetSourceProvider (EmoteProvider provider) {
      emoteProvider = provider;
    } // SetSourceProvider

    public void SetAnchorSide (System.Nullable<BubbleSide> side) {
      anchorSide = side;
    } // SetAnchorSide

    public void SetScaleOverride (System.Nullable<float> scale) {
      textScale = scale;
    } // SetScaleOverride

    /// <summary>
    /// True from the first Say until the last segment expires or Say(null) is called.
    /// </summary>
    public bool HasSegments () {
      return (segments != null);
    } // HasSegments

    /// <summary>
    /// Replaces whatever is being said with one timed segment. Null text clears the segments and
    /// stops the mouth; text for which StringUtil.A is true is logged and ignored. The text is
    /// wrapped, each line is tokenized for emoticons and measured, and the segment gets a timer
    /// whose length grows with its content. instant zeroes the timer's BHQ and BHL after creation.
    /// </summary>
    public void Say (string text, System.Nullable<BubbleSide> side = null, double extraSeconds = 0, System.Nullable<float> scale = null, System.Nullable<float> opacity = null, bool detectEmotion = false, System.Nullable<float> durationScale = null, bool instant = false) {
      if (text == null) {
        segments?.Clear();

        segments = null;

        ClearText();

        return;
      } // if
      
      if (StringUtil.A(text)) {
        Log2.LogNoteD(default);

        return;
      } // if

      if (segments == null) {
        segments = new List<BubbleSegment>();
      } else {
        segments.Clear();
      } // if

      float lineScale = 1f;

      if (scale != null) {
        // A non-positive scale counts as no scale, so DrawSegments falls back to 1.
        if (scale.Value <= 0f) {
          scale = null;
        } // if
      } // if

      // Lines are wrapped at 200 with a line scale of 1. An empty wrap result stops typing and
      // returns without adding a segment.
      LocalizedText[] wrapped = TextWrapper.WrapText(text, 200, lineScale, textRenderer); // Determine glyphs of words and lines.

      if (ArrayUtil.A<LocalizedText>(wrapped, false)) {
        ClearText();

        return;
      } // if

      BubbleSegment segment = new BubbleSegment() {
        lines = new BubbleLine[wrapped.Length]
      };

      for (int index = 0; index < wrapped.Length; index++) {
        // Each line keeps both the wrapped text and its token list. When the tokenizer returns
        // null, the plain text is drawn instead.
        segment.lines[index] = new BubbleLine() {
          glyphs = EmoticonPanel.Tokenize(wrapped[index].Value),
          word = wrapped[index]
        };

        if (segment.lines[index].glyphs == null) {
          segment.lines[index].word = wrapped[index];
        } // if
      } // for

      // Measuring needs the lines built above; maxLineWidth later sizes the balloon.
      segment.MeasureSegment(textRenderer);

      int emoteCount = 0;

      foreach (BubbleLine line in segment.lines) {
        emoteCount += line.CountEmotes();
      } // foreach

      // Three seconds plus 0.07 per counted slot or character, so 40 characters give 5.8 s.
      // extraSeconds is then added, and durationScale multiplies the sum.
      double duration = 3d + (emoteCount * 0.07d);

      if (duration < 1) {
        duration = 1;
      } // if

      duration += extraSeconds;

      if (durationScale != null) {
        duration *= durationScale.Value;
      } // if

      // BHN carries the duration; BHl and BHM are both 5.
      segment.tween = new TimeUtil.Timer2(display) {
        BHl = 5f,
        BHM = 5f,
        BHN = duration
      };

      segment.anchor = side;
      segment.scale = scale;
      segment.opacity = opacity;

      segments.Add(segment);

      if (instant) {
        segment.tween.BHQ = 0f;
        segment.tween.BHL = 0f;
      } // if

      // Mouth movement and emotion detection start only when StringUtil.a is true for the text.
      if (StringUtil.a(text)) {
        SetText(text, detectEmotion);
      } // if
    } // Say

    /// <summary>
    /// Removes segments whose timer B() returns true. Once the list is empty it is set to null and
    /// the mouth stops.
    /// </summary>
    private void UpdateSegments () {
      if (segments == null) {
        return;
      } // if

      for (int index = 0; index < segments.Count; index++) {
        if (segments[index].tween?.B() == true) {
          segments.RemoveAt(index);

          if (segments.Count == 0) {
            segments = null;

            ClearText();

            return;
          } // if
        } // if
      } // for
    } // UpdateSegments

    /// <summary>
    /// Draws the first segment as a balloon whose bottom sits at the mouth top, beside the jaw,
    /// then draws its text or a single large emoticon. The alpha is the timer's BHQ times the
    /// segment opacity.
    /// </summary>
    private void DrawSegments (bool onScreen) {
      if (segments == null) {
        return;
      } // if

      if (textRenderer == null) {
        return;
      } // if
      
      BubbleSegment segment = segments[0];
      float alpha = segment.tween.BHQ;

      if (segment.opacity != null) {
        alpha *= segment.opacity.Value;
      } // if

      // Side priority: the segment's own anchor first, then anchorSide, then position. On screen,
      // a bounds centre at X 320 or more puts the balloon on the left; off screen, a centre above
      // 0 does.
      bool toLeft = false;

      if (segment.anchor != null) {
        if (segment.anchor.Value == BubbleSide.Left) {
          toLeft = true;
        } // if
      } else if (anchorSide != null) {
        if (anchorSide.Value == BubbleSide.Left) {
          toLeft = true;
        } // if
      } else if ((onScreen && bounds.CenterX >= 320f) || (!onScreen && bounds.CenterX > 0f)) {
        toLeft = true;
      } // if

      BlendModes.ScreenCornerPoints? corners = null;
      // The scale starts at 1, takes a positive segment scale, then is multiplied by textScale.
      Vector2 scale = new Vector2(1, 1);

      if (segment.scale != null) {
        if (segment.scale.Value > 0f) {
          scale = new Vector2(segment.scale.Value, segment.scale.Value);
        } // if
      } // if

      if (textScale != null) {
        scale *= textScale.Value;
      } // if
      
      // Off screen, scale.X is passed by ref to display.a, and both axes are multiplied by seven
      // times the screen quad size over the ScreenMetrics.a() size. The quad comes from
      // RenderState.a(0f) and is reused for the edge tests below.
      if (!onScreen) {
        display.a(ref scale.X);
        
        corners = display.RenderState.a(0f);

        float leftX = (corners.Value.BottomLeft.X + corners.Value.TopLeft.X) / 2f;
        float screenWidth = MathUtil.A((corners.Value.BottomRight.X + corners.Value.TopRight.X) / 2f - leftX);
        float topY = (corners.Value.TopLeft.Y + corners.Value.TopRight.Y) / 2f;
        float screenHeight = MathUtil.A((corners.Value.BottomLeft.Y + corners.Value.BottomRight.Y) / 2f - topY);

        scale.X *= (screenWidth * 7) / display.ScreenMetrics.a().W;
        scale.Y *= (screenHeight * 7) / display.ScreenMetrics.a().H;
      } // if

      // A segment of exactly one line holding exactly one token with an EmoticonCode is drawn as
      // one large emoticon instead of text.
      bool singleEmote = (ArrayUtil.B<BubbleLine>(segment.lines, false) == 1 && ListUtil.B<EmoticonPanel.EmoticonToken>(segment.lines[0].glyphs, false) == 1 && segment.lines[0].glyphs[0].EmoticonCode != null);

      float lineHeight;
      Size size;

      if (!singleEmote) {
        // Text balloon size: the width is bounds width * 0.01 * maxLineWidth * scale plus a margin
        // of a quarter of the bounds width, multiplied by 1.5 for two lines and 2.25 for three or
        // more. Example: bounds of 400 by 300, a maxLineWidth of 50, a scale of 1 and two lines
        // give a line height of 60, a width of 200 + 150 = 350 and a height of 120 + 60 = 180.
        lineHeight = bounds.H * MinorScale * scale.Y;
        float extraWidth = bounds.W * 0.25f * scale.X;

        if (segment.lines.Length > 1) {
          extraWidth *= 1.5f;
        } // if

        if (segment.lines.Length > 2) {
          extraWidth *= 1.5f;
        } // if

        float extraHeight = bounds.H * MinorScale;

        size = new Size(bounds.W * 0.01f * segment.maxLineWidth * scale.X + extraWidth, lineHeight * segment.lines.Length + extraHeight);
      } else {
        // A single emoticon gets 0.35 of the bounds height, and on screen its width passes through
        // display.A.
        lineHeight = bounds.H * 0.35f * scale.X;
        float emoteWidth = lineHeight;

        if (onScreen) {
          display.A(ref emoteWidth);
        } // if

        size = new Size(emoteWidth, lineHeight);
      } // if
      
      // The balloon's bottom sits at the mouth top and its near edge at the jaw's left or right
      // edge.
      float left = jawArea.X;
      float right = jawArea.Right;
      float top = mouthArea.Y;

      // On screen, the side is switched when the balloon would leave the screen, then the top and
      // the chosen edge are clamped into the screen metrics.
      if (onScreen) {
        if (toLeft && jawArea.X - size.W < 0f) {
          toLeft = false;
        } // if

        if (!toLeft && jawArea.Right + size.W > display.ScreenMetrics.a().W) {
          toLeft = true;
        } // if

        if (top - size.H < 0f) {
          top = size.H;
        } // if

        if (top > display.ScreenMetrics.a().H) {
          top = display.ScreenMetrics.a().H;
        } // if

        if (toLeft) {
          if (left - size.W < 0f) {
            left = size.W;
          } // if
        } else {
          if (right + size.W > display.ScreenMetrics.a().W) {
            right = display.ScreenMetrics.a().W - size.W;
          } // if

          if (right < 0f) {
            right = 0f;
          } // if
        } // if
      } else {
        // Off screen, both candidate boxes are converted through Texture.a and shifted by the
        // render translation. They are then compared with the screen quad edges at their centre
        // height; the side flips, or the anchor shifts by the overflow.
        Dimension leftBox = new Dimension(left - size.W, top - size.H, size.W, size.H);
        Dimension rightBox = new Dimension(right, top - size.H, size.W, size.H);

        Dimension leftScreen = Texture.a(display, in leftBox);
        Dimension rightScreen = Texture.a(display, in rightBox);

        Vector3 offset = display.RenderState.ag().Translation;

        leftScreen = DimensionExtensions.Translate(in leftScreen, offset.X, offset.Y);
        rightScreen = DimensionExtensions.Translate(in rightScreen, offset.X, offset.Y);

        BlendModes.ScreenCornerPoints screenCorners = corners.Value;

        Vector3 leftEdge = MathUtil.a(in screenCorners.BottomLeft, in screenCorners.TopLeft, leftScreen.CenterY);
        Vector3 rightEdge = MathUtil.a(in screenCorners.BottomRight, in screenCorners.TopRight, rightScreen.CenterY);
        Vector3 topEdge = MathUtil.A(in screenCorners.TopLeft, in screenCorners.TopRight, rightScreen.X);
        Vector3 bottomEdge = MathUtil.A(in screenCorners.BottomLeft, in screenCorners.BottomRight, rightScreen.X);

        if (!toLeft && rightScreen.Right > rightEdge.X) {
          toLeft = true;
        } // if

        if (toLeft && leftScreen.X < leftEdge.X) {
          toLeft = false;
        } // if
        
        if (!toLeft && rightScreen.X < leftEdge.X) {
          float overflow = leftEdge.X - rightScreen.X;

          right += overflow;
        } // if

        if (toLeft && leftScreen.Right > rightEdge.X) {
          float overflow = (rightEdge.X - leftScreen.Right);

          left += overflow;
        } // if
        
        Dimension chosen;

        if (toLeft) {
          chosen = leftScreen;
        } else {
          chosen = rightScreen;
        } // if

        // Vertical overflow of the chosen box past the top and bottom edge points shifts top by
        // that overflow.
        if (chosen.Bottom > topEdge.Y) {
          float overflow = chosen.Bottom - topEdge.Y;

          top += overflow;
        } // if

        if (chosen.Y < bottomEdge.Y) {
          float overflow = chosen.Y - bottomEdge.Y;

          top += overflow;
        } // if
      } // if

      if (toLeft) {
        balloonArea = new Dimension(left - size.W, top - size.H, size.W, size.H);
      } else {
        balloonArea = new Dimension(right, top - size.H, size.W, size.H);
      } // if

      // The balloon is drawn before the text so the text lands on top.
      DrawBalloon(0, in balloonArea, alpha, toLeft, onScreen);

      EmoticonPanel emotes = emoteProvider?.Invoke();

      if (!singleEmote || emotes == null) {
        // Text is white normally and black when the static flip flag is set, both drawn with the
        // segment alpha.
        if (isFlipped) {
          textRenderer.SetColourComponents(0f, 0f, 0f, alpha);
        } else {
          textRenderer.SetColourComponents(1f, 1f, 1f, alpha);
        } // if

        // Uses the same bounds * 0.01 * scale units that sized the balloon, so the text fits the
        // measured width.
        textRenderer.SetScaleInUnits(bounds.W * 0.01f * scale.X, bounds.H * 0.01f * scale.Y);

        // Lines are centred as a block: with three lines of height 60, the first sits 60 above the
        // balloon centre.
        float lineY = balloonArea.CenterY;

        if (segment.lines != null) {
          lineY -= (lineHeight * (segment.lines.Length - 1) / 2);
        } // if

        if (onScreen) {
          textRenderer.BeginDrawing(1, true);
        } else {
          textRenderer.BeginDrawingPure();
        } // if

        foreach (BubbleLine line in segment.lines) {
          // Plain text stays in the open text batch. An emoticon line ends the batch, lets the
          // panel lay out its tokens in a row one line high, then reopens the batch in the same
          // mode.
          if (line.glyphs == null || emotes == null) {
            textRenderer.DrawTextCentred(balloonArea.CenterX, lineY, line.word, false);
          } else {
            textRenderer.EndDrawing();

            float rowHeight = lineHeight;

            Dimension row = new Dimension(balloonArea.X, lineY - (rowHeight / 2), balloonArea.W, rowHeight);

            emotes.LayoutTokens(textRenderer, row, TextRenderer.HorizontalAlign.Centre, line.glyphs, alpha, onScreen, onScreen);

            if (onScreen) {
              textRenderer.BeginDrawing(1, true);
            } else {
              textRenderer.BeginDrawingPure();
            } // if
          } // if

          lineY += lineHeight;
        } // foreach

        textRenderer.EndDrawing();
      } else {
        // A single emoticon fills the balloon minus a border of a fifth of the balloon's height.
        Dimension emoteArea = DimensionExtensions.Deflate(in balloonArea, balloonArea.H * MinorScale);
        
        emotes.DrawEmoticon(segment.lines[0].glyphs[0].EmoticonCode.Value, emoteArea, alpha, onScreen);
      } // if
    } // DrawSegments

    /// <summary>
    /// Picks frame variant * 2, plus 1 when flipped. A left-side balloon uses the strip coordinates
    /// and a right-side balloon the flipped ones, drawn with alpha. A missing layer or an
    /// out-of-range index draws nothing.
    /// </summary>
    private void DrawBalloon (int variant, in Dimension area, float alpha, bool toLeft, bool onScreen) {
      if (textures.SpeechBalloonsLayer == null) {
        return;
      } // if

      int index = variant * 2;

      if (isFlipped) {
        index += 1;
      } // if

      if (index < 0 || index >= textures.FrameStripCoords.Length) {
        return;
      } // if

      display.RenderState.A(false, false);

      textures.SpeechBalloonsLayer.A(alpha);

      if (toLeft) {
        textures.SpeechBalloonsLayer.A(in textures.FrameStripCoords[index], false);
      } else {
        textures.SpeechBalloonsLayer.A(in textures.FrameStripFlippedCoords[index], false);
      } // if

      // Larger balloons take the call with extra arguments, passing FlashRate on screen and 2 off
      // screen. Balloons up to 50 pixels wide on screen, or 5 off screen, take the plain call.
      if (onScreen) {
        if (area.W > 50) {
          textures.SpeechBalloonsLayer.A(in area, FlashRate, 0.4f, true, false, onScreen);
        } else {
          textures.SpeechBalloonsLayer.A(in area, onScreen);
        } // if
      } else {
        if (area.W > 5) {
          textures.SpeechBalloonsLayer.A(in area, 2, 0.4f, true, false, onScreen);
        } else {
          textures.SpeechBalloonsLayer.A(in area, onScreen);
        } // if
      } // if

      display.RenderState.p();
    } // DrawBalloon

    /// <summary>
    /// Draws the decor, then the avatar layers in a fixed back-to-front order, then the speech
    /// text, each part switchable. The result of RenderState.q() is kept and, when true,
    /// RenderState.A(false, false) is called at the end. RenderState.aL() runs only when f(true)
    /// was called here and returned true.
    /// </summary>
    public void DrawAll (bool onScreen = true, bool drawText = true, bool drawDecor = true, bool drawAvatar = true) {
      if (textures?.IsLoaded() != true) {
        return;
      } // if
      
      bool wasDrawing = display.RenderState.q();
      bool begun = false;

      if (onScreen) {
        begun = display.RenderState.f(true);
      } // if

      display.RenderState.A(false, true);

      if (drawDecor) {
        DrawDecor(onScreen);
      } // if

      // Each layer gets its tint through ApplyColour, then its texture coordinates, then its
      // target rectangle or quad. Later layers cover earlier ones, so hair, beard and moustache
      // come last.
      if (drawAvatar) {
        try {
          ApplyColour(textures.ClothesLayer, in skinColour);
          textures.ClothesLayer.A(in textures.ClothesCoords[0], false);
          textures.ClothesLayer.A(in rightBodyCorners, onScreen, true);
          textures.ClothesLayer.A(in leftBodyCorners, onScreen, false);

          // A style of 0 means none for these optional layers. A hair colour index k uses clothes
          // coordinates k + 31.
          if (settings.HairStyle > 0) {
            ApplyColour(textures.ClothesLayer, in settings.PrimaryColour);
            textures.ClothesLayer.A(in textures.ClothesCoords[settings.HairStyle], false);
            textures.ClothesLayer.A(in rightBodyCorners, onScreen, true);
            textures.ClothesLayer.A(in leftBodyCorners, onScreen, false);
          } // if

          if (settings.HairColourIndex > 0) {
            ApplyColour(textures.ClothesLayer, in settings.SecondaryColour);
            textures.ClothesLayer.A(in textures.ClothesCoords[settings.HairColourIndex + 31], false);
            textures.ClothesLayer.A(in rightBodyCorners, onScreen, true);
            textures.ClothesLayer.A(in leftBodyCorners, onScreen, false);
          } // if

          ApplyColour(textures.JawsLayer, in skinColour);
          textures.JawsLayer.A(in textures.JawCoords[jawIndex], false);
          textures.JawsLayer.A(in jawArea, onScreen);

          ApplyColour(textures.EarsLayer, in skinColour);
          textures.EarsLayer.A(in textures.EarCoords[settings.BootStyle], false);
          textures.EarsLayer.A(in rightEarArea, onScreen);
          textures.EarsLayer.A(in textures.EarFlippedCoords[settings.BootStyle], false);
          textures.EarsLayer.A(in leftEarArea, onScreen);

          ApplyColour(textures.HeadLayer, in skinColour);
          textures.HeadLayer.A(in headArea, onScreen);

          DrawEyes(onScreen);

          ApplyColour(textures.EyebrowsLayer, in eyebrowColour);
          textures.EyebrowsLayer.A(in textures.EyebrowCoords[settings.EyeStyle], false);
          textures.EyebrowsLayer.A(in rightEyebrowCorners, onScreen, false);
          textures.EyebrowsLayer.A(in textures.EyebrowFlippedCoords[settings.EyeStyle], false);
          textures.EyebrowsLayer.A(in leftEyebrowCorners, onScreen, false);

          ApplyColour(textures.NosesLayer, in skinColour);
          textures.NosesLayer.A(in textures.NoseCoords[settings.HatStyle], false);
          textures.NosesLayer.A(in noseArea, onScreen);

          // Styles of 1 and up select the coordinates at index style - 1.
          if (settings.DetailStyle > 0) {
            ApplyColour(textures.SkinLinesLayer, in lineColour);
            textures.SkinLinesLayer.A(in textures.HeadCoords[settings.DetailStyle - 1], false);
            textures.SkinLinesLayer.A(in leftLineArea, onScreen);
            textures.SkinLinesLayer.A(in textures.HeadFlippedCoords[settings.DetailStyle - 1], false);
            textures.SkinLinesLayer.A(in rightLineArea, onScreen);
          } // if

          if (settings.MarkStyle > 0) {
            ApplyColour(textures.SkinFrecklesLayer, in frecklesColour);
            textures.SkinFrecklesLayer.A(in textures.CrownCoords[settings.MarkStyle - 1], false);
            textures.SkinFrecklesLayer.A(in leftLineArea, onScreen);
            textures.SkinFrecklesLayer.A(in textures.CrownFlippedCoords[settings.MarkStyle - 1], false);
            textures.SkinFrecklesLayer.A(in rightLineArea, onScreen);
          } // if

          DrawMouth(onScreen);

          if (settings.PatternStyle > 0) {
            ApplyColour(textures.GlassesLayer, in glassesColour);
            textures.GlassesLayer.A(in textures.GlassesCoords[settings.PatternStyle - 1], false);
            textures.GlassesLayer.A(in rightGlassesArea, onScreen);
            textures.GlassesLayer.A(in textures.GlassesFlippedCoords[settings.PatternStyle - 1], false);
            textures.GlassesLayer.A(in leftGlassesArea, onScreen);
          } // if

          if (settings.Expression > 0) {
            ApplyColour(textures.HairLayer, in hairColour);
              
            // settings.HasGlasses selects the HairFlippedCoords set for the hair texture.
            if (settings.HasGlasses) {
              textures.HairLayer.A(in textures.HairFlippedCoords[settings.Expression - 1], false);
            } else {
              textures.HairLayer.A(in textures.HairCoords[settings.Expression - 1], false);
            } // if
            
            textures.HairLayer.A(in hairArea, onScreen);
          } // if

          if (settings.ShirtStyle > 0) {
            ApplyColour(textures.BeardsLayer, in beardColour);
            textures.BeardsLayer.A(in textures.BeardCoords[settings.ShirtStyle - 1], false);
            textures.BeardsLayer.A(in beardArea, onScreen);
          } // if

          if (settings.ShirtPattern > 0) {
            ApplyColour(textures.MoustachesLayer, in beardColour);
            textures.MoustachesLayer.A(in textures.MoustacheCoords[settings.ShirtPattern - 1], false);
            textures.MoustachesLayer.A(in moustacheArea, onScreen);
          } // if
        } catch (System.Exception ex) {
          Log2.LogException(ex, null);
        } // try
      } // if

      display.RenderState.p();

      if (drawText) {
        DrawSegments(onScreen);
      } // if

      if (begun) {
        display.RenderState.aL();
      } // if

      if (wasDrawing) {
        display.RenderState.A(false, false);
      } // if
    } // DrawAll

    /// <summary>
    /// Draws only the speech balloon and text, with the same render state handling as DrawAll.
    /// </summary>
    public void DrawBubble (bool onScreen) {
      if (textures?.IsLoaded() != true) {
        return;
      } // if
      
      bool wasDrawing = display.RenderState.q();
      bool begun = false;

      if (onScreen) {
        begun = display.RenderState.f(true);
      } // if

      DrawSegments(onScreen);

      if (begun) {
        display.RenderState.aL();
      } // if

      if (wasDrawing) {
        display.RenderState.A(false, false);
      } // if
    } // DrawBubble

    /// <summary>
    /// Eyes are drawn open when the avatar is neither held nor blinking, and either pulse forces
    /// them open so the narrowing shows. Open eyes are drawn as whites, then pupils in the
    /// ShirtColours entry, then lids in skin colour on top. Closed eyes draw MouthCoords[0] in skin
    /// colour over the closed-eye rectangles.
    /// </summary>
    private void DrawEyes (bool onScreen) {
      if (textures.EyesLayer?.G() != true) {
        return;
      } // if

      try {
        if ((!isHeld && (!BlinkEnabled || !isBlinking)) || upperPulse != null || lowerPulse != null) {
          ApplyColour(textures.EyesLayer, in eyeWhiteColour);
          
          textures.EyesLayer.A(in textures.LargeCoords, false);
          textures.EyesLayer.A(in rightEyeArea, onScreen);
          textures.EyesLayer.A(in textures.LargeFlippedCoords, false);
          textures.EyesLayer.A(in leftEyeArea, onScreen);

          ApplyColour(textures.EyesLayer, in AvatarData.ShirtColours[settings.ShirtColourIndex]);

          textures.EyesLayer.A(in textures.BadgeCoords[0], false);
          textures.EyesLayer.A(in rightPupilArea, onScreen);
          textures.EyesLayer.A(in leftPupilArea, onScreen);

          ApplyColour(textures.EyesLayer, in skinColour);
          textures.EyesLayer.A(in textures.EyeCoords[settings.TopStyle], false);
          textures.EyesLayer.A(in rightEyeArea, onScreen);
          textures.EyesLayer.A(in textures.EyeFlippedCoords[settings.TopStyle], false);
          textures.EyesLayer.A(in leftEyeArea, onScreen);
        } else {
          ApplyColour(textures.EyesLayer, in skinColour);
          textures.EyesLayer.A(in textures.MouthCoords[0], false);
          textures.EyesLayer.A(in rightClosedEyeArea, onScreen);
          textures.EyesLayer.A(in textures.MouthFlippedCoords[0], false);
          textures.EyesLayer.A(in leftClosedEyeArea, onScreen);
        } // if
      } catch (System.Exception ex) {
        Log2.LogException(ex, null);
      } // try
    } // DrawEyes

    /// <summary>
    /// Deforms four lip quads by smile and typingLevel, where smile = emphasisLevel * 0.6 + 0.4.
    /// Positive values move the outer corners toward smaller Y, the upper corner most, and spread
    /// them outward; negative values move them toward larger Y. Example: an emphasis of 0 and a
    /// mouth height of 40 give lifts of 5.6, 3.92 and 1.12. An emphasis of -1 gives a smile of -0.2
    /// and a lower-corner offset of -2.4, which moves that corner 2.4 toward larger Y.
    /// </summary>
    private void DrawMouth (bool onScreen) {
      if (textures.MouthsLayer?.G() != true) {
        return;
      } // if

      float smile = (emphasisLevel * 0.6f) + 0.4f;
      float upperCornerLift;
      float middleCornerLift;
      float lowerCornerLift;
      float cornerSpread;

      if (smile > 0) {
        upperCornerLift = mouthArea.H * 0.35f * smile;
        middleCornerLift = upperCornerLift * 0.7f;
        lowerCornerLift = upperCornerLift * MinorScale;
        cornerSpread = upperLeftLipArea.W * 0.1f * smile;
      } else {
        lowerCornerLift = mouthArea.H * FeatureScale * smile;
        middleCornerLift = lowerCornerLift;
        upperCornerLift = lowerCornerLift * MinorScale;
        cornerSpread = 0;
      } // if

      // Typing moves the inner edges of the upper lips toward smaller Y and of the lower lips
      // toward larger Y, by 0.6 of the lip height times typingLevel. Lips 12 high at a typingLevel
      // of 0.5 move 3.6 each.
      float upperOpen = upperLeftLipArea.H * 0.6f * typingLevel;
      float lowerOpen = lowerLeftLipArea.H * 0.6f * typingLevel;
      float upperInnerTop = upperLeftLipArea.Y - upperOpen;
      float upperInnerBottom = upperLeftLipArea.Bottom - upperOpen;
      float lowerInnerTop = lowerLeftLipArea.Y + lowerOpen;
      float lowerInnerBottom = lowerLeftLipArea.Bottom + lowerOpen;
      FourCornerPoints leftInside;
      FourCornerPoints rightInside;

      // The mouth inside is drawn first, and only while typing, so the lips cover its edges.
      if (typingLevel > 0f) {
        ApplyColour(textures.MouthsLayer, in mouthInsideColour);

        // smile is 0 only when emphasisLevel is exactly -2/3; the inside is then drawn from the
        // undeformed rectangles.
        if (smile != 0f) {
          textures.MouthsLayer.A(in textures.SkinToneCoords[settings.AccentStyle], false);
          leftInside = new FourCornerPoints(in leftMouthInsideArea);
          leftInside.TopLeft.Y -= middleCornerLift;
          leftInside.BottomLeft.Y -= middleCornerLift;
          leftInside.TopLeft.X -= cornerSpread;
          leftInside.BottomLeft.X -= cornerSpread;
          textures.MouthsLayer.A(in leftInside, onScreen, false);
          textures.MouthsLayer.A(in textures.SkinToneFlippedCoords[settings.AccentStyle], false);
          rightInside = new FourCornerPoints(in rightMouthInsideArea);
          rightInside.TopRight.Y -= middleCornerLift;
          rightInside.BottomRight.Y -= middleCornerLift;
          rightInside.TopRight.X += cornerSpread;
          rightInside.BottomRight.X += cornerSpread;
          textures.MouthsLayer.A(in rightInside, onScreen, false);
        } else {
          textures.MouthsLayer.A(in textures.SkinToneCoords[settings.AccentStyle], false);
          textures.MouthsLayer.A(in leftMouthInsideArea, onScreen);
          textures.MouthsLayer.A(in textures.SkinToneFlippedCoords[settings.AccentStyle], false);
          textures.MouthsLayer.A(in rightMouthInsideArea, onScreen);
        } // if
      } // if

      // When DebugSettings.a() is true, the lips are drawn as plain rectangles, without typing or
      // smile deformation.
      if (DebugSettings.a()) {
        ApplyColour(textures.MouthsLayer, in upperLipColour);
        textures.MouthsLayer.A(in textures.FrecklesCoords[settings.AccentStyle], false);
        textures.MouthsLayer.A(in upperLeftLipArea, onScreen);
        textures.MouthsLayer.A(in textures.FrecklesFlippedCoords[settings.AccentStyle], false);
        textures.MouthsLayer.A(in upperRightLipArea, onScreen);

        ApplyColour(textures.MouthsLayer, in lowerLipColour);
        textures.MouthsLayer.A(in textures.SkinLineCoords[settings.AccentStyle], false);
        textures.MouthsLayer.A(in lowerLeftLipArea, onScreen);
        textures.MouthsLayer.A(in textures.SkinLineFlippedCoords[settings.AccentStyle], false);
        textures.MouthsLayer.A(in lowerRightLipArea, onScreen);
      } else {
        ApplyColour(textures.MouthsLayer, in upperLipColour);
        textures.MouthsLayer.A(in textures.FrecklesCoords[settings.AccentStyle], false);

        FourCornerPoints upperLeft = new FourCornerPoints(in upperLeftLipArea);

        if (typingLevel > 0f) {
          // Only the inner corners, at the mouth centre, follow the typing opening; the outer
          // corners follow the smile.
          upperLeft.TopRight.Y = upperInnerTop;
          upperLeft.BottomRight.Y = upperInnerBottom;
        } // if

        if (smile != 0f) {
          upperLeft.TopLeft.Y -= upperCornerLift;
          upperLeft.BottomLeft.Y -= middleCornerLift;
          upperLeft.TopLeft.X -= cornerSpread;
          upperLeft.BottomLeft.X -= cornerSpread;
        } // if

        textures.MouthsLayer.A(in upperLeft, onScreen, false);

        textures.MouthsLayer.A(in textures.FrecklesFlippedCoords[settings.AccentStyle], false);

        FourCornerPoints upperRight = new FourCornerPoints(in upperRightLipArea);

        if (typingLevel > 0f) {
          upperRight.TopLeft.Y = upperInnerTop;
          upperRight.BottomLeft.Y = upperInnerBottom;
        } // if

        if (smile != 0f) {
          upperRight.TopRight.Y -= upperCornerLift;
          upperRight.BottomRight.Y -= middleCornerLift;
          upperRight.TopRight.X += cornerSpread;
          upperRight.BottomRight.X += cornerSpread;
        } // if

        textures.MouthsLayer.A(in upperRight, onScreen, false);

        ApplyColour(textures.MouthsLayer, in lowerLipColour);
        textures.MouthsLayer.A(in textures.SkinLineCoords[settings.AccentStyle], false);

        FourCornerPoints lowerLeft = new FourCornerPoints(in lowerLeftLipArea);

        if (typingLevel > 0f) {
          lowerLeft.TopRight.Y = lowerInnerTop;
          lowerLeft.BottomRight.Y = lowerInnerBottom;
        } // if

        if (smile != 0f) {
          lowerLeft.TopLeft.Y -= middleCornerLift;
          lowerLeft.BottomLeft.Y -= lowerCornerLift;
          lowerLeft.TopLeft.X -= cornerSpread;
          lowerLeft.BottomLeft.X -= cornerSpread;
        } // if

        textures.MouthsLayer.A(in lowerLeft, onScreen, false);

        textures.MouthsLayer.A(in textures.SkinLineFlippedCoords[settings.AccentStyle], false);

        FourCornerPoints lowerRight = new FourCornerPoints(in lowerRightLipArea);

        if (typingLevel > 0f) {
          lowerRight.TopLeft.Y = lowerInnerTop;
          lowerRight.BottomLeft.Y = lowerInnerBottom;
        } // if

        if (smile != 0f) {
          lowerRight.TopRight.Y -= middleCornerLift;
          lowerRight.BottomRight.Y -= lowerCornerLift;
          lowerRight.TopRight.X += cornerSpread;
          lowerRight.BottomRight.X += cornerSpread;
        } // if

        textures.MouthsLayer.A(in lowerRight, onScreen, false);
      } // if
    } // DrawMouth

    /// <summary>
    /// Tint: a colour with a fade is passed through C(fadeAlpha), a colour alone is used as given,
    /// a fade alone gives white with that alpha, and neither leaves the layer tint unchanged.
    /// MarkerLayer.H() is called after drawing.
    /// </summary>
    public void DrawBox (in Dimension area, bool onScreen = true, System.Nullable<ColourRGBA> colour = null) {
      if (textures?.IsLoaded() != true) {
        return;
      } // if

      if (textures.MarkerLayer == null) {
        return;
      } // if

      bool wasDrawing = display.RenderState.q();
      bool begun = false;

      if (onScreen) {
        begun = display.RenderState.f(true);
      } // if

      display.RenderState.A(false, false);

      if (colour != null && fadeAlpha != null) {
        ColourRGBA tint = colour.Value;

        tint = tint.C(fadeAlpha.Value);

        textures.MarkerLayer.A(in tint);
      } else if (colour != null) {
        ColourRGBA tint = colour.Value;

        textures.MarkerLayer.A(in tint);
      } else if (fadeAlpha != null) {
        textures.MarkerLayer.A(1, 1, 1, fadeAlpha.Value);
      } // if

      textures.MarkerLayer.a(in area, onScreen);

      textures.MarkerLayer.H();

      display.RenderState.p();

      if (begun) {
        display.RenderState.aL();
      } // if
      
      if (wasDrawing) {
        display.RenderState.A(false, false);
      } // if
    } // DrawBox

    /// <summary>
    /// Values of 1 or more are stored as null, so full opacity takes the untinted paths. A null
    /// argument stays null because a lifted comparison with null is false.
    /// </summary>
    public void SetMaxFadeAlpha (System.Nullable<float> alpha) {
      fadeAlpha = alpha;

      if (fadeAlpha >= 1) {
        fadeAlpha = null;
      } // if
    } // SetMaxFadeAlpha

    /// <summary>
    /// Values of 0 or less are stored as null, which switches shading off.
    /// </summary>
    public void SetMinFadeAlpha (System.Nullable<float> amount) {
      darkening = amount;

      if (darkening <= 0) {
        darkening = null;
      } // if
    } // SetMinFadeAlpha

    /// <summary>
    /// Shading and fade combine: the shade comes from B(darkening) and the alpha from fadeAlpha.
    /// With neither set, the colour is applied fully opaque.
    /// </summary>
    private void ApplyColour (Texture texture, in ColourRGB col) {
      ColourRGBA tint;

      if (fadeAlpha != null && darkening != null) {
        ColourRGB shaded = col.B(darkening.Value);

        tint = new ColourRGBA(in shaded, fadeAlpha.Value);
        texture.A(in tint);
      } else if (fadeAlpha != null) {
        tint = new ColourRGBA(in col, fadeAlpha.Value);
        texture.A(in tint);
      } else if (darkening != null) {
        tint = (ColourRGBA) col.B(darkening.Value);
        texture.A(in tint);
      } else {
        tint = (ColourRGBA) col;
        texture.A(in tint);
      } // if
    } // ApplyColour

    /// <summary>
    /// A colour that already carries alpha keeps it, unless a fade is set, in which case
    /// C(fadeAlpha) is applied.
    /// </summary>
    private void ApplyColour (Texture texture, in ColourRGBA col) {
      if (fadeAlpha == null) {
        texture.A(in col);
      } else {
        ColourRGBA faded = col.C(fadeAlpha.Value);

        texture.A(in faded);
      } // if
    } // ApplyColour

    /// <summary>
    /// Resets the decor to a known state: the background is cleared, which also forces a re-tint on
    /// the next DrawDecor, the items are removed, and the decor is switched on or off.
    /// </summary>
    public void Present (bool decorEnabled) {
      SetDecorBackground(null);
      ClearDecorItems();

      if (decorEnabled) {
        EnableDecor();
      } else {
        DisableDecor();
      } // if
    } // Present

    public void EnableDecor () => decor.isActive = true;

    public void DisableDecor () => decor.isActive = false;
    
    /// <summary>
    /// appliedDecorBackground is set to a value that differs from the new background (white for
    /// null, null for a colour), so the next DrawDecor always re-tints FramesLayer.
    /// </summary>
    public void SetDecorBackground (System.Nullable<ColourRGBA> background = null) {
      decor.background = background;
      
      if (background == null) {
        appliedDecorBackground = (ColourRGBA) Colour.White;
      } else {
        appliedDecorBackground = null;
      } // if
    } // SetDecorBackground

    public void ClearDecorItems () {
      decor.items = null;
    } // ClearDecorItems

    /// <summary>
    /// Items stack downward in the order added. size scales an item's height, and topPosition and
    /// bottomPosition are optional line positions given as fractions.
    /// </summary>
    public void AddDecorItem (float size = 1, System.Nullable<float> topPosition = null, System.Nullable<float> bottomPosition = null) {
      if (decor.items == null) {
        decor.items = new List<DecorItem>();
      } // if

      decor.items.Add(new DecorItem() {
        size = size,
        topPosition = topPosition,
        bottomPosition = bottomPosition
      });
    } // AddDecorItem

    /// <summary>
    /// Returns null when decor is off. Otherwise it stores the frame, which is area inflated by 6%
    /// of the width on each side, 2% of the height on top and 7% below. It returns padding of 1% of
    /// the width and 4% of the height top and bottom: a 500 by 400 area inflates by 30, 8 and 28
    /// and pads by 5, 16 and 16.
    /// </summary>
    private System.Nullable<BubblePadding> GetDecorPadding (in Dimension area) {
      if (!decor.isActive) {
        return null;
      } // if

      float sideInset = area.W * 0.06f;
      float topInset = area.H * 0.02f;
      float bottomInset = area.H * 0.07f;

      balloonArea = DimensionExtensions.InflateByEdges(in area, sideInset, topInset, sideInset, bottomInset);

      return new BubblePadding() {
        paddingX = area.W * 0.01f,
        paddingTop = area.H * 0.04f,
        paddingBottom = area.H * 0.04f
      };
    } // GetDecorPadding

    public void DrawDecor (bool onScreen = true) {
      if (!decor.isActive) {
        return;
      } // if
      
      if (textures?.IsLoaded() != true) {
        return;
      } // if

      if (textures.FramesLayer == null) {
        Log2.LogNoteR(default);

        return;
      } // if

      // Re-tints only when the background has changed since the last draw; null maps to white.
      if (decor.background != appliedDecorBackground) {
        if (decor.background != null) {
          ColourRGBA background = decor.background.Value;

          textures.FramesLayer.A(in background);
        } else {
          ColourRGBA white = (ColourRGBA) Colour.White;

          textures.FramesLayer.A(in white);
        } // if

        appliedDecorBackground = decor.background;
      } // if

      textures.FramesLayer.A(in textures.SwatchCoords[0], false);
      textures.FramesLayer.A(in balloonArea, onScreen);

      // The first item starts at 92.2% of the frame height, and each next one moves down by size *
      // 0.2 * that span * 0.922. Example: a frame 400 high gives a span of 368.8, a first item at
      // Y + 368.8 and a step of about 68 for size 1. Each item is 80 high, so consecutive items
      // overlap.
      if (decor.items != null) {
        float span = balloonArea.H * 0.922f;
        float position = balloonArea.Y + span;

        foreach (DecorItem item in decor.items) {
          DrawDecorItem(item, position, onScreen);

          position += item.size * MinorScale * span * 0.922f;
        } // foreach
      } // if
    } // DrawDecor

    private void DrawDecorItem (DecorItem item, float top, bool onScreen) {
      textures.FramesLayer.A(in textures.SwatchCoords[1], false);

      float height = item.size * MinorScale * balloonArea.H;
      Dimension itemArea = DimensionExtensions.SetOptional(in balloonArea, null, top, null, height);

      textures.FramesLayer.A(in itemArea, onScreen);

      if (item.bottomPosition != null) {
        textures.FramesLayer.A(in textures.SwatchCoords[2], false);

        float lineY = balloonArea.Y + balloonArea.H * item.bottomPosition.Value;
        float lineHeight = balloonArea.H * 0.03f;
        float lineX = itemArea.X + itemArea.W * 0.14f;
        float lineWidth = itemArea.W * 0.69f;

        Dimension bottomLine = new Dimension(lineX, lineY - lineHeight / 2f, lineWidth, lineHeight);
        
        textures.FramesLayer.A(in bottomLine, onScreen);
      } // if

      if (item.topPosition != null) {
        textures.FramesLayer.A(in textures.SwatchCoords[3], false);

        float lineY = top + (height * item.topPosition.Value);
        float lineHeight = height * 0.07f;
        float lineX = itemArea.X + itemArea.W * 0.05f;
        float lineWidth = itemArea.W * 0.9f;

        Dimension topLine = new Dimension(lineX, lineY - lineHeight / 2f, lineWidth, lineHeight);

        textures.FramesLayer.A(in topLine, onScreen);
      } // if
    } // DrawDecorItem

    /// <summary>
    /// One spoken text: its wrapped lines, the width of its widest line, a lifetime timer and
    /// per-segment overrides.
    /// </summary>
    private class BubbleSegment {
      public BubbleLine[] lines;
      public float maxLineWidth;
      public TimeUtil.Timer2 tween;
      public BubbleSide? anchor; // This is used as an override.
      public float? scale;
      public float? opacity;

      /// <summary>
      /// Keeps the widest line width reported by the renderer, or 0 when there are no lines.
      /// </summary>
      internal void MeasureSegment (TextRenderer renderer) {
        maxLineWidth = 0;

        if (lines == null) {
          return;
        } // if

        foreach (BubbleLine line in lines) {
          float lineWidth = line.MeasureLine(renderer);

          if (lineWidth > maxLineWidth) {
            maxLineWidth = lineWidth;
          } // if
        } // foreach
      } // MeasureSegment
    } // BubbleSegment

    /// <summary>
    /// A wrapped line held as text plus an optional emoticon token list; the tokens take priority
    /// when present.
    /// </summary>
    private class BubbleLine {
      public LocalizedText word;
      public List<EmoticonPanel.EmoticonToken> glyphs;

      /// <summary>
      /// Slot count from the tokens, else the text length, else 0. Say uses it to lengthen the
      /// display time.
      /// </summary>
      public int CountEmotes () {
        if (glyphs != null) {
          int count = 0;

          foreach (EmoticonPanel.EmoticonToken token in glyphs) {
            count += token.MeasureSlots(true);
          } // foreach

          return count;
        } // if

        if (word != null) {
          return TextExtensions.Length(word);
        } // if

        return 0;
      } // CountEmotes

      /// <summary>
      /// Width in renderer units from the tokens, else the text's MeasuredWidth, or 0 when it has
      /// no value.
      /// </summary>
      public float MeasureLine (TextRenderer renderer) {
        if (glyphs != null) {
          float width = 0;

          foreach (EmoticonPanel.EmoticonToken token in glyphs) {
            width += token.Measure(renderer, true);
          } // foreach

          return width;
        } // if

        if (word != null) {
          return word.MeasuredWidth.GetValueOrDefault();
        } // if

        return 0;
      } // MeasureLine
    } // BubbleLine

    /// <summary>
    /// Decor frame state read by GetDecorPadding and DrawDecor; a null background means white.
    /// </summary>
    public class BubbleDecor {
      public bool isActive = false;
      public System.Collections.Generic.List<DecorItem> items = null;
      public System.Nullable<Engine.ColourRGBA> background = null;
    } // BubbleDecor

    public class DecorItem {
      public float size = 0;
      public System.Nullable<float> topPosition = null;
      public System.Nullable<float> bottomPosition = null;
    } // DecorItem

    /// <summary>
    /// Called on each speech draw to get the panel used for emoticon lines.
    /// </summary>
    public delegate EmoticonPanel EmoteProvider ();

    /// <summary>
    /// Padding returned by GetDecorPadding and taken off the layout area in LayoutBubble.
    /// </summary>
    private struct BubblePadding {
      public float paddingX;
      public float paddingTop;
      public float paddingBottom;
    } // BubblePadding

    /// <summary>
    /// Which side of the jaw the balloon grows toward.
    /// </summary>
    public enum BubbleSide {
      Left = 0,
      Right = 1
    } // BubbleSide
  } // SpeechBubble
} // App.Cameras
