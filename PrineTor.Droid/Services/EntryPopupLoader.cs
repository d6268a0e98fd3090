using PrineTor.Controls;
using Xamarin.Forms;

namespace PrineTor.Droid.Services
{
    /// <summary>Shows an EntryPopup as a prompt for its text, then the choice of its buttons.</summary>
    public class EntryPopupLoader : IEntryPopupLoader
    {
        public async void ShowPopup(EntryPopup reference)
        {
            var page = Application.Current.MainPage;
            var text = await page.DisplayPromptAsync(reference.Title, null, initialValue: reference.Text);
            var button = text == null ? reference.Buttons[reference.Buttons.Length - 1] : await page.DisplayActionSheet(reference.Title, null, null, reference.Buttons);
            reference.OnPopupClosed(new EntryPopupClosedArgs { Text = text ?? reference.Text, Button = button });
        }
    }
}
