/*
 * Selects all of an Entry's text whenever it gains focus, by putting the cursor at the start and
 * making the selection as long as the text.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Behaviors
{
    public class SelectContentWhenFocusedBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.Focused += OnFocused;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.Focused -= OnFocused;
            base.OnDetachingFrom(entry);
        }

        static void OnFocused(object sender, FocusEventArgs args)
        {
            // The selection is queued onto the main thread rather than set inside the Focused
            // handler. For example, text "abc" gives cursor 0 and length 3, and null text gives
            // length 0.
            Device.BeginInvokeOnMainThread(() =>
            {
                var entry = sender as Entry;
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }
    }
}
