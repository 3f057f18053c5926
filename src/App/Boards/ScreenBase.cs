using System.Collections.Generic;
using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// Base of the screens that lay themselves out: it turns the control callbacks into enter,
	/// exit, layout, per-frame update, draw and click hooks.
	/// </summary>
	public abstract class ScreenBase : Control
	{
		public DisplayProfile profile;
		public DisplayProfile displayProfile;
		public Window frame;
		public Button heading;
		public Button alwaysContinueLabel;
		public Button alwaysContinueList;
		public Button alwaysContinueHelp;
		public List<Button> lanButtons;

		protected ScreenBase(ScreenHost host) : base(host)
		{
			profile = window?.B();
			displayProfile = profile;
		}

		public virtual void OnEnter(object data)
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void LayoutScreen(object p = null)
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Draw(InputEvent e)
		{
		}

		public virtual bool QueueTransition(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		public virtual bool HandleControlClick(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				return false;
			}
			profile = host.B();
			displayProfile = profile;
			return true;
		}

		public override void OnLoad()
		{
			OnExit();
		}

		public override void OnData(object data)
		{
			OnEnter(data);
			LayoutScreen(data);
		}

		public override void OnRedraw()
		{
			Update();
		}

		public override void OnEvent(InputEvent e)
		{
			Draw(e);
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return QueueTransition(button, snapshot) || HandleControlClick(button, snapshot);
		}
	}
}
