/*
 * Checks how DisplayElementFactory turns an InputfieldModel into a UI element. It covers the
 * element class chosen by type and read-only flag, the digit counts and sign taken from a number
 * format, and the length, required flag and tax taken from the model. It also checks the initial
 * value as value and default, and the URL and parameters of the pick-list request chosen from a
 * reference.
 */
using System;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using StaffApp.Models;
using StaffApp.UIElements;
using Xunit;

namespace StaffApp.Tests
{
    public class DisplayElementFactoryTests
    {
        /// <summary>
        /// Each test first installs the stub platform services, which building the elements needs.
        /// </summary>
        public DisplayElementFactoryTests() => FormsServices.Install();

        /// <summary>
        /// Read-only "yes" turns a decimal into a text display, while radio still becomes a
        /// single-line input and textarea stays multi-line; blob, which is unsupported, gives a
        /// text display.
        /// </summary>
        [Theory]
        [InlineData("character", "x(30)", null, typeof(SingleLineTextInputElement))]
        [InlineData("decimal", "->>9,99", null, typeof(NumericInputElement))]
        [InlineData("integer", ">>>9", null, typeof(NumericInputElement))]
        [InlineData("date", "99/99/9999", null, typeof(DateInputElement))]
        [InlineData("time", "", null, typeof(TimeInputElement))]
        [InlineData("textarea", "", null, typeof(MultiLineTextInputElement))]
        [InlineData("blob", "", null, typeof(TextDisplayElement))]
        [InlineData("decimal", "->>9,99", "yes", typeof(TextDisplayElement))]
        [InlineData("radio", "", "yes", typeof(SingleLineTextInputElement))]
        [InlineData("textarea", "", "yes", typeof(MultiLineTextInputElement))]
        public void A_field_type_gives_its_element(string type, string format, string readOnly, Type expected)
        {
            var element = DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "f", Label = "Feld", Type = type, Format = format, Readonly = readOnly });
            Assert.IsType(expected, element);
            Assert.Equal("f", element.Name);
        }

        [Fact]
        public void An_unknown_type_says_so_instead_of_failing()
        {
            var element = DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "f", Type = "blob" });
            // The message is carried as the element's Value rather than thrown.
            Assert.Equal("Field type blob not supported yet", element.Value);
        }

        /// <summary>
        /// For "-&gt;&gt;9,99" the leading minus allows negatives, "&gt;&gt;9" gives 3 integer
        /// digits and ",99" gives 2 decimals. An integer format gives 0 decimals, and this decimal
        /// format without a comma reports -1.
        /// </summary>
        [Theory]
        [InlineData("decimal", "->>9,99", 3, 2, true)]
        [InlineData("decimal", ">>>9", 5, -1, false)]
        [InlineData("integer", "->>>>9", 5, 0, true)]
        public void A_number_format_gives_the_digits_and_the_sign(string type, string format, int integerDigits, int decimalDigits, bool negatives)
        {
            var element = (NumericInputElement)DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "n", Type = type, Format = format });
            Assert.Equal((integerDigits, decimalDigits, negatives), (element.IntegerDigits, element.DecimalDigits, element.AreNegativeNumbersAllowed));
        }

        [Fact]
        public void The_format_limits_a_text_and_required_and_tax_are_taken_over()
        {
            var text = (SingleLineTextInputElement)DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "t", Type = "character", Format = "x(30)", Required = "yes" });
            // "x(30)" sets MaxLength to 30, and "yes" becomes Required.
            Assert.Equal(30, text.MaxLength);
            Assert.True(text.Required);
            var amount = DisplayElementFactory.GetDisplayElement(new InputfieldModel { Name = "a", Type = "decimal", Format = ">>9,99", Tax = "-19,5" });
            Assert.True(amount.HasTax);
            // The tax text uses a decimal comma and keeps its sign.
            Assert.Equal(-19.5, amount.Tax);
        }

        [Fact]
        public void The_initial_value_becomes_value_and_default_unless_defaults_are_off()
        {
            var field = new InputfieldModel { Name = "d", Type = "date", Format = "", Initial = "05.03.2024" };
            Assert.Equal("05.03.2024", DisplayElementFactory.GetDisplayElement(field).Value);
            Assert.Equal("05.03.2024", DisplayElementFactory.GetDisplayElement(field).DefaultValue);
            // With defaults off, the initial value is not applied and Value stays empty.
            Assert.Equal("", DisplayElementFactory.GetDisplayElement(field, shouldSetDefaultValue: false).Value);
        }

        /// <summary>
        /// Each row is one kind of reference: pzprojekt alone, a dpparam_ prefix whose rest becomes
        /// param, a JSON table definition passed whole, a dotted name sent to time/Data as
        /// nortafenQueryString, and a plain name sent as collectionName.
        /// </summary>
        [Theory]
        [InlineData("pzprojekt", "expense/Projects", null, null)]
        [InlineData("dpparam_kst", "expense/Param", "param", "kst")]
        [InlineData("{\"table\":\"x\"}", "expense/DataByTableDefinition", "tableDefinition", "{\"table\":\"x\"}")]
        [InlineData("sagedpw.zeit.abw", "time/Data", "nortafenQueryString", "sagedpw.zeit.abw")]
        [InlineData("land", "expense/Data", "collectionName", "land")]
        public void A_reference_chooses_the_pick_list_request(string reference, string url, string key, string value)
        {
            // The static session supplies the session parameter that every request carries, so it
            // has to be set first.
            SessionHandling.Instance = new SessionHandling { LoggedOnUser = new User { UserSession = "s1" } };
            var (actualUrl, parameters) = DisplayElementFactory.ComputePickListBehaviour(reference);
            Assert.Equal(url, actualUrl);
            Assert.Equal("s1", parameters["session"]);
            // Session is the only parameter for pzprojekt; every other row adds one more.
            Assert.Equal(key == null ? 1 : 2, parameters.Count);
            if (key != null)
            {
                Assert.Equal(value, parameters[key]);
            }
        }
    }
}
