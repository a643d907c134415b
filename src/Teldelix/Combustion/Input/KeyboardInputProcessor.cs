using UnityEngine;
using Teldelix.Combustion.Collections;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// An <see cref="InputProcessor"/> implementation designed to handle soft keyboard input.
    /// </summary>
    /// <remarks>
    /// For more info on Unity3D's TouchScreenKeyboard, see http://docs.unity3d.com/ScriptReference/TouchScreenKeyboard.html.
    /// </remarks>
    public class KeyboardInputProcessor : InputProcessor
    {
        // The event type dispatched when keyboard input has finished.
        private const int KeyboardDoneEventType = 5;

        // The event type dispatched when the keyboard text has changed.
        private const int KeyboardChangedEventType = 6;

        // The raw data of the keyboard input.
        private string _inputString;

        // The keyboard being currently managed.
        private TouchScreenKeyboard _keyboard;

        /// <summary>
        /// Opens the soft keyboard.
        /// </summary>
        /// <returns>true if the keyboard was opened; false otherwise.</returns>
        /// <param name="text">Initial text value for input field.</param>
        /// <param name="type">Keyboard type.</param>
        /// <param name="placeholderText">Input field placeholder text (used only when input field is empty).</param>
        /// <param name="autocorrection">Auto correction type if supported by the keyboard.</param>
        /// <param name="multiline">Multiline type if supported by the keyboard.</param>
        /// <param name="secure">Secure (password) type if supported by the keyboard.</param>
        /// <param name="alert">Indicates that this is an alert keyboard.</param>
        /// <param name="hideInput">Hides the keyboard input area in an alert.</param>
        public bool OpenKeyboard(string text, TouchScreenKeyboardType type, string placeholderText = null, bool autocorrection = false, bool multiline = false, bool secure = false, bool alert = false, bool hideInput = true)
        {
            if (IsDisposed)
            {
                throw new System.InvalidOperationException("Cannot open the keyboard due to the KeyboardInputProcessor being disposed of.");
            }

            // Cannot open two signal keyboards.
            if (_keyboard != null)
            {
                return false;
            }

            // hideInput is accepted but never passed to Open.
            _keyboard = TouchScreenKeyboard.Open(text, type, autocorrection, multiline, secure, alert, placeholderText);
            return true;
        }

        /// <summary>
        /// Closes any opened keyboards, gets the text from the input and dispatches a cancelled keyboard done event with the information from the text input.
        /// </summary>
        public void CancelKeyboard()
        {
            if (_keyboard != null)
            {
                // The text is read before the keyboard is deactivated, so whatever the user had
                // typed is kept.
                _inputString = _keyboard.text;
                _keyboard.active = false;
                KeyboardEventArgs evt = new KeyboardEventArgs(KeyboardDoneEventType){ InputString = _inputString, WasCancelled = true, Area = new Rect() };
                // The field is cleared before dispatch, so a handler may open a new keyboard.
                _keyboard = null;
                DispatchEvent(evt);
            }
        }

        public override bool IsSupported()
        {
            return TouchScreenKeyboard.isSupported;
        }

        public override bool ShouldProcessThisFrame()
        {
            // Process is safe to call only when this returns true, because it uses _keyboard
            // without a null check.
            return _keyboard != null;
        }

        public override void Process()
        {
            // The done check comes first, so text typed in the last frame arrives only in the done
            // event and no change event is sent.
            if (_keyboard.done)
            {
                // Dispatch completion event since we're done.
                _inputString = _keyboard.text;
                KeyboardEventArgs args = new KeyboardEventArgs(KeyboardDoneEventType){ InputString = _inputString, WasCancelled = _keyboard.wasCanceled, Area = new Rect() };
                _keyboard = null;
                DispatchEvent(args);
            }
            else if (!_keyboard.text.Equals(_inputString))
            {
                // Dispatch text change event if the text has changed.
                _inputString = _keyboard.text;
                KeyboardEventArgs args = new KeyboardEventArgs(KeyboardChangedEventType){ InputString = _inputString };
                DispatchEvent(args);
            }
        }
    }
}
