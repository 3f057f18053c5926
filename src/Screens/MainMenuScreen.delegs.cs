/*
 * Declares the parameterless callback that Close invokes once after closing the window.
 */
using App.Boards;

namespace Screens
{
    public partial class MainMenuScreen : ScreenBase
    {
        public delegate void CloseCallback ();
    }
}
