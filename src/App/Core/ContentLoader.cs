using System.Collections.Generic;
using App.Widgets;
using Screens;

namespace App.Core
{
    /// <summary>Keeps the history of keyboard focus moves the screens report.</summary>
    public class ContentLoader
    {
        public readonly List<(Button Previous, Button Next, FocusHistory.EntryKind Kind)> FocusMoves = new List<(Button, Button, FocusHistory.EntryKind)>();

        public void RecordFocus(Button previous, Button next, FocusHistory.EntryKind kind)
        {
            FocusMoves.Add((previous, next, kind));
        }
    }
}
