namespace Lumia.AppTk.Framework.MVVM
{
    /// <summary>
    /// A view model implements this to react when the user presses the back key.
    /// </summary>
    public interface IBackKeyAware
    {
        void BackKeyPressed();
    }
}
