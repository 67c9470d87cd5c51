// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): a text entry with a list of
// suggestions under it. Typing raises TextChanged (UserInput) and opens the list, tapping a suggestion
// raises SuggestionChosen and then QuerySubmitted with it, and completing the entry raises
// QuerySubmitted with the typed text. Setting Text in code raises TextChanged (ProgrammaticChange).
// The entry's focus is the box's focus.
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBox : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), "",
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).OnTextChanged((string)newValue));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AutoSuggestBox), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).entry.TextColor = (Color)newValue);

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).entry.Placeholder = (string)newValue);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).ShowSuggestions());

        public static readonly BindableProperty IsSuggestionListOpenProperty = BindableProperty.Create(nameof(IsSuggestionListOpen), typeof(bool), typeof(AutoSuggestBox), false,
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).ShowSuggestions());

        private readonly Entry entry = new Entry();
        private readonly ListView suggestions = new ListView { IsVisible = false };
        private bool typing;

        public AutoSuggestBox()
        {
            entry.TextChanged += (sender, args) =>
            {
                typing = true;
                Text = args.NewTextValue ?? "";
                typing = false;
            };
            entry.Focused += (sender, args) => ((IElementController)this).SetValueFromRenderer(IsFocusedPropertyKey, true);
            entry.Unfocused += (sender, args) => ((IElementController)this).SetValueFromRenderer(IsFocusedPropertyKey, false);
            entry.Completed += (sender, args) => QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, null));
            suggestions.ItemTapped += (sender, args) =>
            {
                IsSuggestionListOpen = false;
                SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(args.Item));
                // In this stub QueryText is the typed text, and Text stays as typed because
                // TextMemberPath is never read. dotMorten's box first replaces the text with the
                // chosen suggestion's member text.
                QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, args.Item));
            };
            Content = new StackLayout { Spacing = 0, Children = { entry, suggestions } };
        }

        public event AutoSuggestBoxEventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;

        public event AutoSuggestBoxEventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;

        public event AutoSuggestBoxEventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>The text of the chosen suggestion's member that the box shows.</summary>
        public string TextMemberPath { get; set; }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool IsSuggestionListOpen
        {
            get => (bool)GetValue(IsSuggestionListOpenProperty);
            set => SetValue(IsSuggestionListOpenProperty, value);
        }

        private void OnTextChanged(string text)
        {
            if (!typing)
            {
                entry.Text = text;
            }
            var reason = typing ? AutoSuggestionBoxTextChangeReason.UserInput : AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
            TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(reason));
            if (typing)
            {
                IsSuggestionListOpen = true;
            }
        }

        private void ShowSuggestions()
        {
            suggestions.ItemsSource = ItemsSource;
            suggestions.IsVisible = IsSuggestionListOpen && ItemsSource != null && ItemsSource.Count > 0;
        }
    }
}
