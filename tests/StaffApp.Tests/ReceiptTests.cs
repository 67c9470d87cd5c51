/*
 * Checks reading of a receipt code. The parser splits underscore-separated text into its header
 * and values and turns amounts in German notation into numbers. For anything else it reports false
 * and gives a null receipt.
 */
using StaffApp.Receipt;
using Xunit;

namespace StaffApp.Tests
{
    public class ReceiptTests
    {
        /// <summary>
        /// After the leading underscore come R1-AT1, register id, receipt number, date, five
        /// amounts, three strings and a final part.
        /// </summary>
        private const string Code = "_R1-AT1_KASSE-01_83469_2024-03-05T14:20:00_12,50_1.234,00_0,00_0,00_3,10_tOaT/w==_5a1b2c_8zxb0Q==_sig";

        [Fact]
        public void A_receipt_code_is_read_into_its_parts()
        {
            Assert.True(RKVReceipt.TryParse(Code, out var receipt));
            Assert.Equal(("1", "AT", "1"), (receipt.RKA.algorithmSuiteIndex, receipt.RKA.countryCode, receipt.RKA.vdaIndex));
            Assert.Equal(("KASSE-01", "83469", "2024-03-05T14:20:00"), (receipt.ReceiptValues.registerId, receipt.ReceiptValues.registerReceiptNr, receipt.ReceiptValues.registerReceiptDate));
            // "1.234,00" is read with a thousands point and a decimal comma as 1234.
            Assert.Equal(new[] { 12.5, 1234.0, 0, 0, 3.1 }, new[] { receipt.ReceiptValues.value1, receipt.ReceiptValues.value2, receipt.ReceiptValues.value3, receipt.ReceiptValues.value4, receipt.ReceiptValues.value5 });
            Assert.Equal(("tOaT/w==", "5a1b2c", "8zxb0Q=="), (receipt.ReceiptValues.turnoverCounterAes256ICM, receipt.ReceiptValues.certificateSerialNr, receipt.ReceiptValues.signaturePreviousReceipt));
        }

        /// <summary>
        /// The rows fail on a URL that is not a receipt, an amount that is no number, and a code
        /// one part short.
        /// </summary>
        [Theory]
        [InlineData("https://example.org/not-a-receipt")]
        [InlineData("_R1-AT1_KASSE-01_83469_2024-03-05_zwölf_0,00_0,00_0,00_0,00_a_b_c")]
        [InlineData("_R1-AT1_KASSE-01_83469_2024-03-05_12,50_0,00_0,00_0,00_0,00_a_b")]
        public void Anything_else_is_no_receipt(string content)
        {
            Assert.False(RKVReceipt.TryParse(content, out var receipt));
            Assert.Null(receipt);
        }
    }
}
