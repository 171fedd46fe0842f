namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// How a tool panel hides (ControlBase.HideAsync).
    /// </summary>
    public enum HidingMode
    {
        HideWithAnimation,
        HideWithoutAnimation,
        HideAndActivate,
    }
}
