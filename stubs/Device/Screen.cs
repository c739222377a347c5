// Stands in for the phone's screen and touch input: reads what the app shows (the Forms page on top, the open
// dialog, the sign-in page the sign-in service would open in the browser, the notification shade) as a list of
// items with the touch each one takes. Read and touch on the UI thread (DeviceScreen.Send).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using LormeBex.Droid;
using LormeBex.Helper.CustomControl;
using SignInStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Device
{
    /// <summary>One thing on the screen: its kind, its text (what a touch names it by) and what touching it does.</summary>
    public sealed class Item
    {
        public string Kind, Text, Value;
        public bool Enabled = true;
        public Action Tap;
        public Action<string> Type;
        public List<string> Choices;
        public Action<int> Pick;
        public Dictionary<string, Action> Actions;

        public override string ToString()
        {
            var text = (Text ?? "").ReplaceLineEndings(", ");
            text = Kind switch
            {
                "page" => "== " + Text + " ==",
                "button" or "toolbar" or "dialog button" or "segment" => "[" + text + "]",
                "entry" => text + ": \"" + Value + "\"",
                "row" => "  - " + text,
                "group" => "+ " + text,
                _ => Tap != null ? "<" + text + ">" : text,
            };
            var kind = Kind is "label" or "row" or "group" or "page" ? "" : Kind + " ";
            return kind + text + (Value != null && Kind != "entry" ? ": " + Value : "") + (Enabled ? "" : " (disabled)")
                + (Choices != null ? " {" + string.Join(", ", Choices) + "}" : "") + (Actions?.Count > 0 ? " {" + string.Join(", ", Actions.Keys) + "}" : "");
        }
    }

    public static class Screen
    {
        static TaskCompletionSource<string> signIn;
        static string authority, email = "";

        /// <summary>Lets the sign-in service put its page (one e-mail field) on this screen.</summary>
        public static void AttachSignIn() => SignInScreen.AskEmail = a =>
        {
            var ask = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            (authority, email, signIn) = (a, "", ask);
            return ask.Task;
        };

        static void AnswerSignIn(string answer)
        {
            var ask = signIn;
            signIn = null;
            ask?.TrySetResult(answer);
        }

        /// <summary>The back key: closes the sign-in page or cancels a cancelable dialog, else goes to the activity.</summary>
        public static void Back()
        {
            if (signIn != null)
                AnswerSignIn(null);
            else if (DeviceScreen.Dialogs.LastOrDefault() is AlertDialog dialog)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
            }
            else
                MainActivity.CurrentActivity?.OnBackPressed();
        }

        /// <summary>What the screen shows now, top to bottom; a dialog or the sign-in page covers the app.</summary>
        public static List<Item> Read()
        {
            var items = new List<Item>();
            if (signIn != null)
            {
                items.Add(new Item { Kind = "page", Text = "Sign in (" + authority + ")" });
                items.Add(new Item { Kind = "entry", Text = "E-mail", Value = email, Type = s => email = s });
                items.Add(new Item { Kind = "button", Text = "Sign in", Tap = () => AnswerSignIn(email) });
                items.Add(new Item { Kind = "button", Text = "Cancel", Tap = () => AnswerSignIn(null) });
            }
            else if (DeviceScreen.Dialogs.LastOrDefault() is AlertDialog dialog)
            {
                items.Add(new Item { Kind = "dialog", Text = dialog.Title ?? "" });
                if (!string.IsNullOrEmpty(dialog.Message))
                    items.Add(new Item { Kind = "label", Text = dialog.Message });
                if (dialog.View != null)
                    Native(dialog.View, items);
                foreach (var button in dialog.Buttons)
                    items.Add(new Item { Kind = "dialog button", Text = button.Text, Tap = () => button.PerformClick() });
            }
            else if (MainActivity.CurrentActivity is not { IsFinishing: false } activity)
                items.Add(new Item { Kind = "page", Text = "Home screen" });
            else if (Xamarin.Forms.Application.Current?.MainPage is Page main)
            {
                Show(main.Navigation.ModalStack.LastOrDefault() ?? main, new List<ToolbarItem>(), items);
                if (activity.Intent?.Extras.Count > 0)
                    items[0].Text += " (MainActivity started with " + string.Join(", ", activity.Intent.Extras.Select(e => e.Key + "=" + e.Value)) + ")";
            }
            foreach (var n in DeviceScreen.Notifications)
                items.Add(new Item { Kind = "notification", Text = n.Title, Value = n.BigText ?? n.Text, Tap = () => DeviceScreen.Tap(n) });
            return items;
        }

        static void Show(Page page, List<ToolbarItem> toolbar, List<Item> items)
        {
            toolbar.AddRange(page.ToolbarItems);
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                Show(container.CurrentPage, toolbar, items);
                return;
            }
            items.Add(new Item { Kind = "page", Text = page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) });
            foreach (var t in toolbar)
                items.Add(new Item { Kind = "toolbar", Text = t.Text, Enabled = t.IsEnabled, Tap = ((IMenuItemController)t).Activate });
            Walk(page, null, items);
        }

        /// <summary>The visible elements under one, each as the item a touch reaches; a tap gesture on a view is
        /// reached through the texts inside it.</summary>
        static void Walk(Element element, Action tap, List<Item> items)
        {
            // Only IsVisible hides an element here; views scrolled out of sight, covered by others
            // or of zero size are still read, unlike what a phone screen shows.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                tap = () => gesture.SendTapped(view);
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        items.Add(new Item { Kind = "label", Text = text, Tap = tap });
                    return;
                case Button button:
                    if (!string.IsNullOrEmpty(button.Text))
                        items.Add(new Item { Kind = "button", Text = button.Text, Enabled = button.IsEnabled, Tap = button.SendClicked });
                    return;
                case InputView input:
                    items.Add(new Item { Kind = "entry", Text = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? "text", Value = input.Text, Enabled = input.IsEnabled, Type = s => input.Text = s });
                    return;
                case Switch toggle:
                    items.Add(new Item { Kind = "switch", Text = toggle.AutomationId ?? "switch", Value = toggle.IsToggled ? "on" : "off", Enabled = toggle.IsEnabled, Tap = () => toggle.IsToggled = !toggle.IsToggled });
                    return;
                case Picker picker:
                    // Picking sets SelectedIndex at once, with no choice list opened first as a
                    // picker on a phone does.
                    items.Add(new Item { Kind = "picker", Text = picker.Title ?? "picker", Value = picker.SelectedItem?.ToString() ?? "", Enabled = picker.IsEnabled, Choices = picker.Items.ToList(), Pick = i => picker.SelectedIndex = i });
                    return;
                case TimePicker time:
                    // Typing sets the time at once, where a time picker on a phone opens a clock
                    // dialog; TimeSpan.Parse throws on text it cannot read.
                    items.Add(new Item { Kind = "time", Text = time.AutomationId ?? "time", Value = time.Time.ToString(@"hh\:mm"), Enabled = time.IsEnabled, Type = s => time.Time = TimeSpan.Parse(s) });
                    return;
                case SegmentedControl segments:
                    // As its Android renderer does: checking a segment sets SelectedValue to the segment's Tag.
                    foreach (var option in segments.Children)
                        items.Add(new Item { Kind = "segment", Text = option.Text, Value = option.Tag == segments.SelectedValue ? "selected" : null, Tap = () => segments.SelectedValue = option.Tag });
                    return;
                case ListView list:
                    Rows(list, items);
                    return;
                case WebView web when web.Source is HtmlWebViewSource html:
                    // The page's text as the web view shows it, without the markup.
                    items.Add(new Item { Kind = "web", Text = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", @"(\s*<[^>]*>\s*)+", " ").Trim()) });
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, tap, items);
        }

        /// <summary>
        /// Every row of the list is read, including rows a phone would show only after scrolling.
        /// </summary>
        static void Rows(ListView list, List<Item> items)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var g = 0; g < (list.IsGroupingEnabled ? cells.Count : 1); g++)
            {
                var group = list.IsGroupingEnabled ? cells.GetGroup(g) : cells;
                if (list.IsGroupingEnabled)
                    items.Add(new Item { Kind = "group", Text = group.Name ?? CellText(group.HeaderContent, new List<Item>()) });
                for (var i = 0; i < group.Count; i++)
                {
                    var (cell, gi, ii) = (group[i], g, i);
                    var inner = new List<Item>();
                    var row = new Item { Kind = "row", Text = CellText(cell, inner), Enabled = cell.IsEnabled, Tap = () => list.NotifyRowTapped(gi, ii, cell) };
                    row.Actions = cell.ContextActions.ToDictionary(m => m.Text, m => (Action)((IMenuItemController)m).Activate);
                    items.Add(row);
                    items.AddRange(inner);
                }
            }
        }

        /// <summary>The cell's texts joined; the controls in it besides labels go to inner.</summary>
        static string CellText(Cell cell, List<Item> inner)
        {
            if (cell is TextCell textCell)
                return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
            if (cell is ViewCell viewCell && viewCell.View != null)
                Walk(viewCell.View, null, inner);
            var texts = inner.Where(x => x.Kind == "label").ToList();
            inner.RemoveAll(texts.Contains);
            return string.Join(" | ", texts.Select(x => x.Text));
        }

        /// <summary>A dialog's own (Android) views: texts, buttons and fields.</summary>
        static void Native(AView view, List<Item> items)
        {
            switch (view)
            {
                case Android.Widget.EditText edit:
                    items.Add(new Item { Kind = "entry", Text = edit.Hint ?? "field", Value = edit.Text, Type = s => edit.Text = s });
                    break;
                case Android.Widget.Button button:
                    items.Add(new Item { Kind = "button", Text = button.Text ?? "", Tap = () => button.PerformClick() });
                    break;
                case Android.Widget.TextView text when !string.IsNullOrEmpty(text.Text):
                    items.Add(new Item { Kind = "label", Text = text.Text });
                    break;
                case Android.Views.ViewGroup group:
                    for (var i = 0; i < group.ChildCount; i++)
                        Native(group.GetChildAt(i), items);
                    break;
            }
        }
    }
}
