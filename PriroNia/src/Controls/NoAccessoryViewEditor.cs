/*
 * Editor subclass that adds no members, giving a distinct type with unchanged Editor behaviour.
 */
using Xamarin.Forms;

namespace PriroNia.Controls
{
    public class NoAccessoryViewEditor : Editor
    {
    }
}
