/*
 * Plain value struct of three public, mutable string fields.
 */
namespace StaffApp.Receipt
{
    public struct RKA
    {
        public string algorithmSuiteIndex;
        public string countryCode;
        public string vdaIndex;
    }
}
