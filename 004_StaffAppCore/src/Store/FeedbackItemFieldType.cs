/*
 * Kinds of feedback field input, from text, photos and dropdowns to signatures, products,
 * invoicing proposals and time registration.
 */
namespace StaffApp.Core.Store
{
    public enum FeedbackItemFieldType
    {
        Text,
        TextArea,
        Photos,
        Boolean,
        Dropdown,
        Multiselector,
        Signature,
        Products,
        InvoicingProposal,
        TimeRegistration
    }
}
