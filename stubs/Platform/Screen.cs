// Stand-in for the phone's screen and touch input: the shown pages as numbered text lines, and the user's
// commands (tap, type, pick, back, menu, the answer to a dialog) applied to what is shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace Headless
{
    /// <summary>
    /// Renders what the phone shows and applies typed commands to it. Both run on the UI thread
    /// (<see cref="AppSession.Render"/> and <see cref="AppSession.Command"/> take care of that).
    /// </summary>
    public sealed class Screen
    {
        public const string Help = "commands: tap N | type N TEXT | pick N ITEM | back | menu | show | quit | (with a dialog open) its button or number, or a prompt's text";

        /// <summary>
        /// Each CollectionView item gets one view, built from the item template the first time it
        /// is rendered or tapped and then reused on every later render while the item object lives.
        /// A phone's CollectionView builds views only for rows scrolled into view and reuses them
        /// for other items.
        /// </summary>
        private static readonly ConditionalWeakTable<object, View> ItemViews = new ConditionalWeakTable<object, View>();
        private readonly HeadlessPlatform platform;
        private readonly List<Item> items = new List<Item>();

        public Screen(HeadlessPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>The numbered lines of the last <see cref="Render"/>.</summary>
        public IReadOnlyList<Item> Items => items;

        /// <summary>The current screen as text, its lines numbered for the commands.</summary>
        public string Render()
        {
            items.Clear();
            var text = new StringBuilder();
            foreach (var notice in platform.TakeNotices())
            {
                text.AppendLine($"(toast) {notice}");
            }
            var root = platform.ShownRoot();
            if (root == null)
            {
                return text.AppendLine("(no page)").ToString();
            }
            var pages = platform.ShownPages().ToList();
            var page = pages.Last();
            text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
            foreach (var toolbarItem in pages.SelectMany(p => p.ToolbarItems))
            {
                Add(toolbarItem, "toolbar", string.IsNullOrEmpty(toolbarItem.Text) ? $"({(toolbarItem.IconImageSource as FileImageSource)?.File ?? "no text"})" : toolbarItem.Text);
            }
            RenderPage(root);
            foreach (var item in items)
            {
                text.AppendLine($"[{item.Number}] {item.Kind}: {item.Text}");
            }
            var dialog = platform.Dialog;
            if (dialog != null)
            {
                text.AppendLine($"-- {dialog.Kind} --");
                if (!string.IsNullOrEmpty(dialog.Title))
                {
                    text.AppendLine(dialog.Title);
                }
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    text.AppendLine(dialog.Message);
                }
                if (dialog.Kind == "Prompt")
                {
                    text.AppendLine($"(type the text{(dialog.Placeholder != null ? $" \"{dialog.Placeholder}\"" : "")} for {dialog.Buttons.FirstOrDefault()}, or \"{dialog.Cancel}\")");
                }
                else
                {
                    text.AppendLine(string.Join("  ", dialog.Buttons.Select((b, i) => $"<{i + 1}> {b}")));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Applies one command to the screen of the last <see cref="Render"/>. Returns what went wrong, or
        /// null. "show" and "quit" are left to the caller.
        /// </summary>
        public string Command(string line)
        {
            line = line.Trim();
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
            var dialog = platform.Dialog;
            var isCommand = verb == "tap" || verb == "type" || verb == "pick" || verb == "back" || verb == "menu";
            if (dialog != null && !isCommand)
            {
                try
                {
                    dialog.Answer(line);
                    return null;
                }
                catch (ArgumentException e)
                {
                    return e.Message;
                }
            }
            if (dialog != null)
            {
                return $"a dialog is open: answer it first ({string.Join(", ", dialog.Buttons)})";
            }
            switch (verb)
            {
                case "back":
                    return SendBack();
                case "menu":
                    var flyout = platform.ShownPages().OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null)
                    {
                        return "this screen has no menu";
                    }
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case "tap":
                case "type":
                case "pick":
                    if (parts.Length < 2 || !int.TryParse(parts[1], out var number) || number < 1 || number > items.Count)
                    {
                        return $"no line \"{(parts.Length > 1 ? parts[1] : "")}\" on the screen";
                    }
                    var item = items[number - 1];
                    var argument = parts.Length > 2 ? parts[2] : "";
                    return verb == "tap" ? Tap(item) : verb == "type" ? Type(item.Element, argument) : Pick(item.Element, argument);
                default:
                    return "unknown command; " + Help;
            }
        }

        /// <summary>The Android back button: the page on top handles it (pops a page or a modal, closes the menu).</summary>
        public string SendBack()
            => platform.ShownRoot()?.SendBackButtonPressed() == true ? null : "(back: nothing to go back to; on a phone the app would close)";

        /// <summary>Taps a line: a button, a link, a list row, a switch, a tab, a toolbar item.</summary>
        public string Tap(Item item)
        {
            if (item.List is CollectionView collection)
            {
                return TapCollectionItem(collection, item.ListItem);
            }
            switch (item.Element)
            {
                case Button button:
                    return Click(button);
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    return null;
                case RadioButton radio:
                    radio.IsChecked = true;
                    return null;
                case ViewCell row when item.List is ListView && Descendants(row.View).OfType<View>().FirstOrDefault(v => Gestures(v).Any()) is View part:
                    // The tappable part of a row (its text) takes the touch, as on a phone.
                    Gestures(part).ToList().ForEach(g => g.SendTapped(part));
                    return null;
                case Cell cell when item.List is ListView listView:
                    var controller = (IListViewController)listView;
                    if (item.Group >= 0)
                    {
                        controller.NotifyRowTapped(item.Group, item.Index, cell);
                    }
                    else
                    {
                        controller.NotifyRowTapped(item.Index, cell);
                    }
                    return null;
                case Page tab when tab.Parent is TabbedPage tabbed:
                    tabbed.CurrentPage = tab;
                    return null;
                case Page menu when menu.Parent is FlyoutPage flyout && flyout.Flyout == menu:
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case InputView input:
                    input.Focus();
                    return null;
                case RefreshView refresh:
                    // The pull: the view starts refreshing, which runs its command; set as a renderer
                    // sets it, so a one-way binding of the app's stays.
                    ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return null;
                case View view when Descendants(view).OfType<Button>().FirstOrDefault(IsShown) is Button inner:
                    // A button in a tappable row (a list row) takes the touch, as on a phone.
                    return Click(inner);
                case View view:
                    var gestures = Gestures(view).ToList();
                    if (gestures.Count == 0)
                    {
                        return "nothing to tap there";
                    }
                    gestures.ForEach(g => g.SendTapped(view));
                    return null;
                default:
                    return "nothing to tap there";
            }
        }

        /// <summary>Types into a text field (focus, text, leave the field), or sets a date or time as its dialog does.</summary>
        public string Type(Element element, string text)
        {
            switch (element)
            {
                case InputView input:
                    input.Focus();
                    // The whole text arrives in one change, so TextChanged fires once with all of
                    // it. A phone's keyboard changes the text key by key.
                    input.Text = text;
                    // Typing into a suggest box opens its suggestions, and the user taps one next:
                    // the box keeps the focus, as it does on a phone.
                    if (!(input.Parent?.Parent is dotMorten.Xamarin.Forms.AutoSuggestBox))
                    {
                        input.Unfocus();
                    }
                    return null;
                case DatePicker datePicker:
                    // The date as the screen shows it (the picker's format), else any date the culture reads.
                    if (!DateTime.TryParseExact(text, datePicker.Format ?? "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date)
                        && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                    {
                        return $"\"{text}\" is no date";
                    }
                    return InDialog(datePicker, () => datePicker.Date = date);
                case TimePicker timePicker:
                    if (!TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out var time))
                    {
                        return $"\"{text}\" is no time";
                    }
                    return InDialog(timePicker, () => timePicker.Time = time);
                default:
                    return "that is no field to type into";
            }
        }

        /// <summary>
        /// Sets a date or time picker as its dialog on a phone does: the picker is focused while the dialog
        /// is open and loses the focus once the value is set (a list row's picker too, which no renderer enabled).
        /// </summary>
        private static string InDialog(VisualElement picker, Action set)
        {
            ((IVisualElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            set();
            ((IVisualElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return null;
        }

        /// <summary>Chooses an entry of a picker by its text or its 1-based number.</summary>
        public string Pick(Element element, string choice)
        {
            if (!(element is Picker picker))
            {
                return "that is no picker";
            }
            var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 && int.TryParse(choice, out var number) && number >= 1 && number <= picker.Items.Count)
            {
                index = number - 1;
            }
            if (index < 0)
            {
                return $"\"{choice}\" is none of: {string.Join(" | ", picker.Items)}";
            }
            // The entry is set at once. A phone first opens the picker's list and sets the entry
            // only when the user taps it.
            picker.SelectedIndex = index;
            return null;
        }

        /// <summary>The text a line shows for an element (a label's text, a button's caption, the texts of a row).</summary>
        public static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.Text ?? (label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : "");
                case Button button:
                    return button.Text;
                case Entry entry:
                    return $"\"{entry.Placeholder}\" {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}";
                case InputView input:
                    return $"\"{(input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder}\" {input.Text}";
                case TextCell textCell:
                    return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                case SwitchCell switchCell:
                    return $"{switchCell.Text} {(switchCell.On ? "on" : "off")}";
                case ViewCell viewCell:
                    return TextOf(viewCell.View);
                case Image image:
                    // A tappable picture shows its file's name, as a toolbar item without text does.
                    return $"({(image.Source as FileImageSource)?.File})";
                case View view:
                    return string.Join(" | ", Descendants(view).Where(e => e is Label || e is Button).Where(IsShown).Select(TextOf).Where(t => !string.IsNullOrEmpty(t)));
                default:
                    return element?.ToString();
            }
        }

        /// <summary>The element and all below it, in the order shown.</summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static bool IsShown(Element element) => !(element is VisualElement visual) || visual.IsVisible;

        private static IEnumerable<TapGestureRecognizer> Gestures(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>();

        private void Add(Element element, string kind, string text, Element list = null, int group = -1, int index = -1, object listItem = null)
            => items.Add(new Item(items.Count + 1, element, kind, text, list, group, index, listItem));

        private void RenderPage(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented && flyout.Flyout != null)
                    {
                        Add(flyout.Flyout, "menu", "(open; 'menu' closes it)");
                        RenderPage(flyout.Flyout);
                    }
                    else
                    {
                        Add(flyout.Flyout, "menu", "(closed; 'menu' opens it)");
                        RenderPage(flyout.Detail);
                    }
                    break;
                case TabbedPage tabbed:
                    foreach (var tab in tabbed.Children)
                    {
                        Add(tab, "tab", tab.Title + (tab == tabbed.CurrentPage ? " (shown)" : ""));
                    }
                    RenderPage(tabbed.CurrentPage);
                    break;
                case IPageContainer<Page> container:
                    RenderPage(container.CurrentPage);
                    break;
                case ContentPage content:
                    RenderView(content.Content);
                    break;
            }
        }

        private void RenderView(Element element)
        {
            if (element == null || !IsShown(element))
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(TextOf(label)))
                    {
                        Add(label, Gestures(label).Any() ? "link" : "label", TextOf(label));
                    }
                    return;
                case Entry _:
                    Add(element, "entry", TextOf(element));
                    return;
                case Editor _:
                case SearchBar _:
                    Add(element, element is Editor ? "editor" : "search", TextOf(element));
                    return;
                case Button button:
                    Add(button, "button", (string.IsNullOrEmpty(button.Text) ? $"({(button.ImageSource as FileImageSource)?.File ?? "no text"})" : button.Text) + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case ImageButton imageButton:
                    Add(imageButton, "button", (imageButton.Source as FileImageSource)?.File ?? "(image)");
                    return;
                case Image image when image.Source is StreamImageSource picture && !Gestures(image).Any():
                    // A picture the app loaded (a photo, a receipt's document): its size. One whose stream
                    // fails shows nothing and goes to the log, as a phone's image loader does.
                    try
                    {
                        // Only the stream's length is shown. A phone decodes the picture and draws
                        // it.
                        using (var stream = picture.Stream(System.Threading.CancellationToken.None).Result)
                        {
                            Add(image, "picture", $"({stream.Length} bytes)");
                        }
                    }
                    catch (AggregateException e)
                    {
                        Xamarin.Forms.Internals.Log.Warning("Image Loading", $"Image failed to load: {e.InnerException}");
                    }
                    return;
                case Switch toggle:
                    Add(toggle, "switch", toggle.IsToggled ? "on" : "off");
                    return;
                case CheckBox checkBox:
                    Add(checkBox, "checkbox", checkBox.IsChecked ? "[x]" : "[ ]");
                    return;
                case RadioButton radio:
                    Add(radio, "radio", $"{(radio.IsChecked ? "(o)" : "( )")} {radio.Content}");
                    return;
                case Picker picker:
                    Add(picker, "picker", $"\"{picker.Title}\" {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")} (choices: {string.Join(" | ", picker.Items)})");
                    return;
                case DatePicker datePicker:
                    Add(datePicker, "date", datePicker.Date.ToString(datePicker.Format ?? "d", CultureInfo.CurrentCulture));
                    return;
                case TimePicker timePicker:
                    Add(timePicker, "time", DateTime.Today.Add(timePicker.Time).ToString(timePicker.Format ?? "t", CultureInfo.CurrentCulture));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Add(busy, "busy", "(working)");
                    }
                    return;
                case WebView web:
                    // 001's CustomWebView holds its address in Uri, which 003's renderer loads.
                    Add(web, "web", (web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html ?? (web as Com.Sage.AllaRix.Reusable.XamarinExtentions.CustomWebView)?.Uri ?? "");
                    return;
                case ListView list:
                    RenderList(list);
                    return;
                case CollectionView collection:
                    RenderCollection(collection);
                    return;
                case View view when Gestures(view).Any():
                    Add(view, "link", TextOf(view));
                    return;
                case RefreshView refresh:
                    Add(refresh, "refresh", refresh.IsRefreshing ? "(refreshing)" : "(pull to refresh)");
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                RenderView(child);
            }
        }

        private void RenderList(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                // Every row of the list gets a line, including rows a phone would show only after
                // scrolling.
                for (var i = 0; i < cells.Count; i++)
                {
                    Add(cells[i], "item", TextOf(cells[i]), list, -1, i);
                }
                return;
            }
            for (var g = 0; g < cells.Count; g++)
            {
                var group = cells.GetGroup(g);
                Add(group.HeaderContent, "group", TextOf(group.HeaderContent) ?? group.Name, list);
                for (var i = 0; i < group.Count; i++)
                {
                    Add(group[i], "item", TextOf(group[i]), list, g, i);
                }
            }
        }

        private void RenderCollection(CollectionView collection)
        {
            // Every item of the source gets a line, including items a phone would show only after
            // scrolling.
            foreach (var listItem in collection.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var view = ItemView(collection, listItem);
                var selected = collection.SelectedItem == listItem || (collection.SelectedItems?.Contains(listItem) ?? false);
                Add((Element)view ?? collection, "item", (view != null ? TextOf(view) : listItem?.ToString()) + (selected ? " (selected)" : ""), collection, -1, -1, listItem);
                // The fields a row holds (a resource's times) get lines of their own, so that they can be typed into.
                foreach (var field in view == null ? Enumerable.Empty<Element>() : Descendants(view).Where(e => e is InputView || e is Picker || e is DatePicker || e is TimePicker))
                {
                    RenderView(field);
                }
            }
        }

        private static string Click(Button button)
        {
            if (!button.IsEnabled)
            {
                return "the button is disabled";
            }
            ((IButtonController)button).SendPressed();
            ((IButtonController)button).SendReleased();
            ((IButtonController)button).SendClicked();
            return null;
        }

        private static View ItemView(CollectionView collection, object listItem)
        {
            if (collection.ItemTemplate == null || listItem == null)
            {
                return null;
            }
            return ItemViews.GetValue(listItem, item =>
            {
                var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                return view;
            });
        }

        private static string TapCollectionItem(CollectionView collection, object listItem)
        {
            switch (collection.SelectionMode)
            {
                case SelectionMode.Single:
                    collection.SelectedItem = listItem;
                    return null;
                case SelectionMode.Multiple:
                    if (!collection.SelectedItems.Remove(listItem))
                    {
                        collection.SelectedItems.Add(listItem);
                    }
                    return null;
                default:
                    var view = ItemView(collection, listItem);
                    if (view != null && Descendants(view).OfType<Button>().FirstOrDefault() is Button button)
                    {
                        return Click(button);
                    }
                    var tappable = view == null ? null : Descendants(view).OfType<View>().FirstOrDefault(v => Gestures(v).Any());
                    if (tappable == null)
                    {
                        return "nothing to tap there";
                    }
                    Gestures(tappable).ToList().ForEach(g => g.SendTapped(tappable));
                    return null;
            }
        }

        /// <summary>One numbered line of the screen.</summary>
        public sealed class Item
        {
            internal Item(int number, Element element, string kind, string text, Element list, int group, int index, object listItem)
            {
                List = list;
                Number = number;
                Element = element;
                Kind = kind;
                Text = text;
                Group = group;
                Index = index;
                ListItem = listItem;
            }

            public int Number { get; }

            public Element Element { get; }

            /// <summary>label, link, entry, editor, search, button, switch, checkbox, radio, picker, date, time, busy, web, item, group, tab, toolbar, menu, refresh.</summary>
            public string Kind { get; }

            public string Text { get; }

            /// <summary>For a row: the ListView or CollectionView it belongs to.</summary>
            public Element List { get; }

            public int Group { get; }

            public int Index { get; }

            /// <summary>For a row of a CollectionView: the object it shows.</summary>
            public object ListItem { get; }
        }
    }
}
