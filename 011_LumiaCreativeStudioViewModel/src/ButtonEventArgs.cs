using System;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Carries whether command buttons should be active.
    /// </summary>
    public class ButtonEventArgs : EventArgs
    {
        // Buttons may be disabled when a flyout is open or sharing in progress etc
        public bool ButtonsEnabled;

        public ButtonEventArgs(bool mode)
        {
            ButtonsEnabled = mode;
        }
    }
}
