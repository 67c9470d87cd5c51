/*
 * A signature field built on a text entry. Each change of the text writes the text as cursive SVG
 * into one file in the temp folder and puts that file's path into Signature, which binds two-way.
 * Blank or white-space text sets Signature back to null. Caption is copied into the label under
 * the black line.
 */
using System;
using System.IO;
using System.Net;
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
    /// <summary>
    /// A signature pad: what the signer writes above the line is kept as a picture (an SVG file) and
    /// Signature holds that file's path, or null while nothing is written.
    /// </summary>
    public class BindableSignature : ContentView
    {
        public static readonly BindableProperty SignatureProperty = BindableProperty.Create(nameof(Signature), typeof(string), typeof(BindableSignature), null, BindingMode.TwoWay);

        /// <summary>
        /// Only the label's text is set, so a null caption leaves the label empty.
        /// </summary>
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(BindableSignature), null, propertyChanged: (b, o, n) => ((BindableSignature)b)._caption.Text = (string)n);

        private readonly Label _caption = new Label { HorizontalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// The GUID gives each control its own file, so two pads never write to the same file.
        /// Every change rewrites this one path.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), $"signature_{Guid.NewGuid():N}.svg");

        public BindableSignature()
        {
            var pen = new Entry { FontSize = 28, VerticalOptions = LayoutOptions.EndAndExpand };
            // This runs on every keystroke, so the file is rewritten each time the text changes.
            pen.TextChanged += (s, e) => Signature = Draw(e.NewTextValue);
            Content = new StackLayout
            {
                Children = { pen, new BoxView { HeightRequest = 1, Color = Color.Black }, _caption }
            };
        }

        public string Signature
        {
            get => (string)GetValue(SignatureProperty);
            set => SetValue(SignatureProperty, value);
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        private string Draw(string writing)
        {
            if (string.IsNullOrWhiteSpace(writing))
            {
                return null;
            }
            // The trimmed text is HTML-encoded so characters such as < or & keep the SVG
            // well-formed, e.g. "A & B" is written as "A &amp; B".
            File.WriteAllText(_file, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"600\" height=\"200\">"
                + $"<text x=\"20\" y=\"140\" font-family=\"cursive\" font-size=\"64\">{WebUtility.HtmlEncode(writing.Trim())}</text></svg>");
            return _file;
        }
    }
}
