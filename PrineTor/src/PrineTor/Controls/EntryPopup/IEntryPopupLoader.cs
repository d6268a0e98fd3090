namespace PrineTor.Controls
{
    /// <summary>
    /// Interface for PopupLoader
    /// </summary>
    public interface IEntryPopupLoader
    {
        /// <summary>
        /// Show the popup and set the reference of the current layouts instance 
        /// and the prism popup
        /// </summary>
        /// <param name="reference">The reference of the popup</param>
        void ShowPopup(EntryPopup reference);
    }
}
