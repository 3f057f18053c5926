namespace Utilities
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Turns the MonoGame keyboard, mouse and text input of each frame into input events.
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
            MouseUp = BJX
        }

        public struct InputEvent
        {
            public InputKind BJZ;
            public Vector2 BJz;
            public sbyte BjA;
            public bool Bja;
            public KeyCode BjB;
            public char BjC;

            public InputKind Kind { get { return BJZ; } }

            [UnscopedRef]
            public readonly ref readonly Vector2 Position => ref BJz;

            public sbyte ButtonId { get { return BjA; } }

            public bool IsPress { get { return Bja; } }

            public bool IsDown { get { return Bja; } }
        }

        private KeyboardState lastKeys;
        private MouseState lastMouse;
        private bool started;
        private readonly Queue<char> typed = new Queue<char>();

        /// <summary>
        /// Queues a character typed into the window; it is handed out by the next Collect.
        /// </summary>
        public void AddText(char character)
        {
            typed.Enqueue(character);
        }

        /// <summary>
        /// Adds the events between the previous states and these to events: a pointer move,
        /// button changes (0 left, 1 right, 2 middle), key downs, key ups, then typed characters.
        /// Positions are fractions (0 to 1) of the window size. The first call compares with
        /// nothing held and always reports the pointer.
        /// </summary>
        public void Collect(in KeyboardState keys, in MouseState mouse, Point windowSize, List<InputEvent> events)
        {
            Vector2 position = new Vector2(mouse.X / (float)System.Math.Max(1, windowSize.X), mouse.Y / (float)System.Math.Max(1, windowSize.Y));

            if (!started || mouse.X != lastMouse.X || mouse.Y != lastMouse.Y)
            {
                events.Add(new InputEvent { BJZ = InputKind.BJt, BJz = position });
            }

            AddButton(0, mouse.LeftButton, lastMouse.LeftButton, in position, events);
            AddButton(1, mouse.RightButton, lastMouse.RightButton, in position, events);
            AddButton(2, mouse.MiddleButton, lastMouse.MiddleButton, in position, events);

            foreach (Keys key in keys.GetPressedKeys())
            {
                if (lastKeys.IsKeyUp(key))
                {
                    events.Add(new InputEvent { BJZ = InputKind.BJv, BJz = position, Bja = true, BjB = (KeyCode)(int)key });
                }
            }

            foreach (Keys key in lastKeys.GetPressedKeys())
            {
                if (keys.IsKeyUp(key))
                {
                    events.Add(new InputEvent { BJZ = InputKind.BJV, BJz = position, BjB = (KeyCode)(int)key });
                }
            }

            while (typed.Count > 0)
            {
                events.Add(new InputEvent { BJZ = InputKind.BJy, BJz = position, BjC = typed.Dequeue() });
            }

            lastKeys = keys;
            lastMouse = mouse;
            started = true;
        }

        private static void AddButton(sbyte button, ButtonState now, ButtonState before, in Vector2 position, List<InputEvent> events)
        {
            if (now != before)
            {
                events.Add(new InputEvent { BJZ = InputKind.BJU, BJz = position, BjA = button, Bja = now == ButtonState.Pressed });
            }
        }
    }
}
