/*
 * List row for an archived document that carries its content type and number. The image source
 * override only passes through to the base property.
 */
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
    public class TimeAttestArchiveElement : StandardListElement
    {
        public TimeAttestArchiveElement()
        {
        }

        public WebContentType DocumentType { get; set; }
        public int DocumentNumber { get; set; }

        public override string ImageSource
        {
            get { return base.ImageSource; }
            set { base.ImageSource = value; }
        }
    }
}
