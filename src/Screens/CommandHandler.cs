/*
 * Pause menu for a Hearts game that leaves input, data and redraw callbacks empty and acts only on
 * the Done button, which returns the game to its main menu.
 */
using App.Widgets;
using Game;
using App.Menus;

namespace Screens
{
	public class CommandHandler : PauseMenu
	{
		private HeartsGame game;

		public CommandHandler(HeartsGame e, ScreenHost host) : base(host)
		{
			game = e;
		}

		~CommandHandler()
		{
		}

		public override void OnEvent(InputEvent inputEvent)
		{
		}

		public override void OnData(object data)
		{
		}

		public override void OnRedraw()
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			// The object casts compare references, so only that exact button instance matches.
			if ((object)button == (object)DoneButton)
			{
				game.ShowMainMenu();
			}
			else
			{
				// Any other button reports false, meaning this handler did not take the command.
				return false;
			}
			return true;
		}
	}
}
