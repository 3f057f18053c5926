using System;
using System.Collections.Generic;
using Utilities;
using App.Core;

namespace App.Widgets
{
	//	The screens of a ScreenHost: each is a Control under a ScreenId. Entering a screen
	//	lets it build its window workspaces (OnHostReady) and gives it its data (OnData); leaving
	//	removes every workspace made since it was entered, open dialogs apart.
	//	----
	public class ScreenManager
	{
		public delegate bool ScreenChangeHandler ();
		public delegate void OpenHandler ();
		public delegate void CloseHandler ();

		//	Redraw / relayout requested
		public bool Ra;
		public bool RA;

		readonly DisplayProfile display;
		readonly WindowManager manager;
		readonly Dictionary <ScreenId, Control> screens = new Dictionary <ScreenId, Control> ();
		readonly Dictionary <ScreenId, List <WindowWorkspace>> built = new Dictionary <ScreenId, List <WindowWorkspace>> ();
		readonly List <ScreenId> history = new List <ScreenId> ();
		ScreenChangeHandler changeHandler;
		OpenHandler openHandler;
		CloseHandler closeHandler;
		ScreenId current;
		ScreenId next;
		ScreenId previous;
		ScreenId popup;
		bool isOn;

		public ScreenManager (
			DisplayProfile display,
			WindowManager manager)
		{
			this.display = display;
			this.manager = manager;
		}

		public void A (ScreenChangeHandler handler) { this.changeHandler = handler; }
		public void A (OpenHandler handler) { this.openHandler = handler; }
		public void A (CloseHandler handler) { this.closeHandler = handler; }

		//	Registers a screen; an id already used is refused.
		public bool A (
			ScreenId id,
			Control screen)
		{
			if (screen == null || this.screens.ContainsKey (id))
			{
				Log2.LogStep ("Could not add screen " + id.ToString ());
				return false;
			}
			this.screens [id] = screen;
			return true;
		}
		public bool A (
			ScreenId id)
		{
			if (this.screens.ContainsKey (id) == false)
			{
				return false;
			}
			if (this.current == id && this.isOn)
			{
				this.Leave (id);
				this.current = ScreenId.None;
			}
			this.screens.Remove (id);
			return true;
		}
		//	Whether the screen is registered; while screens are off it also becomes the one to
		//	open first.
		public bool a (
			ScreenId id)
		{
			if (this.isOn == false)
			{
				this.next = id;
			}
			return this.screens.ContainsKey (id);
		}
		public Control GetScreen (
			ScreenId id)
		{
			Control screen;
			return this.screens.TryGetValue (id, out screen) ? screen : null;
		}

		//	Screens on: the pending screen (or the current one) is entered.
		public void A (
			bool? animated)
		{
			this.isOn = true;
			ScreenId target = this.next.IsValid () ? this.next : this.current;
			this.next = ScreenId.None;
			if (target.IsValid ())
			{
				this.Enter (target, null);
			}
			this.openHandler?.Invoke ();
		}
		//	Screens off: the current screen's workspaces go.
		public void A (
			bool? animated,
			object data)
		{
			if (this.current.IsValid ())
			{
				this.Leave (this.current);
			}
			this.isOn = false;
			this.closeHandler?.Invoke ();
		}
		public bool E ()
		{
			return this.isOn;
		}

		//	Switch to a screen, giving it data.
		public void A (
			ScreenId id,
			object data)
		{
			if (this.screens.ContainsKey (id) == false)
			{
				Log2.LogStep ("No screen " + id.ToString ());
				return;
			}
			if (this.isOn == false)
			{
				this.next = ScreenId.None;
				this.isOn = true;
				this.Enter (id, data);
				this.openHandler?.Invoke ();
				return;
			}
			this.Enter (id, data);
		}
		public void b (ScreenId id) { this.A (id, null); }

		void Enter (
			ScreenId id,
			object data)
		{
			ScreenId from = this.current;
			if (from.IsValid () && from != id)
			{
				this.Leave (from);
				this.history.Add (from);
				this.previous = from;
			}
			this.current = id;
			Control screen = this.GetScreen (id);
			if (screen == null)
			{
				return;
			}
			if (this.built.ContainsKey (id) == false && this.manager != null)
			{
				this.built [id] = new List <WindowWorkspace> (this.manager.N ().collections);
				screen.OnHostReady (this.manager);
			}
			screen.OnData (data);
			this.Ra = true;
		}
		void Leave (
			ScreenId id)
		{
			List <WindowWorkspace> before;
			if (this.built.TryGetValue (id, out before))
			{
				foreach (WindowWorkspace workspace in this.manager.N ().collections.FindAll (workspace => before.Contains (workspace) == false && this.manager.IsDialog (workspace) == false))
				{
					this.manager.N ().RemoveCollection (workspace);
				}
				this.built.Remove (id);
			}
			if (this.popup == id)
			{
				this.popup = ScreenId.None;
			}
		}

		//	Back to the previous screen; false when there is none.
		public bool C ()
		{
			if (this.popup.IsValid ())
			{
				this.Leave (this.popup);
				this.popup = ScreenId.None;
				return true;
			}
			if (this.history.Count == 0)
			{
				return false;
			}
			ScreenId target = this.history [this.history.Count - 1];
			this.history.RemoveAt (this.history.Count - 1);
			ScreenId from = this.current;
			this.Leave (from);
			this.current = ScreenId.None;
			this.Enter (target, null);
			this.previous = this.history.Count > 0 ? this.history [this.history.Count - 1] : ScreenId.None;
			return true;
		}

		//	A screen shown over the current one.
		public void B (
			ScreenId id)
		{
			Control screen = this.GetScreen (id);
			if (screen == null)
			{
				Log2.LogStep ("No screen " + id.ToString ());
				return;
			}
			this.popup = id;
			this.built [id] = new List <WindowWorkspace> (this.manager.N ().collections);
			screen.OnHostReady (this.manager);
		}
		//	Whether the screens run (HeartsGame advances its table only then).
		public bool e ()
		{
			return this.isOn || this.popup.IsValid ();
		}

		public ScreenId F () { return this.current; }
		public ScreenId f () { return this.next; }
		public ScreenId G () { return this.previous; }

		//	Per frame: the current screen (and popup) tick.
		public void c ()
		{
			if (this.isOn == false)
			{
				return;
			}
			Control screen = this.GetScreen (this.current);
			if (screen != null && screen.OnTick ())
			{
				this.Ra = true;
			}
			if (this.popup.IsValid ())
			{
				this.GetScreen (this.popup)?.OnTick ();
			}
		}
		//	Draw: the screens get the draw event, a requested relayout first.
		public void D ()
		{
			if (this.isOn == false)
			{
				return;
			}
			//	A requested relayout rebuilds the screen through its change handler.
			if (this.RA == true)
			{
				this.RA = false;
				this.changeHandler?.Invoke ();
				this.A (InputEvent.Resize);
			}
			this.Ra = false;
			this.A (InputEvent.Draw);
		}
		//	Leaves every screen and forgets them.
		public void d ()
		{
			foreach (ScreenId id in new List <ScreenId> (this.built.Keys))
			{
				this.Leave (id);
			}
			this.screens.Clear ();
			this.history.Clear ();
			this.current = ScreenId.None;
			this.next = ScreenId.None;
			this.previous = ScreenId.None;
			this.isOn = false;
		}
		//	Refresh: every shown screen gets the refresh event.
		public void H ()
		{
			this.A (InputEvent.Refresh);
		}

		//	Events go to the current screen and the popup; the window manager's per-frame tick
		//	runs their tick (OnTick) and update (OnRedraw) first.
		public void A (
			InputEvent e)
		{
			if (this.isOn == false)
			{
				return;
			}
			if (e == InputEvent.Tick)
			{
				this.c ();
				this.GetScreen (this.current)?.OnRedraw ();
				if (this.popup.IsValid ())
				{
					this.GetScreen (this.popup)?.OnRedraw ();
				}
			}
			this.GetScreen (this.current)?.OnEvent (e);
			if (this.popup.IsValid ())
			{
				this.GetScreen (this.popup)?.OnEvent (e);
			}
		}
		//	Raw input goes first to the popup's, then the current screen's input handler.
		public bool A (
			in InputEvents.InputEvent e)
		{
			if (this.isOn == false)
			{
				return false;
			}
			Control popupScreen = this.popup.IsValid () ? this.GetScreen (this.popup) : null;
			if (popupScreen?.inputHandler != null && popupScreen.inputHandler (in e))
			{
				return true;
			}
			Control screen = this.GetScreen (this.current);
			return screen?.inputHandler != null && screen.inputHandler (in e);
		}
	}
}
