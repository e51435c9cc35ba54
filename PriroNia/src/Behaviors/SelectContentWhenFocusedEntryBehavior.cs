using Xamarin.Forms;

namespace PriroNia.Behaviors
{
	/// <summary>
	/// A behavior for selecting the input view's contents when it has focus. Useful for situations where the user
	/// should be promoted to change the content.  A use case is when a search string should be changed by the user.
	/// </summary>
	public class SelectContentWhenFocusedEntryBehavior : Behavior<Entry>
	{
		/// <inheritdoc />
		protected override void OnAttachedTo(Entry entry)
		{
			entry.Focused += OnFocused;

			base.OnAttachedTo(entry);
		}

		/// <inheritdoc />
		protected override void OnDetachingFrom(Entry entry)
		{
			entry.Focused -= OnFocused;

			base.OnDetachingFrom(entry);
		}

		/// <summary>
		/// Static, so the same delegate is added in OnAttachedTo and removed in OnDetachingFrom.
		/// </summary>
		private static void OnFocused(object sender, FocusEventArgs args)
		{
			// Posted to the main thread so the selection is applied after this Focused handler
			// returns, not inside it.
			Device.BeginInvokeOnMainThread(() =>
			{
				var entry = sender as Entry;

				entry.CursorPosition = 0;
				// Selects the whole text. For "shoes" the length is 5; null text selects nothing.
				entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
			});
		}
	}
}
