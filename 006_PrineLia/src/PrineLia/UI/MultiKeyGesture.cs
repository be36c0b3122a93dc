/*
 * Matches a key chord for WPF input bindings, one key event per Matches call. nextKeyIndex records
 * how far through the key list the user has got, and lastKeyPress times the gaps between keys.
 * This state lives on the gesture, so each instance follows one sequence at a time. Only the key
 * that completes the list returns true; the keys before it are marked handled and return false.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    /// <summary>
    /// Key chord: the keys pressed one after another (each within a second of the last) while the
    /// modifiers are held, e.g. Alt with M then B.
    /// </summary>
    public class MultiKeyGesture : KeyGesture
    {
        private static readonly TimeSpan MAXIMUM_DELAY_BETWEEN_KEYS = TimeSpan.FromSeconds(1);

        private readonly List<Key> keys;
        private int nextKeyIndex;
        private DateTime lastKeyPress;

        /// <summary>
        /// Keys needs at least one element, because Keys[0] is read for the base gesture; the list
        /// is copied, so later changes by the caller have no effect.
        /// </summary>
        public MultiKeyGesture(List<Key> Keys, ModifierKeys Modifiers)
            : base(Keys[0], Modifiers)
        {
            keys = new List<Key>(Keys);
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            KeyEventArgs args = inputEventArgs as KeyEventArgs;
            if (args == null || args.IsRepeat)
            {
                return false;
            }

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = args.Key == Key.System ? args.SystemKey : args.Key;
            if (IsModifierKey(key))
            {
                return false;
            }

            DateTime now = DateTime.Now;
            // Progress restarts if the modifiers changed or more than a second passed since the
            // previous chord key; the first key has no time limit.
            if (Keyboard.Modifiers != Modifiers || (nextKeyIndex > 0 && now - lastKeyPress > MAXIMUM_DELAY_BETWEEN_KEYS))
            {
                nextKeyIndex = 0;
            }

            if (key != keys[nextKeyIndex])
            {
                // A wrong key that equals the first chord key counts as a new start, so with keys
                // M then B, typing M, M, B still matches.
                nextKeyIndex = (Keyboard.Modifiers == Modifiers && key == keys[0]) ? 1 : 0;
                lastKeyPress = now;
                return false;
            }

            lastKeyPress = now;
            nextKeyIndex++;
            if (nextKeyIndex < keys.Count)
            {
                // Part of the chord: keep the key from other handlers.
                args.Handled = true;
                return false;
            }
            nextKeyIndex = 0;
            return true;
        }

        private static bool IsModifierKey(Key KeyPressed)
        {
            return KeyPressed == Key.LeftAlt || KeyPressed == Key.RightAlt || KeyPressed == Key.LeftCtrl ||
                   KeyPressed == Key.RightCtrl || KeyPressed == Key.LeftShift || KeyPressed == Key.RightShift ||
                   KeyPressed == Key.LWin || KeyPressed == Key.RWin;
        }
    }
}
