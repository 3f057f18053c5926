/*
 * Keeps a camera position and look-at point plus a target zoom and offset, pushes them into the
 * display profile's graphics on Apply, and puts the earlier graphics settings back on Restore.
 * Apply stores perspective, camera-enabled, depth-buffer, zoom and offset state in the saved
 * fields, so Restore only has something to restore after a successful Apply. Update is meant to
 * run once per frame and advances three independent motions, each scaled by the profile's
 * DeltaSeconds: a velocity, a timed move toward the look-at point, and a drift.
 */
using System;

using App.Core;
using Utilities;

using Microsoft.Xna.Framework;

namespace App.Cameras
{
	public class CameraController
	{
        private DisplayProfile      profile             = null;

		private bool				applied				= false;
		private bool				savedPerspective	= false;
		private bool				savedCameraEnabled	= false;
		private bool				savedDepth			= false;
		private float				savedZoom			= 0;
		private float				savedTargetX		= 0;
		private float				savedTargetY		= 0;
		private bool				velocityActive		= false;
		private VelocityState		velocity			= new VelocityState ();
		private bool				moveActive			= false;
		private MoveState			move				= new MoveState ();
		private bool				driftActive			= false;
		private DriftState			drift				= new DriftState ();
		public float				targetX				= 0;
		public float				targetY				= 0;
		public float				targetZoom			= 0;
		public Vector3				position			= new Vector3 (0, -1, 100.0f);
		public Vector3				lookAt				= new Vector3 (0,  0,   0);

		public void SetTargetXY (float e, float f) { targetX = e; targetY = f; }
		public void SetTargetZoom (float e) { targetZoom = e; }
		public void SetPosition (float e, float f, float g) { position = new Vector3 (e, f, g); }
		public void SetLookAt (float e, float f, float g) { lookAt = new Vector3 (e, f, g); }

		public void StopMove () { moveActive = false; }
		public void StopDrift () { driftActive = false; }

		/// <summary>
		/// Returns references to the fields themselves, so a caller can change position or lookAt
		/// in place without going through the setters.
		/// </summary>
		public ref Vector3 GetLookAtRef () { return ref lookAt; }
		public ref Vector3 GetPositionRef () { return ref position; }

		public CameraController (DisplayProfile _g)
		{
			profile = _g;
			targetX = 0;
			targetY = 0;
			targetZoom = 0;
			position = new Vector3 (0, -1, 100);
			lookAt = new Vector3 (0, 0, 0);
			applied = false;
			savedPerspective = false;
			savedCameraEnabled = false;
			savedDepth = false;
			savedZoom = 0;
			savedTargetX = 0;
			savedTargetY = 0;
			velocityActive = false;
			velocity = new VelocityState ();
			moveActive = false;
			move = new MoveState ();
			driftActive = false;
			drift = new DriftState ();
		}

		/// <summary>
		/// Calling Apply again while applied only logs and returns true, which keeps the first
		/// snapshot. With no graphics it returns false and changes nothing.
		/// </summary>
		public bool Apply ()
		{
			if (applied)									{ Log2.LogNoteB (); return (true); }

			if (profile.Graphics == null)					return (false);
			savedPerspective = profile.Graphics.IsPerspective ();
			savedCameraEnabled = profile.Graphics.IsCameraEnabled ();
			// Depth testing is switched on here, and whatever SetDepthBuffer returns is kept for
			// Restore to pass back.
			savedDepth = profile.Graphics.SetDepthBuffer (true);

			savedZoom = profile.Graphics.GetZoom ();
			profile.Graphics.GetOffset (out savedTargetX, out savedTargetY);

			// Zoom and offset are sent only when they differ from the current graphics values, and
			// the projection is rebuilt once after both.
			if (targetZoom != savedZoom || targetX != savedTargetX || targetY != savedTargetY)
			{
				if (targetZoom != savedZoom)								profile.Graphics.SetZoom (targetZoom, false);
				if (targetX != savedTargetX || targetY != savedTargetY)		profile.Graphics.SetOffset (targetX, targetY, false);
				profile.Graphics.UpdateProjection ();
			}

			profile.Graphics.SetCamera (position, lookAt);

			applied = true;
			return (true);
		}

		public void Restore ()
		{
			// Without graphics nothing can be restored, so an applied state is simply dropped.
			// Without a prior Apply the saved fields hold no snapshot, and Restore only logs.
			if (profile.Graphics == null)					{ if (applied) { Log2.LogNoteH (); applied = false; } return; }
			if (!applied)									{ Log2.LogNoteR (); return; }

			if (savedZoom != targetZoom || savedTargetX != targetX || savedTargetY != targetY)
			{
				if (savedZoom != targetZoom)								profile.Graphics.SetZoom (savedZoom, false);
				if (savedTargetX != targetX || savedTargetY != targetY)		profile.Graphics.SetOffset (savedTargetX, savedTargetY, false);
				profile.Graphics.UpdateProjection ();
			}
			profile.Graphics.SetDepthBuffer (savedDepth);

			// When the saved mode was perspective, the camera is explicitly enabled or disabled.
			// Otherwise DisableCamera is called only if the camera had been off.
			if (savedPerspective)
			{
				if (savedCameraEnabled)						profile.Graphics.EnableCamera (true);
				else										profile.Graphics.EnableCamera (false);
			}
			else if (!savedCameraEnabled)					profile.Graphics.DisableCamera ();

			applied = false;
		}
		
		public void Translate (Vector3 _v) { position += _v; }

		public void StartVelocity (Vector3 _v) { velocityActive = true; velocity.Velocity = _v; }
		/// <summary>
		/// Jumps at once by a percentage of the way to lookAt. For example, from (0,-1,100) toward
		/// (0,0,0) with 25, position becomes (0,-0.75,75).
		/// </summary>
		public void MoveTowardLookAt (float _f) { position = MathUtil.Lerp (position, lookAt, _f / 100.0f); }

		/// <summary>
		/// The end point is the same percentage lerp, fixed at the start. Update then uses Speed as
		/// the fraction of the move covered per second, so Speed 0.5 finishes in about two seconds.
		/// </summary>
		public void StartMoveTo (float _fAmt, float _fPxPerSec) { moveActive = true; move.Speed = _fPxPerSec; move.StartPosition = position;  move.EndPosition = MathUtil.Lerp (position, lookAt, _fAmt / 100.0f); move.Progress = 0; }

		/// <summary>
		/// Null or zero components are skipped. Each applied offset moves position and lookAt
		/// together, so the viewing direction does not change.
		/// </summary>
		public void Nudge (float? _x, float? _y, float? _z) 
		{
			if (_x.HasValue && (_x.Value != 0))			{ position.X += _x.Value; lookAt.X += _x.Value; }
			if (_y.HasValue && (_y.Value != 0))			{ position.Y += _y.Value; lookAt.Y += _y.Value; }
			if (_z.HasValue && (_z.Value != 0))			{ position.Z += _z.Value; lookAt.Z += _z.Value; }
		}

		public void StartDrift (Vector3 _v) { driftActive = true; drift.Drift = _v; }
		public void SetDrift (float x, float y, float z) { driftActive = true; Vector3Extensions.Set (ref drift.Drift, x, y, z); }

		public void Update ()
		{
			// Velocity moves only position, so with lookAt fixed the camera turns toward its
			// target as it travels.
			if (velocityActive)
			{
				if (velocity.Velocity.X != 0)				position.X += velocity.Velocity.X * profile.DeltaSeconds;
				if (velocity.Velocity.Y != 0)				position.Y += velocity.Velocity.Y * profile.DeltaSeconds;
				if (velocity.Velocity.Z != 0)				position.Z += velocity.Velocity.Z * profile.DeltaSeconds;
			}
			if (moveActive)
			{
				// Position is taken from Progress before Progress advances. On the frame where
				// Progress reaches 1, the camera snaps to EndPosition and the move ends.
				position = MathUtil.Lerp (move.StartPosition, move.EndPosition, move.Progress);
				move.Progress += move.Speed * profile.DeltaSeconds;
				if (move.Progress >= 1.0f)					{ position = move.EndPosition; moveActive = false; }
			}
			// Drift shifts both points by the same amount, which pans the view without turning it.
			if (driftActive)
			{
				if (drift.Drift.X != 0)
				{
					float	_fAmt	= drift.Drift.X * profile.DeltaSeconds;
					position.X += _fAmt;
					lookAt.X += _fAmt;
				}
				if (drift.Drift.Y != 0)
				{
					float	_fAmt	= drift.Drift.Y * profile.DeltaSeconds;
					position.Y += _fAmt;
					lookAt.Y += _fAmt;
				}
				if (drift.Drift.Z != 0)
				{
					float	_fAmt	= drift.Drift.Z * profile.DeltaSeconds;
					position.Z += _fAmt;
					lookAt.Z += _fAmt;
				}
			}
		}

		public void Reset ()
		{
		}

        public class VelocityState
        {
            public Vector3				Velocity		= Vector3.Zero;
        }
        public class MoveState
        {
			public float			Speed			= 0;
			public Vector3			StartPosition	= Vector3.Zero;
			public Vector3			EndPosition		= Vector3.Zero;
			public float			Duration		= 0;
			public float			Progress		= 0;
        }
        public class DriftState
        {
            public Vector3				Drift			= Vector3.Zero;
        }
    }
}
