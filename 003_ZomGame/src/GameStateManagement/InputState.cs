using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// The keyboard and the four pads as they are this frame and were the frame before, so that a
    /// new press can be told from a held key.
    /// </summary>
    public class InputState
    {
        public const int MaxInputs = 4;

        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        public bool IsNewKeyPress(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// Looks at the controlling player's pad, or at every pad when there is none.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                if ((controllingPlayer == null || (int)controllingPlayer.Value == i) &&
                    CurrentGamePadStates[i].IsButtonDown(button) &&
                    LastGamePadStates[i].IsButtonUp(button))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Start or A on a pad, or Enter on the keyboard.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Enter) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer);
        }
    }
}
