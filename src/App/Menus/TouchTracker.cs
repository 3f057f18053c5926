using System.Linq;
using Microsoft.Xna.Framework;
using Utilities;

namespace App.Menus
{
	//
	// Tracks the press from either the mouse or a single finger of a touch, and decides
	// whether it has moved far enough to be cancelled as a tap.
	//

	public class TouchTracker
	{
		//
		// Constants
		//

		private const double mouseDelay = 0d;
		private const float mouseThreshold = 20f;
		private const double touchDelay = 0.15;
		private const float touchThreshold = 4f;

		//
		// Globals
		//

		// Fields
		private DisplayProfile profile;
		public sbyte? activeSlot;
		public TouchSlot[] slots;

		//
		// Constructor
		//

		public TouchTracker( DisplayProfile profile )
		{
			this.profile = profile;
			// Three slots, indexed 0 to 2. BeginTouch and EndTouch reject any other index.
			slots = new TouchSlot[3];

			for (int i=0; i<slots.Length; i++)
				slots[i] = new TouchSlot();
		}

		//
		// Notify press start
		//

		public void BeginTouch( sbyte index, Vector2 position, bool locked )
		{
			// Max 3 supported
			if ( index < 0 || index > (sbyte)2 )
			{
				Log2.LogNoteD(null);
				return;
			}

			// Remember active slot
			activeSlot = index;

			// Acquire our slot
			TouchSlot slot = slots[(int)index];

			// Set
			slot.IsDown = true;

			// Start position
			slot.StartPosition = position;

			// Start time
			slot.StartTime = profile.Time;

			slot.IsLocked = locked;

			// Not cancelled yet
			slot.IsCancelled = false;
		}

		//
		// Notify move. Cancels the press once it has moved past the threshold after the delay.
		//

		public void MoveTouch( Vector2 position )
		{
			// Empty
			if ( ! activeSlot.HasValue )
				return;

			// My slot
			TouchSlot slot = slots[(int)activeSlot.Value];

			// Started?
			if ( ! slot.IsDown )
				return;

			// Locked?
			if ( slot.IsLocked )
				return;

			// Already cancelled?
			if ( slot.IsCancelled )
				return;

			// The press is cancelled once, and it stays cancelled until BeginTouch or EndTouch
			// clears it. Locked presses never cancel.
			if ( DeviceDetector.IsHybridPhoneOrTablet() )
			{
				// On touch, a drag counts only after 0.15 s. A move of more than 4 units on either
				// axis then cancels the tap.
				if ( profile.Time > slot.StartTime + touchDelay )
				{
					// Limited area on touch
					if ( MathUtil.A(slot.StartPosition.X - position.X) > 4f || MathUtil.A(slot.StartPosition.Y - position.Y) > 4f )
					{
						// Done
						slot.IsCancelled = true;
						return;
					}
				}
			}
			else
			{
				// The mouse has no delay, but allows 20 units on either axis before it cancels.
				if ( profile.Time > slot.StartTime + mouseDelay )
				{
					// Conservative area for the mouse
					if ( MathUtil.A(slot.StartPosition.X - position.X) > mouseThreshold || MathUtil.A(slot.StartPosition.Y - position.Y) > mouseThreshold )
					{
						// Done
						slot.IsCancelled = true;
					}
				}
			}		
		}

		//
		// Notify Mouse Up / All Touches Up. Make empty.
		//

		public void EndTouch( sbyte index, Vector2 position )
		{
			// Max 3 supported
			if ( index < 0 || index > (sbyte)2 )
			{
				Log2.LogNoteD(null);
				return;
			}

			// Acquire our slot
			TouchSlot slot = slots[(int)index];

			// Not active
			slot.IsDown = false;

			// Not locked
			slot.IsLocked = false;

			// Not cancelled
			slot.IsCancelled = false;
		}

		//
		// Active slot
		//

		public TouchSlot GetActiveSlot()
		{
			// Empty
			if ( ! activeSlot.HasValue )
				return null;
			
			return slots[(int)activeSlot.Value];
		}

		//
		// Reset
		//

		public void Reset()
		{
			// Only forgets the active index. The slot flags stay as they were.
			activeSlot = null;
		}

		//
		// A press slot
		//

		public class TouchSlot
		{
			// Fields
			public bool IsDown;
			public Vector2 StartPosition;
			public double StartTime;
			public bool IsLocked;
			public bool IsCancelled;
		}
	}
}
