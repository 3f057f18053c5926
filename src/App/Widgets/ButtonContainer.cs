using System;
using System.Collections.Generic;
using Engine;
using Utilities;
using App.Menus;

namespace App.Widgets
{
	//	The buttons of a window, and the factory calls that make them
	//	----
	public class ButtonContainer
	{
		public WindowManager Host;
		public Window xU;
		public List <Button> Buttons = new List <Button> ();
		int created;

		public ButtonContainer (
			WindowManager host,
			Window window)
		{
			this.Host = host ?? window?.Owner;
			this.xU = window;
		}

		public List <Button> xu
		{
			get { return this.Buttons; }
		}

		//	Number of buttons made so far (gives unique names).
		public int I ()
		{
			return this.created;
		}

		T Add <T> (
			T button) where T : Button
		{
			this.created++;
			if (this.Buttons.Contains (button) == false)
			{
				this.Buttons.Add (button);
			}
			button.UpdateLayout2 ();
			return button;
		}

		//	Takes a button off (a grid cleared, a window's button dropped).
		public void a (
			Button button)
		{
			if (button == null)
			{
				Log2.LogNoteD (null);
				return;
			}
			button.Release ();
			this.Remove (button);
		}

		//	Removes every button.
		public void h ()
		{
			this.Reset ();
			this.Buttons.Clear ();
		}
		public void l ()
		{
			this.Reset ();
		}
		//	Releases every button's pressed, hover and open-list state; the buttons stay.
		public void Reset ()
		{
			foreach (Button button in this.Buttons.ToArray ())
			{
				button.Release ();
			}
		}
		public Button i ()
		{
			return this.Buttons.Count > 0 ? this.Buttons [0] : null;
		}

		public bool Remove (
			Button button)
		{
			return this.Buttons.Remove (button);
		}



		//	Plain buttons
		public Button A (
			string name,
			Button.ButtonKind kind,
			string texture,
			string text,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new Button (this.Host, name, this, kind, texture, text, x, y, width, height));
		}
		public Button A (
			string name,
			Button.ButtonKind kind,
			string texture,
			string text,
			in Dimension area)
		{
			return this.A (name, kind, texture, text, area.X, area.Y, area.W, area.H);
		}
		public Button AddButton (string name, Button.ButtonKind kind, string texture, string text, float x, float y, float width, float height) { return this.A (name, kind, texture, text, x, y, width, height); }
		public Button Add (string name, Button.ButtonKind kind, string texture, string text, float x, float y, float width, float height) { return this.A (name, kind, texture, text, x, y, width, height); }
		public Button AddLabel (string name, Button.ButtonKind kind, string texture, string text, in Dimension area) { return this.A (name, kind, texture, text, area); }
		public Button A (string name, string text, in Dimension area, string texture) { return this.A (name, Button.ButtonKind.Word, texture, text, area); }
		public SliderControl AddButton (string name, string texture, string text, float x, float y, float width, float height) { return this.A (name, texture, text, x, y, width, height); }

		//	Sliders / value fields (Colon)
		public SliderControl A (
			string name,
			string texture,
			string text,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new SliderControl (this.Host, name, this, texture, text, x, y, width, height));
		}
		public SliderControl A (
			string name,
			string texture,
			string text,
			in Dimension area)
		{
			return this.A (name, texture, text, area.X, area.Y, area.W, area.H);
		}
		public SliderControl AddSlider (string name, string texture, string text, float x, float y, float width, float height) { return this.A (name, texture, text, x, y, width, height); }

		//	Push buttons, frames and sections (Mark)
		public PushButton C (
			string name,
			string texture,
			string overlay,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new PushButton (this.Host, name, this, texture, overlay, x, y, width, height));
		}
		public PushButton a (
			string name,
			string texture,
			string overlay,
			in Dimension area)
		{
			return this.C (name, texture, overlay, area.X, area.Y, area.W, area.H);
		}
		public PushButton AddPushButton (string name, string texture, string overlay, float x, float y, float width, float height) { return this.C (name, texture, overlay, x, y, width, height); }
		public PushButton AddFrame (string name, string texture, string overlay, float x, float y, float width, float height) { return this.C (name, texture, overlay, x, y, width, height); }
		public PushButton AddSection (string name, string texture, string overlay, float x, float y, float width, float height) { return this.C (name, texture, overlay, x, y, width, height); }

		//	Lists (Tab)
		public ChatSource A (
			string name,
			string texture,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new ChatSource (this.Host, name, this, texture, x, y, width, height));
		}
		public ChatSource A (
			string name,
			string texture,
			in Dimension area)
		{
			return this.A (name, texture, area.X, area.Y, area.W, area.H);
		}
		public ChatSource AddList (string name, string texture, float x, float y, float width, float height) { return this.A (name, texture, x, y, width, height); }

		//	Text boxes (Bracket)
		public DetailsBox B (
			string name,
			string texture,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new DetailsBox (this.Host, name, this, texture, x, y, width, height));
		}
		public DetailsBox B (
			string name,
			string texture,
			in Dimension area)
		{
			return this.B (name, texture, area.X, area.Y, area.W, area.H);
		}
		public DetailsBox AddDetailsBox (string name, string texture, float x, float y, float width, float height) { return this.B (name, texture, x, y, width, height); }
		public DetailsBox AddDetails (string name, string texture, float x, float y, float width, float height) { return this.B (name, texture, x, y, width, height); }

		//	Colour pickers
		public ColourPicker b (
			string name,
			string texture,
			string text,
			float x,
			float y,
			float width,
			float height)
		{
			return this.Add (new ColourPicker (this.Host, name, this, texture, text, x, y, width, height));
		}
		public ColourPicker AddColourPicker (string name, string texture, string text, float x, float y, float width, float height) { return this.b (name, texture, text, x, y, width, height); }

		//	Charts (Brace)
		public ChartView a (
			string name,
			string texture,
			in Dimension area)
		{
			return this.Add (new ChartView (this.Host, name, this, texture, area.X, area.Y, area.W, area.H));
		}
		public ChartView AddChart (string name, string texture, in Dimension area) { return this.a (name, texture, area); }
	}
}
