using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Engine;
using Utilities;
using App.Widgets;
using System.Runtime.CompilerServices;

namespace App.Menus
{
      // Panel title
      public class PushButton : Button
      {
            /// <summary>
            /// Supplies the So factor that scales the title height for drawing and for close-button
            /// hit testing.
            /// </summary>
            private Metrics metrics;
            // Standard graphic info

            private bool hasCloseButton;
            // If true, the title bar has the close button.
            private Button.ActionHandler closeActionWithArgs;
            // The action to perform on close
            private Button.ListSource2 closeAction;
            // The action to perform on close, but has no parameters.
            private bool closeOnKey;
            // True if the close key also triggers the close action
            private bool closeHighlighted;
            // True if the close button is highlighted
            private LocalizedText closeText;
            // The text for the close button.

            private float? heightRatio;
            // Override of the title height ratio. If nothing, then BTC is used.

            // Constructor -- no Close button.
            public PushButton(WindowManager manager, string name, ButtonContainer container, string textureName, string overlayName, float left, float top, float width, float height) : base(manager, name, container, Button.ButtonKind.Mark, textureName, overlayName, left, top, width, height)
            {
                  // Display Settings
                  metrics = manager.Profile.T();
                  // Starts from the no-close-button state. A close button is added only by
                  // SetAction or SetActionWithArgs.
                  Reset();
            }

            // Destructor
            ~PushButton()
            {
                  Reset();
            }

            // Clear out stuff
            public override void Reset()
            {
                  Bo();
                  hasCloseButton = false;
                  closeAction = null;
                  closeActionWithArgs = null;
                  closeOnKey = false;
                  closeHighlighted = false;
                  heightRatio = null;
            }

            // Add a close button with a parameterless handler
            // action : Action to do when close is pressed
            // useKey : If true, the close key also triggers the action
            public void SetAction(Button.ListSource2 action, bool useKey)
            {
                  hasCloseButton = true;
                  // Only the parameterless variant sets the close label. SetActionWithArgs leaves
                  // closeText as it was.
                  closeText = new LocalizedText("X");
                  closeAction = action;
                  closeOnKey = useKey;
                  IsInitialised = true;
            }

            // Add a close button with a parameterized handler
            // action : Action to do when close is pressed
            // useKey : If true, the close key also triggers the action
            public void SetActionWithArgs(Button.ActionHandler action, bool useKey)
            {
                  // Both handlers can be set at once. The handler with arguments then takes
                  // priority in ProcessAction and HandleKey.
                  hasCloseButton = true;
                  closeActionWithArgs = action;
                  closeOnKey = useKey;
                  IsInitialised = true;
            }

            // Set a height ratio override.
            // ratio : The ratio override. If nothing, no longer overrides.
            public void SetHeightRatio(float? ratio)
            {
                  heightRatio = ratio;
                  // Also clears the close highlight, which was computed from the old height.
                  ClearPressed();
            }

            // Get the height of the title
            public void A(float? ratio) => SetHeightRatio(ratio);

            public float GetWidth(WindowManager.DialogListItem item = null)
            {
                  // With no item given, the current Bo() item is used. The result is BTC, times
                  // the ratio when one is set. For example, BTC 30 with ratio 0.5 gives 15.
                  if (item == null)
                  {
                        item = Bo();
                  }
                  if (!heightRatio.HasValue)
                  {
                        return item.BTC;
                  }
                  return item.BTC * heightRatio.Value;
            }

            // Get the title rectangle.
            public Dimension GetBounds()
            {
                  Dimension bounds = Bounds;
                  // Only the height changes to the title height. X, Y and width stay those of the
                  // whole panel.
                  bounds.H = GetWidth();
                  return bounds;
            }

            // Clear the close button highlight
            internal override void ClearPressed()
            {
                  closeHighlighted = false;
            }

            // Draw the title
            internal override void Draw()
            {
                  if (Host == null || Host.Textures == null)
                  {
                        return;
                  }

                  // Get the graphical sizes
                  WindowManager.DialogListItem item = Bo();
                  float titleHeight = GetWidth() * metrics.So;

                  if (!Bi())
                  {
                        return;
                  }

                  // Colour overrides
                  ColourRGBA? colour;
                  if (HasTint)
                  {
                        colour = Tint;
                  }
                  else
                  {
                        colour = null;
                  }
                  colour = A(colour);


                  // Draw the backgound based on the graphical settings
                  if (az())
                  {
                        float width = Bounds.W;

                        Present();

                        // Draw the heading as a special tile bar
                        Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.BackHeading), Renderer.State.Normal, Bounds.X, Bounds.Y, width, titleHeight, colour);
                        Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.BackMain), Renderer.State.Normal, Bounds.X, Bounds.Y + titleHeight, Bounds.W, Bounds.H - titleHeight, colour);

                        // Draw the backgound widgets
                        float savedHeight = Bounds.H; Bounds.H = titleHeight;
                        Bp();
                        BO();
                        Bm();
                        Bounds.H = savedHeight;
                  }
                  else
                  {
                        Present();
                        A(Renderer.State.Normal, Bounds.X, Bounds.Y, Bounds.W, Bounds.H);
                        Bp();
                  }

                  if (hasCloseButton && Controller != null)
                  {
                        // If the close button is enabled, then write an X on the upper right corner of the panel
                        float closeX = Bounds.X + Bounds.W - item.BTc - item.BTD;
                        // BTd is taken off both top and bottom. If the title is shorter than twice
                        // BTd, the box would have negative height, so nothing is drawn.
                        float closeHeight = titleHeight - item.BTd - item.BTd;
                        if (closeHeight >= 0f)
                        {
                              Renderer.State state;
                              if (closeHighlighted)
                              {
                                    state = Renderer.State.High;
                              }
                              else
                              {
                                    state = Renderer.State.Normal;
                              }

                              // Close button rectangle
                              Host.Textures.A(Host.Textures.a(Renderer.StandardTexture.PushButton), state, closeX, Bounds.Y + item.BTd, item.BTc, closeHeight, colour);

                              if (!az())
                              {
                                    BO();
                              }

                              // Close button text
                              Host.a(Layer, TextRenderer.HorizontalAlign.Centre, 0f, closeX, Bounds.Y + item.BTd, item.BTc, closeHeight, Controller.yp, closeText, true, true, false);
                        }
                  }

                  BJ();
            }

            // Handle an action on the close button
            internal override bool ProcessAction(sbyte action, bool isDown, byte source, bool handled)
            {
                  if (!ValidateAction(action, isDown, source))
                  {
                        return false;
                  }

                  // Must have been in the close button
                  if (closeHighlighted)
                  {
                        // A highlighted close button absorbs every action so it doesn't pass
                        // through. Only action 0, on release, closes.
                        if (action != 0)
                        {
                              // Only the main action closes the panel.
                              return true;
                        }
                        if (isDown)
                        {
                              // Act on release only
                              return true;
                        }
                        if (closeActionWithArgs != null)
                        {
                              Button.ButtonSnapshot snapshot = CreateRequest();
                              closeActionWithArgs(Host, snapshot, 0, 0);
                        }
                        else if (closeAction != null)
                        {
                              closeAction();
                        }
                        return true;
                  }
                  return false;
            }

            internal override void ClearPending()
            {
            }

            // Update the close button highlight
            internal override bool UpdateChoice()
            {
                  if (!CanInteractNow())
                  {
                        return false;
                  }

                  // Check if close button is active
                  if (hasCloseButton && Controller != null && Host != null)
                  {
                        // Check for button highlight
                        WindowManager.DialogListItem item = Bo();
                        float titleHeight = GetWidth() * metrics.So;
                        // The hit area spans the full title height, without the BTd insets used
                        // for drawing, so it is slightly taller than the drawn box.
                        Dimension closeBounds = new Dimension(Bounds.X + Bounds.W - item.BTc - item.BTD, Bounds.Y, item.BTc, titleHeight);
                        closeHighlighted = Host.A(closeBounds, null);
                  }

                  // Always reports no change, even when the highlight flips.
                  return false;
            }

            internal override bool IsActionHeld()
            {
                  return false;
            }

            // Handle a key press
            internal override bool HandleKey(KeyCode key)
            {
                  if (!CanHandleKey())
                  {
                        return false;
                  }
                  // Without closeOnKey the close key is passed on unhandled, like any other key.
                  if (key == KeyCode.mK && closeOnKey)
                  {
                        if (closeActionWithArgs != null)
                        {
                              Button.ButtonSnapshot snapshot = CreateRequest();
                              closeActionWithArgs(Host, snapshot, 0, 0);
                        }
                        else if (closeAction != null)
                        {
                              closeAction();
                        }
                        return ResolveKey(key, true);
                  }
                  else
                  {
                        return ResolveKey(key, false);
                  }
            }

            internal override void Press()
            {
                  base.Press();
            }

            internal override void Release()
            {
                  base.Release();
            }
      }
}
