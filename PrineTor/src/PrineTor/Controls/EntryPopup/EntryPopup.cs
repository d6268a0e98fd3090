using System;
using Xamarin.Forms;

namespace PrineTor.Controls
{
    /// <summary>
    /// Ventana con un campo de texto y sus botones, que muestra el IEntryPopupLoader de la plataforma.
    /// </summary>
    public class EntryPopup
    {
        public EntryPopup(string title, string text, string[] buttons)
        {
            Title = title;
            Text = text;
            Buttons = buttons;
        }

        public string Title { get; }
        public string Text { get; }
        public string[] Buttons { get; }

        public event EventHandler<EntryPopupClosedArgs> PopupClosed;

        public void Show()
        {
            DependencyService.Get<IEntryPopupLoader>().ShowPopup(this);
        }

        public void OnPopupClosed(EntryPopupClosedArgs args)
        {
            PopupClosed?.Invoke(this, args);
        }
    }

    public class EntryPopupClosedArgs : EventArgs
    {
        public string Text { get; set; }
        public string Button { get; set; }
    }
}
