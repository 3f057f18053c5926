/*
 * Keeps a camera's eye point and target as LookFrom and LookAt, derives them from stored
 * CameraSetting records, and pushes them to program.RenderState through UpdateView. CameraOptions
 * holds twelve settings filled from the built-in presets in ApplyPresetsTo, unless the static
 * CameraOverride delegate handles a slot first. A separate group of four fixed settings is chosen
 * by layout in ApplyCameraLayout. Drag, rotate and zoom input edit LookFrom and LookAt directly:
 * BeginDrag records a start, each HandleDragMove applies the change and refreshes the view, and
 * EndDrag or Zoom can write the result back into the current setting.
 */
using System;
using System.Reflection;
using Utilities;
using Microsoft.Xna.Framework;
using ProtoBuf;
using ProtoBuf.Meta;
using App.Core;

namespace App.Cameras
{
    /// <summary>
    /// Stores sets of camera locations and provides suport for pinch and pan user control.
    /// </summary>
    public class CameraController2
    {
        /// <summary>
        /// Static, so it is shared by every instance and replaced by each constructor call.
        /// ApplyPresetsTo consults it for every preset request, including those made while a new
        /// CameraOptions is being initialized.
        /// </summary>
        private static CameraOverride cameraOverride = null;
        /// <summary>
        /// Every method that reaches RenderState or ScreenMetrics goes through this; most of them
        /// log and return when it is null instead of throwing.
        /// </summary>
        private DisplayProfile program = null;

        /// <summary>
        /// The four layout cameras below are separate from Options, so drag, zoom and EndDrag
        /// storing never change them; only SelectCameraForLayout reads them.
        /// </summary>
        private CameraSetting narrowCamera = null;

        private CameraSetting wideCamera = null;

        private CameraSetting narrowAltCamera = null;

        private CameraSetting wideAltCamera = null;
        /// <summary>
        /// Slot of Options.Cams that ApplyPresetsTo fills under this name; it must stay below
        /// CameraCount.
        /// </summary>
        public const int OverviewCameraIndex = 10;

        // カメラ設定
        public Vector3 LookFrom = new Vector3(0f, 1f, 1f);
        public Vector3 LookAt = new Vector3(0f, 0f, 0f);
        public CameraOptions Options = null;
        /// <summary>
        /// Returns the same CameraOptions instance as Options, so changes made through either are
        /// seen by both.
        /// </summary>
        public CameraOptions aVz => Options;

        /// <summary>
        /// Field of view of the camera
        /// </summary>
        public const float DefaultFov = 30f;

        /// <summary>
        /// Lower bound for the horizontal eye offset after a pitch or length change, so the eye
        /// never sits exactly above the target.
        /// </summary>
        public const float MinDistance = 0.00001f;
        public const float NoOffset = 0f;
        /// <summary>
        /// Vector3 is a struct, so callers receive a copy and cannot move the camera through the
        /// returned value.
        /// </summary>
        public Vector3 GetLookFrom() => this.LookFrom;
        public Vector3 GetLookAt() => this.LookAt;

        public const float DefaultOffset = 0f;

        /// <summary>
        /// Size of every Cams array; valid slots are 0 through 11, and ApplyPresetsTo also accepts
        /// -1 to mean all of them.
        /// </summary>
        public const int CameraCount  = 12;

        /// <param name="program"></param>
        /// <param name="cameraOverride"></param>
        public CameraController2(DisplayProfile program, CameraOverride cameraOverride = null)
        {
            // Only logs when program is null; construction goes on and later calls guard against
            // the null themselves.
            Log2.LogCondition(program != null, "No program");
            this.program = program;
            LookFrom.X = 0f;
            LookFrom.Y = 1f;
            LookFrom.Z = 1f;
            LookAt.X = 0f;
            LookAt.Y = 0f;
            LookAt.Z = 0f;
            // All four layout cameras share the same target and a near-zero Distance, which puts
            // the eye almost straight above it. Traced through ApplyCameraLayout, this one gives
            // LookAt (0, 0, -100) and LookFrom (0, -0.0001, 115).
            narrowCamera = new CameraSetting()
            {
                From = new Vector3(0f, 0f, -100f),
                Side = 0f,
                Distance = 0.0001f,
                Height = 215f,
                FOV = DefaultFov,
                Aspect = NarrowAspect
            };
            wideCamera = new CameraSetting()
            {
                From = new Vector3(0f, 0f, -100f),
                Side = 0f,
                Distance = 0.0001f,
                Height = 232f,
                FOV = DefaultFov,
                Aspect = WideAspect
            };
            narrowAltCamera = new CameraSetting()
            {
                From = new Vector3(0f, 0f, -100f),
                Side = 0f,
                Distance = 0.0001f,
                Height = 215f,
                FOV = DefaultFov,
                Aspect = NarrowAltAspect
            };
            wideAltCamera = new CameraSetting()
            {
                From = new Vector3(0f, 0f, -100f),
                Side = 0f,
                Distance = 0.0001f,
                Height = 232f,
                FOV = DefaultFov,
                Aspect = WideAltAspect
            };
            // Assigned before Options is built on the next line, because the CameraOptions
            // constructor runs ApplyPresetsTo, which already reads this override.
            CameraController2.cameraOverride = cameraOverride;
            Options = new CameraOptions();
        }

        /// <summary>
        /// Resets the default profiles
        /// </summary>
        public void ResetOptions()
        {
            // The new instance starts with Current = 1 and all twelve presets applied, discarding
            // any stored or dragged camera values.
            Options = new CameraOptions();
        }

        /// <summary>
        /// Instance wrapper that refuses to touch Options when no program is set, then defers to
        /// the static preset table.
        /// </summary>
        public void ApplyPreset(int camera)
        {
            if (program == null)
            {
                Log2.LogNoteH(null);
                return;
            }
            ApplyPresetsTo(Options, camera);
        }

        /// <summary>
        /// Fills one slot of options.Cams, or every slot when camera is -1, with fixed values. The
        /// override runs first and, by returning true, stops the built-in values for that request.
        /// The slot objects must already exist, because their fields are set in place instead of
        /// being replaced.
        /// </summary>
        public static void ApplyPresetsTo(CameraOptions options, int camera)
        {
            if (options == null)
                return;
            if (cameraOverride != null && cameraOverride(options, camera))
                return;
            // Any value below -1 or at or above CameraCount is only logged, leaving every slot
            // unchanged.
            if (camera < -1 || camera >= CameraCount)
            {
                Log2.LogStep("Bad num " + camera.ToString() + ".");
                return;
            }
            // Each block runs either for its own index or for -1, so one call with -1 walks
            // through all twelve blocks in order.
            if (camera < 0 || camera == 0)
            {
                CameraSetting cameraSetting1 = options.Cams[0];
                cameraSetting1.From = new Vector3(0.0f, -5.15981f, -100f);
                cameraSetting1.Side = 0.0f;
                cameraSetting1.Distance = 0.0001f;
                cameraSetting1.Height = 215.16994f;
                cameraSetting1.FOV = 30f;
                cameraSetting1.Aspect = 1.2796159f;
            }
            if (camera < 0 || camera == 1)
            {
                CameraSetting cameraSetting2 = options.Cams[1];
                cameraSetting2.From = new Vector3(0.0f, -1.7158899f, 12.14954f);
                cameraSetting2.Side = 0.0f;
                cameraSetting2.Distance = 16.82251f;
                cameraSetting2.Height = 100.23923f;
                cameraSetting2.FOV = 30f;
                cameraSetting2.Aspect = 1.3103687f;
            }
            if (camera < 0 || camera == 2)
            {
                CameraSetting cameraSetting3 = options.Cams[2];
                cameraSetting3.From = new Vector3(0.0f, -1.1953299f, 6.36364f);
                cameraSetting3.Side = 0.0f;
                cameraSetting3.Distance = 27.10287f;
                cameraSetting3.Height = 100.7944f;
                cameraSetting3.FOV = 30f;
                cameraSetting3.Aspect = 1.351792f;
            }
            if (camera < 0 || camera == 3)
            {
                CameraSetting cameraSetting4 = options.Cams[3];
                cameraSetting4.From = new Vector3(0.0f, 3.010260f, 11.78246f);
                cameraSetting4.Side = 0.0f;
                cameraSetting4.Distance = 35.06892f;
                cameraSetting4.Height = 85.51874f;
                cameraSetting4.FOV = 30f;
                cameraSetting4.Aspect = 1.404416f;
            }
            if (camera < 0 || camera == 4)
            {
                CameraSetting cameraSetting5 = options.Cams[4];
                cameraSetting5.From = new Vector3(0.0f, 9.318689f, 14.95327f);
                cameraSetting5.Side = 0.0f;
                cameraSetting5.Distance = 42.05613f;
                cameraSetting5.Height = 66.91589f;
                cameraSetting5.FOV = 30f;
                cameraSetting5.Aspect = 1.4403791f;
            }
            if (camera < 0 || camera == 5)
            {
                CameraSetting cameraSetting6 = options.Cams[5];
                cameraSetting6.From = new Vector3(0.0f, -5.06131f, -100f);
                cameraSetting6.Side = 0.0f;
                cameraSetting6.Distance = 0.0001f;
                cameraSetting6.Height = 207.25922f;
                cameraSetting6.FOV = 30f;
                cameraSetting6.Aspect = 1.2989287f;
            }
            if (camera < 0 || camera == 6)
            {
                CameraSetting cameraSetting7 = options.Cams[6];
                cameraSetting7.From = new Vector3(0.0f, -10.29167f, -27.10281f);
                cameraSetting7.Side = 0.0f;
                cameraSetting7.Distance = 34.57951f;
                cameraSetting7.Height = 127.24423f;
                cameraSetting7.FOV = 30f;
                cameraSetting7.Aspect = 1.3367535f;
            }
            if (camera < 0 || camera == 7)
            {
                CameraSetting cameraSetting8 = options.Cams[7];
                cameraSetting8.From = new Vector3(0.0f, 1.27531f, 5.34909f);
                cameraSetting8.Side = 0.0f;
                cameraSetting8.Distance = 39.63995f;
                cameraSetting8.Height = 79.50245f;
                cameraSetting8.FOV = 30f;
                cameraSetting8.Aspect = 1.46224f;
            }
            if (camera < 0 || camera == 8)
            {
                CameraSetting cameraSetting9 = options.Cams[8];
                cameraSetting9.From = new Vector3(0.0f, 3.4749198f, 12.14954f);
                cameraSetting9.Side = 0.0f;
                cameraSetting9.Distance = 38.31782f;
                cameraSetting9.Height = 88.97268f;
                cameraSetting9.FOV = 30f;
                cameraSetting9.Aspect = 1.3275703f;
            }
            if (camera < 0 || camera == 9)
            {
                CameraSetting cameraSetting10 = options.Cams[9];
                cameraSetting10.From = new Vector3(0.0f, -2.93645f, -4.67290f);
                cameraSetting10.Side = 0.0f;
                cameraSetting10.Distance = 58.87854f;
                cameraSetting10.Height = 81.85175f;
                cameraSetting10.FOV = 30f;
                cameraSetting10.Aspect = 1.444092f;
            }
            if (camera < 0 || camera == OverviewCameraIndex)
            {
                CameraSetting cameraSetting11 = options.Cams[OverviewCameraIndex];
                cameraSetting11.From = new Vector3(0.0f, -1.1485999f, 12.14954f);
                cameraSetting11.Side = 0.0f;
                cameraSetting11.Distance = 38.31782f;
                cameraSetting11.Height = 85.30841f;
                cameraSetting11.FOV = 30f;
                cameraSetting11.Aspect = 1.2584f;
            }
            // Slot 11 is handled last and is the only preset with a FOV other than 30; any other
            // non-negative index returns here before reaching it.
            if (camera >= 0 && camera != 11)
                return;
            CameraSetting cameraSetting12 = options.Cams[11];
            cameraSetting12.From = new Vector3(0.0f, 0.0f, -100f);
            cameraSetting12.Side = 0.0f;
            cameraSetting12.Distance = 0.0001f;
            cameraSetting12.Height = 204.16672f;
            cameraSetting12.FOV = 31.1f;
            cameraSetting12.Aspect = 1.0226424f;
        }
        /// <summary>
        /// Forwards to ApplyCamera, passing the aspect scale on unchanged.
        /// </summary>
        public void A(int camera, float? aspectScale) => ApplyCamera(camera, aspectScale);
        /// <summary>
        /// Reapplies the stored setting for the camera without any aspect scaling.
        /// </summary>
        public void Cancel(int camera) => ApplyCamera(camera);

        /// <summary>
        /// Sets the camera lookFrom and lookAt settings
        /// </summary>
        /// <param name="camera">Camera number or -1 for the current camera.</param>
        public void ApplyCamera(int camera, float? aspectScale = default)
        {
            // Hybrid phone or tablet devices skip the stored Options slots and use the
            // layout-selected cameras with Layout.Unset.
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                ApplyCameraLayout(camera, DisplayProfile.Layout.Unset);
            }
            else
            {
                if (program == null)
                {
                    Log2.LogNoteH(null);
                    return;
                }
                if (program.RenderState == null)
                    return;

                CameraSetting cameraSetting;
                // A non-negative index is used as given, while -1 means Options.Current; an
                // out-of-range Current is logged and reset to 0 before use.
                if (camera >= 0)
                {
                    cameraSetting = Options.Cams[camera];
                }
                else
                {
                    if (Options.Current < 0 || Options.Current >= CameraCount)
                    {
                        Log2.LogStep("Bad current camera " + Options.Current.ToString() + " (" + CameraCount.ToString() + ")");
                        Options.Current = 0;
                    }
                    cameraSetting = Options.Cams[Options.Current];
                }
                // A zero FOV or Aspect marks an unset slot. cameraSetting refers to the same array
                // element that ApplyPreset rewrites, so the preset values are the ones used below
                // unless the override handles the slot.
                if (cameraSetting.FOV == 0f || cameraSetting.Aspect == 0f)
                {
                    Log2.LogStep("Camera " + camera.ToString() + " (" + Options.Current.ToString() + ") not ok. Setting default values.");
                    if (camera >= 0)
                    {
                        ApplyPreset(camera);
                    }
                    else
                    {
                        ApplyPreset(Options.Current);
                    }
                }
                // Converts the stored record into the eye and target vectors that UpdateView later
                // sends to the renderer.
                cameraSetting.UpdateLookFromAndAtVectors(ref LookFrom, ref LookAt);

                program.RenderState.A(cameraSetting.FOV, false);
                // The scale multiplies the stored aspect; for example, slot 1's aspect 1.3103687
                // with a scale of 1.5 gives about 1.9656.
                if (aspectScale.HasValue)
                    program.RenderState.B(cameraSetting.Aspect * aspectScale.Value, true);
                else
                    program.RenderState.B(cameraSetting.Aspect, true);
                UpdateView();
            }
        }

        /// <summary>
        /// A negative camera selects Options.Current. Slot 11 comes from Options, and every other
        /// index uses one of the four layout cameras, so the index then only matters for logging
        /// and for the preset reset.
        /// </summary>
        public void ApplyCameraLayout(int camera, DisplayProfile.Layout layout)
        {
            if (program == null || program.ScreenMetrics == null)
            {
                Log2.LogNoteH(null);
                return;
            }
            if (program.RenderState == null)
                return;
            if (camera < 0)
                camera = Options.Current;
            CameraSetting cameraSetting;
            if (camera != 11)
                cameraSetting = SelectCameraForLayout(layout);
            else
                cameraSetting = Options.Cams[11];
            // For an invalid setting only the presets in Options are rewritten; LookFrom, LookAt
            // and the renderer stay unchanged during this call.
            if (cameraSetting.FOV == 0.0 || cameraSetting.Aspect == 0.0)
            {
                Log2.LogStep("Camera " + camera.ToString() + " is invalid.");
                ApplyPresetsTo(Options, camera);
            }
            else
            {
                // Same mapping as CameraSetting.UpdateLookFromAndAtVectors: the target is From
                // with Y negated, and the eye is offset by Side on X, Distance on Y and Height on
                // Z.
                LookFrom.X = cameraSetting.From.X - cameraSetting.Side;
                LookFrom.Y = -cameraSetting.From.Y - cameraSetting.Distance;
                LookFrom.Z = cameraSetting.From.Z + cameraSetting.Height;
                LookAt.X = cameraSetting.From.X;
                LookAt.Y = -cameraSetting.From.Y;
                LookAt.Z = cameraSetting.From.Z;
                program.RenderState.A(cameraSetting.FOV, false);
                // The aspect is taken from ScreenMetrics.Sp here rather than from the setting's
                // own Aspect field.
                program.RenderState.a(program.ScreenMetrics.Sp, true);
                UpdateView();
            }
        }

        public CameraSetting SelectCameraForLayout(DisplayProfile.Layout layout)
        {
            // When program.c(layout) is true one of the Alt cameras is used, otherwise one of the
            // plain ones; program.E(layout) then picks the narrow camera over the wide one.
            return program.c(layout) ? (program.E(layout) ? narrowAltCamera : wideAltCamera) : (program.E(layout) ? narrowCamera : wideCamera);
        }

        /// <summary>
        /// Every change to LookFrom or LookAt reaches the renderer only through this call; without
        /// RenderState it does nothing.
        /// </summary>
        public void UpdateView()
        {
            if (program.RenderState == null)
                return;
            program.RenderState.E(in LookFrom, in LookAt);
        }

        /// <summary>
        /// Every path returns DefaultZoomScale; the device checks only decide which log call is
        /// made.
        /// </summary>
        public static float GetZoomScale()
        {
            if (DeviceDetector.IsHybridDesktopOrOff())
                return DefaultZoomScale;
            if (DeviceDetector.IsHybridTabletActive())
            {
                Log2.LogNoteI((string)null);
                return DefaultZoomScale;
            }
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogNoteI((string)null);
                return DefaultZoomScale;
            }
            Log2.LogNoteH(null);
            return DefaultZoomScale;
        }

        /// <summary>
        /// The first argument is the eye's height above the target and the second is its horizontal
        /// offset toward the target along Y, the same pair that SetPitchAngle and GetDistance read.
        /// </summary>
        public float GetPitchAngle()
        {
            float num1 = this.LookFrom.Z - this.LookAt.Z;
            float num2 = -(this.LookFrom.Y - this.LookAt.Y);
            return MathUtil.C(num1, num2);
        }

        public void SetPitchAngle(float angle, bool clamp)
        {
            // With clamping, the angle is kept between 0 and MaxPitchRadians; 1.553343 radians
            // equals the 89 degrees held in MaxPitchDegrees.
            if (clamp)
            {
                if ((double)angle < 0.0)
                    angle = 0.0f;
                if ((double)angle > (double)MaxPitchRadians)
                    angle = MaxPitchRadians;
            }
            float num1 = this.LookFrom.Z - this.LookAt.Z;
            float num2 = -(this.LookFrom.Y - this.LookAt.Y);
            // The length is taken from the current offsets and kept; only its split between height
            // and Y offset changes. Angle 0 makes the Y offset zero, so it is then raised to
            // MinDistance.
            float num3 = MathUtil.A(num1, num2);
            float num4 = (float)((double)num3 * Math.Sin((double)angle));
            float num5 = (float)((double)num3 * Math.Cos((double)angle));
            if ((double)num4 < (double)MinDistance)
                num4 = MinDistance;
            // Only Y and Z of LookFrom move, so the target and the eye's X stay where they are.
            this.LookFrom.Z = this.LookAt.Z + num5;
            this.LookFrom.Y = this.LookAt.Y - num4;
        }
        public float GetDistance()
        {
            float num1 = this.LookFrom.Z - this.LookAt.Z;
            float num2 = -(this.LookFrom.Y - this.LookAt.Y);
            return MathUtil.A(num1, num2);
        }

        /// <summary>
        /// A length below MinZoomLength becomes 20, and one above the current limit from
        /// ComputeMaxDistance becomes that limit. The pitch read from the current vectors is kept,
        /// so only the eye's distance from the target changes.
        /// </summary>
        public void SetDistance(float length)
        {
            if ((double)length < (double)MinZoomLength)
                length = 20f;
            // Recomputed on every call, so a change in the renderer's limit applies at the next
            // zoom or drag step.
            float? nullable = this.ComputeMaxDistance();
            if (nullable.HasValue && (double)length > (double)nullable.Value)
                length = (nullable.Value);
            float num1 = this.GetPitchAngle();
            float num2 = (float)((double)length * Math.Sin((double)num1));
            float num3 = (float)((double)length * Math.Cos((double)num1));
            if ((double)num2 < (double)MinDistance)
                num2 = MinDistance;
            this.LookFrom.Z = this.LookAt.Z + num3;
            this.LookFrom.Y = this.LookAt.Y - num2;
        }

        /// <summary>
        /// Mode 0 begins a pan from the world point under the pointer, mode 1 begins a
        /// pitch-and-distance drag from the screen point, and any other mode is ignored.
        /// </summary>
        public void BeginDrag(sbyte mode, Vector2 screenPoint, Vector3 worldPoint)
        {
            if (mode == (sbyte)0)
            {
                this.dragStartPoint = new Vector3?(worldPoint);
                this.dragStartLookAt = new Vector3?(this.LookAt);
                this.dragStartLookFrom = new Vector3?(this.LookFrom);
                this.dragStarted = false;
            }
            else
            {
                if (mode != (sbyte)1)
                    return;
                this.rotateStartPoint = new Vector2?(screenPoint);
                this.rotateStarted = false;
                // Starting a rotate drag flattens the target onto Z = 0 before any pitch or
                // distance is measured from it.
                this.LookAt.Z = 0.0f;
            }
        }
        /// <summary>
        /// Per-gesture state shared by BeginDrag, HandleDragMove and EndDrag; a null start point
        /// means that kind of gesture is not active.
        /// </summary>
        private Vector3? dragStartPoint = new Vector3?();
        private Vector3? dragStartLookAt = new Vector3?();
        private Vector3? dragStartLookFrom = new Vector3?();
        private bool dragStarted = false;
        private Vector2? rotateStartPoint = new Vector2?();
        private bool rotateStarted = false;

        /// <summary>
        /// The first move after BeginDrag only records a baseline and applies nothing, which lets
        /// the gesture start without a jump.
        /// </summary>
        public void HandleDragMove(Vector2 screenPoint, Vector3 worldPoint)
        {
            if (this.program.ScreenMetrics == null)
                return;
            if (this.dragStartPoint.HasValue)
            {
                // The offset is measured from the world point saved in BeginDrag and added to the
                // vectors saved after the previous move; moving both eye and target by it pans
                // without changing the viewing angle.
                Vector3 vector3_1 = this.dragStartPoint.Value - worldPoint;
                if (!this.dragStarted)
                {
                    this.dragStartLookFrom = new Vector3?(this.LookFrom);
                    this.dragStartLookAt = new Vector3?(this.LookAt);
                    this.dragStarted = true;
                    return;
                }
                else
                {
                    this.LookAt = this.dragStartLookAt.Value + vector3_1;
                    this.LookFrom = this.dragStartLookFrom.Value + vector3_1;
                    this.UpdateView();
                    this.dragStartLookFrom = new Vector3?(this.LookFrom);
                    this.dragStartLookAt = new Vector3?(this.LookAt);
                }
            }
            if (!this.rotateStartPoint.HasValue)
                return;
            if (!this.rotateStarted)
            {
                this.rotateStartPoint = new Vector2?(screenPoint);
                this.rotateStarted = true;
            }
            else
            {
                // Horizontal screen movement changes pitch by 0.003 radians per unit and vertical
                // movement changes distance by 0.5 per unit. For example, moving 100 units left
                // adds 0.3 radians of pitch, and moving 40 units down makes num2 -40, which adds
                // 20 to the distance.
                float num1 = this.rotateStartPoint.Value.X - screenPoint.X;
                float num2 = this.rotateStartPoint.Value.Y - screenPoint.Y;
                if ((double)num1 != 0.0)
                {
                    float e1 = this.GetPitchAngle() + num1 * 0.003f;
                    this.SetPitchAngle(e1, true);
                }
                if ((double)num2 != 0.0)
                {
                    float e1 = this.GetDistance() + -num2 * 0.5f;
                    this.SetDistance(e1);
                }
                this.UpdateView();
                // The reference point moves with each step, so each move applies only the change
                // since the previous one.
                this.rotateStartPoint = new Vector2?(screenPoint);
            }
        }
        /// <summary>
        /// Ends both kinds of gesture. With store set, the current view is written back into the
        /// slot selected by Options.Current so it survives a later ApplyCamera.
        /// </summary>
        public void EndDrag(sbyte mode, Vector2 screenPoint, Vector3 worldPoint, bool store)
        {
            this.dragStartPoint = new Vector3?();
            this.rotateStartPoint = new Vector2?();
            if (!store)
                return;
            this.GetCurrentCamera().UpdateFromLookFromAndLookAtVectors(this.LookFrom, this.LookAt);
        }
        /// <summary>
        /// Each unit of amount shortens the distance by 5; for example, amount 2 at distance 50
        /// gives 40, then the same bounds as SetDistance apply.
        /// </summary>
        public void Zoom(float amount, bool store)
        {
            float e1 = this.GetDistance() + amount * -5f;
            this.SetDistance(e1);
            this.UpdateView();
            if (!store)
                return;
            this.GetCurrentCamera().UpdateFromLookFromAndLookAtVectors(this.LookFrom, this.LookAt);
        }
        /// <summary>
        /// SetDistance calls this on every change, so the limit tracks the renderer as it changes.
        /// </summary>
        public float? ComputeMaxDistance()
        {
            if (this.program == null)
            {
                Log2.LogNoteH(null);
                return new float?();
            }
            if (this.program.RenderState == null || !this.program.RenderState.R())
                return new float?();
            // The limit is 90% of the value from ak, and it is cached in maxDistance. When RenderState is
            // missing or R() is false, null is returned, no limit applies, and the cached value is
            // left unchanged.
            this.maxDistance = new float?(this.program.RenderState.ak() * 0.9f);
            return this.maxDistance;
        }

        /// <summary>
        /// Returns null when Options.Current is outside the Cams array, which callers that store
        /// into the result must allow for.
        /// </summary>
        public CameraSetting GetCurrentCamera()
        {
            if (this.Options.Current < (short)0 || (int)this.Options.Current >= this.Options.Cams.Length)
            {
                Log2.LogStep("Bad current camera number: " + this.Options.Current.ToString());
                return (CameraSetting)null;
            }

            return this.Options.Cams[(int)this.Options.Current];
        }
        /// <summary>
        /// Protobuf member numbers identify the fields in serialized data, so renumbering them
        /// would break reading previously stored settings.
        /// </summary>
        [ProtoContract]
        [Obfuscation]
        public class CameraSetting
        {
            [ProtoMember(1)]
            public Vector3 From = Vector3.Zero;

            [ProtoMember(2)]
            public float Side = 0.0f;

            [ProtoMember(3)]
            public float Distance = 0.0f;

            [ProtoMember(4)]
            public float Height = 0.0f;

            [ProtoMember(5)]
            public float FOV = 0.0f;

            [ProtoMember(6)]
            public float Aspect = 0.0f;

            /// <summary>
            /// Inverse of UpdateLookFromAndAtVectors. For example, lookAt (0, 0, -100) and lookFrom
            /// (0, -0.0001, 115) give From (0, 0, -100), Side 0, Distance 0.0001 and Height 215.
            /// </summary>
            public void UpdateFromLookFromAndLookAtVectors(Vector3 lookFrom, Vector3 lookAt)
            {
                Vector3Extensions.Set(ref this.From, lookAt.X, -lookAt.Y, lookAt.Z);
                this.Side = this.From.X - lookFrom.X;
                this.Distance = -this.From.Y - lookFrom.Y;
                this.Height = lookFrom.Z - this.From.Z;
            }

            public void UpdateLookFromAndAtVectors(ref Vector3 lookFrom, ref Vector3 lookAt)
            {
                Vector3Extensions.Set(ref lookFrom, this.From.X - this.Side, -this.From.Y - this.Distance, this.From.Z + this.Height);
                Vector3Extensions.Set(ref lookAt, this.From.X, -this.From.Y, this.From.Z);
            }

            /// <summary>
            /// Uses the same argument order as the controller's GetPitchAngle, with height first
            /// and horizontal offset second, so the stored and live angles agree.
            /// </summary>
            public float GetAngle() => MathUtil.C(this.Height, this.Distance);

            /// <summary>
            /// Rotates the stored eye about the target while keeping its length; Side and From stay
            /// as they are, and the horizontal offset is raised to MinDistance when it falls below
            /// it.
            /// </summary>
            public void SetAngle(float angle)
            {
                float num1 = MathUtil.A(this.Height, this.Distance);
                this.Distance = (float)((double)num1 * Math.Sin((double)angle));
                this.Height = (float)((double)num1 * Math.Cos((double)angle));
                if ((double)this.Distance >= (double)MinDistance)
                    return;
                this.Distance = MinDistance;
            }

            public float GetLength() => MathUtil.A(this.Height, this.Distance);

            /// <summary>
            /// Same bounds as the controller's SetDistance for the lower end, but with no upper
            /// limit, since no renderer is consulted here.
            /// </summary>
            public void SetLength(float length)
            {
                if ((double)length < (double)MinZoomLength)
                    length = 20f;
                float num1 = this.GetAngle();
                this.Distance = (float)((double)length * Math.Sin((double)num1));
                this.Height = (float)((double)length * Math.Cos((double)num1));
                if ((double)this.Distance >= (double)MinDistance)
                    return;
                this.Distance = MinDistance;
            }
        }

        [ProtoContract]
        [Obfuscation(ApplyToMembers = false)]
        public class CameraOptions
        {
            [ProtoMember(1)]
            [Obfuscation]
            public CameraSetting[] Cams;

            /// <summary>
            /// Index into Cams chosen when ApplyCamera or ApplyCameraLayout receives -1;
            /// GetCurrentCamera and EndDrag also read it.
            /// </summary>
            [ProtoMember(2)]
            [Obfuscation]
            public short Current;

            public CameraOptions() => Initialize();

            /// <summary>
            /// Initialize runs first, so the array and presets exist even when Cameras is null and
            /// CopyFrom returns without copying.
            /// </summary>
            public CameraOptions(CameraOptions Cameras)
            {
                Initialize();
                CopyFrom(Cameras);
            }

            /// <summary>
            /// Slots are created before the presets run, because ApplyPresetsTo only sets fields on
            /// existing objects and would otherwise fail on null entries.
            /// </summary>
            private void Initialize()
            {
                Current = 1;
                Cams = new CameraSetting[CameraCount];
                for (int index = 0; index < CameraCount; ++index)
                    Cams[index] = new CameraSetting();
                CameraController2.ApplyPresetsTo(this, -1);
            }

            /// <summary>
            /// Forwards to CopyFrom.
            /// </summary>
            public void A(CameraOptions other) => CopyFrom(other);

            public void CopyFrom(CameraOptions other)
            {
                if (other == null)
                    return;
                DataHelpers.CopyMembers(this, other);
            }
        }
        /// <summary>
        /// Return true to mark the request as handled and skip the built-in presets for that call.
        /// </summary>
        public delegate bool CameraOverride(CameraController2.CameraOptions options, int camera);
        public const float MinZoomLength = 20f;
        public const float DefaultZoomScale = 1.3f;
        public const float MaxPitchRadians = 1.553343f;
        /// <summary>
        /// Last limit stored by ComputeMaxDistance; it keeps its old value whenever that method
        /// returns null.
        /// </summary>
        public float? maxDistance = new float?();
        /// <summary>
        /// Aspects of the four layout cameras built in the constructor; ApplyCamera sends a
        /// setting's Aspect to RenderState.B, while ApplyCameraLayout uses the screen metrics value
        /// instead.
        /// </summary>
        private const float NarrowAspect = 0.73f;
        private const float NarrowAltAspect = 0.8f;
        private const float WideAspect = 1.6f;
        private const float WideAltAspect = 1.44f;
        public const float MaxPitchDegrees = 89f;
    }
}
