namespace Utilities
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Turns the MonoGame keyboard, mouse and text input of each frame into input events.
    /// Keys, typed characters and (where the window reports them) mouse buttons arrive as they
    /// happen and keep their order, so a press and release within one frame are both seen.
    /// </summary>
    public class InputEvents
    {
        public enum InputKind
        {
            BJt,
            BJU,
            BJV,
            BJv,
            BJW,
            BJw,
            BJX,
            BJy,
            MouseMove = BJt,
            PointerMove = BJt,
            PointerButton = BJU,
            MouseDown = BJU,
            Touch = BJW,
            TouchMove = BJw,
            MouseUp = BJX,
            MouseWheel = 8
        }

        public struct InputEvent
        {
            public InputKind BJZ;
            public Vector2 BJz;
            /// <summary>The mouse button; for a wheel event the notches turned (away from the user positive).</summary>
            public sbyte BjA;
            public bool Bja;
            public KeyCode Key;
            public char BjC;

            public InputKind Kind { get { return BJZ; } }

            [UnscopedRef]
            public readonly ref readonly Vector2 Position => ref BJz;

            public sbyte ButtonId { get { return BjA; } }

            public bool IsPress { get { return Bja; } }

            public bool IsDown { get { return Bja; } }
        }

        private readonly Queue<InputEvent> queued = new Queue<InputEvent>();
        private MouseState lastMouse;
        private bool started;

        /// <summary>
        /// True once mouse buttons come through AddButton; until then they are read from the
        /// mouse state of each frame.
        /// </summary>
        public bool ButtonsQueued;

        /// <summary>The pointer's last place in the window's move events, if any; else the mouse state's.</summary>
        public Point? Moved;
        private Point lastAt;

        public void AddKey(Keys key, bool down)
        {
            queued.Enqueue(new InputEvent { BJZ = down ? InputKind.BJv : InputKind.BJV, Bja = down, Key = (KeyCode)(int)key });
        }

        public void AddText(char character)
        {
            queued.Enqueue(new InputEvent { BJZ = InputKind.BJy, BjC = character });
        }

        /// <summary>
        /// Queues a mouse button change (0 left, 1 right, 2 middle) at a position given in
        /// fractions of the window.
        /// </summary>
        public void AddButton(sbyte button, bool pressed, Vector2 position)
        {
            ButtonsQueued = true;
            queued.Enqueue(new InputEvent { BJZ = InputKind.BJU, BJz = position, BjA = button, Bja = pressed });
        }

        /// <summary>
        /// Adds this frame's events to events: a pointer move when the pointer moved (always on
        /// the first call), a wheel turn, then the queued events in the order they happened. Key and text
        /// events carry the pointer position. Positions are fractions (0 to 1) of the window.
        /// </summary>
        public void Collect(in MouseState mouse, Point windowSize, List<InputEvent> events)
        {
            Point at = Moved ?? mouse.Position;
            Vector2 position = new Vector2(at.X / (float)System.Math.Max(1, windowSize.X), at.Y / (float)System.Math.Max(1, windowSize.Y));

            if (!started || at != lastAt)
            {
                events.Add(new InputEvent { BJZ = InputKind.BJt, BJz = position });
            }

            if (started && mouse.ScrollWheelValue != lastMouse.ScrollWheelValue)
            {
                events.Add(new InputEvent { BJZ = InputKind.MouseWheel, BJz = position, BjA = (sbyte)System.Math.Clamp((mouse.ScrollWheelValue - lastMouse.ScrollWheelValue) / 120, -100, 100) });
            }

            if (!ButtonsQueued)
            {
                AddButtonChange(0, mouse.LeftButton, lastMouse.LeftButton, in position, events);
                AddButtonChange(1, mouse.RightButton, lastMouse.RightButton, in position, events);
                AddButtonChange(2, mouse.MiddleButton, lastMouse.MiddleButton, in position, events);
            }

            while (queued.Count > 0)
            {
                InputEvent ev = queued.Dequeue();
                if (ev.Kind != InputKind.BJU)
                {
                    ev.BJz = position;
                }
                events.Add(ev);
            }

            lastMouse = mouse;
            lastAt = at;
            started = true;
        }

        private static void AddButtonChange(sbyte button, ButtonState now, ButtonState before, in Vector2 position, List<InputEvent> events)
        {
            if (now != before)
            {
                events.Add(new InputEvent { BJZ = InputKind.BJU, BJz = position, BjA = button, Bja = now == ButtonState.Pressed });
            }
        }
    }
}
