/*
 * Checks how number and date inputs write their Value: amounts with a decimal comma, no thousands
 * separator and the format's decimals, and dates as day.month.year.
 */
using StaffApp.Models;
using StaffApp.UIElements;
using Xunit;

namespace StaffApp.Tests
{
    public class FormatTests
    {
        public FormatTests() => FormsServices.Install();

        private static NumericInputElement Number(string format) =>
            (NumericInputElement)DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "n", Type = "decimal", Format = format });

        [Theory]
        [InlineData(">>>>9,99", 1234.5, "1234,50")]
        [InlineData(">>>>9,999", 1.5, "1,5")]
        [InlineData(">>>>9", 42.4, "42")]
        public void Amounts_are_sent_in_German_notation(string format, double amount, string sent)
        {
            var element = Number(format);
            // 1234.5 under ",99" gives "1234,50", 1.5 under ",999" stays "1,5", and with no comma
            // in the format 42.4 becomes "42".
            element.NumericValue = amount;
            Assert.Equal(sent, element.Value);
        }

        [Fact]
        public void A_date_is_sent_as_day_month_year_and_only_when_one_is_set()
        {
            var element = (DateInputElement)DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "d", Type = "date", Format = "" });
            // An unset date gives an empty Value, not a placeholder date.
            Assert.Equal("", element.Value);
            element.Value = "31.01.2024";
            Assert.Equal("31.01.2024", element.Value);
            // An ISO date is accepted and read back as 31.01.2024.
            element.Value = "2024-01-31";
            Assert.Equal("31.01.2024", element.Value);
        }
    }
}
