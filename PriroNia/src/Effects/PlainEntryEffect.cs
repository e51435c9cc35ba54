/*
 * Routing effect for entry fields whose platform side reports back into shared code through two
 * events, one for a cleared field and one for a focus change. Platform code calls
 * DidClearTextField or DidChangeFocus, which build the matching event args and invoke any
 * subscribers with the effect as sender.
 */
using System;
using Xamarin.Forms;

namespace PriroNia.Effects
{
    public class PlainEntryEffect : RoutingEffect
    {
        public delegate void TextFieldCleared(object sender, TextFieldClearedTextEventArgs e);
        public delegate void TextFieldDidChangeFocus(object sender, TextFieldFocusEventArgs e);        

        public event TextFieldCleared TextFieldDidClear;
        public event TextFieldDidChangeFocus TextFieldChangeFocus;

        public PlainEntryEffect()
            : base("PriroNiaGroup.PlainEntryEffect")
        {
        }

        public void DidClearTextField()
        {
            // Cleared text is always reported as an empty string, and nothing happens when no one
            // has subscribed.
            TextFieldDidClear?.Invoke(this, new TextFieldClearedTextEventArgs(""));
        }

        public void DidChangeFocus(bool hasFocus)
        {
            TextFieldChangeFocus?.Invoke(this, new TextFieldFocusEventArgs(hasFocus));
        }
    }
    
    public class TextFieldClearedTextEventArgs : EventArgs
    {
        public TextFieldClearedTextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class TextFieldFocusEventArgs : EventArgs
    {
        public TextFieldFocusEventArgs(bool hasFocus)
        {
            Focused = hasFocus;
        }

        public bool Focused { get; set; }
    }
}
