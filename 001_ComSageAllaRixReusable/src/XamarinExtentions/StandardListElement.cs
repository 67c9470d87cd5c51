/*
 * Holds the text, image, link and colours of one list row for binding.
 */
using System;
using Com.Sage.AllaRix.Reusable.Enums;
using Xamarin.Forms;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class StandardListElement
    {
        public virtual string Title { get; set; }
        public virtual string ImageSource { get; set; }

        public string URL { get; set; }

        public virtual string Subtitle { get; set; }
        public virtual string SubtitleLineTwo { get; set; }
        /// <summary>
        /// False for null or empty text, so a second line shows only when it has content.
        /// </summary>
        public bool IsSubtitleLineTwoVisible => !string.IsNullOrEmpty(SubtitleLineTwo);
        public virtual string InfoToTheRight { get; set; }

        public string InfoToTheRightSubtitle { get; set; }

        public bool HasDocuments { get; set; }
        /// <summary>
        /// Rows are PDF unless set otherwise.
        /// </summary>
        public virtual WebContentType Type { get; set; } = WebContentType.pdf;
        public Color InfoToTheRightColor { get; set; }
    }
}
