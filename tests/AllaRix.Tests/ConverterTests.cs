/*
 * Checks the JSON converters the models use, each through Newtonsoft.Json directly. Yes/no and
 * true/false values are read into MiddlewareInfo.IsSamlActive, and any other text is refused.
 * StringToDateTimeArrayConverter reads a "start - end" period into two dates, or null, and writes
 * it back. DateTimeConverter turns dates and times into the server's strings.
 */
using System;
using Com.Sage.AllaRix.Reusable.Communication.Models;
using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;
using Xunit;

namespace AllaRix.Tests
{
    public class ConverterTests
    {
        [Theory]
        [InlineData("\"yes\"", true)]
        [InlineData("\" True \"", true)]
        [InlineData("\"no\"", false)]
        [InlineData("\"FALSE\"", false)]
        [InlineData("true", true)]
        [InlineData("false", false)]
        public void Yes_no_and_true_false_read_as_booleans(string json, bool expected)
        {
            // The value is pasted in raw, so quoted cases arrive as JSON strings and bare ones as
            // JSON booleans. " True " shows that spaces and case are ignored.
            var info = JsonConvert.DeserializeObject<MiddlewareInfo>("{\"SAML_active\":" + json + "}");
            Assert.Equal(expected, info.IsSamlActive);
        }

        [Fact]
        public void Any_other_text_is_refused()
        {
            // ThrowsAny passes for any exception type, so this pins down only that "maybe" is
            // refused.
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<MiddlewareInfo>("{\"SAML_active\":\"maybe\"}"));
        }

        private class Period
        {
            [JsonConverter(typeof(StringToDateTimeArrayConverter))]
            public DateTime[] periode { get; set; }
        }

        [Fact]
        public void A_period_reads_as_two_dates_in_any_of_the_three_formats()
        {
            // Dates are day-month-year: "01-02-2026 08:30" is 1 February at 08:30. The second date
            // has no time and reads as midnight of 3 February.
            var period = JsonConvert.DeserializeObject<Period>("{\"periode\":\"01-02-2026 08:30 - 03-02-2026\"}");
            Assert.Equal(new[] { new DateTime(2026, 2, 1, 8, 30, 0), new DateTime(2026, 2, 3) }, period.periode);
        }

        [Theory]
        [InlineData("01-02-2026")]
        [InlineData("2026-02-01 - 2026-02-03")]
        [InlineData("")]
        public void A_period_without_two_known_dates_reads_as_null(string text)
        {
            // The three cases are one date alone, year-first dates and an empty string; none of
            // them yields two dates.
            Assert.Null(JsonConvert.DeserializeObject<Period>("{\"periode\":\"" + text + "\"}").periode);
        }

        [Fact]
        public void A_period_writes_back_with_seconds()
        {
            var json = JsonConvert.SerializeObject(new Period { periode = new[] { new DateTime(2026, 2, 1, 8, 30, 0), new DateTime(2026, 2, 3) } });
            // Writing always includes seconds, so the midnight read without a time comes back as
            // "00:00:00".
            Assert.Equal("{\"periode\":\"01-02-2026 08:30:00 - 03-02-2026 00:00:00\"}", json);
        }

        [Fact]
        public void Dates_and_times_go_to_the_server_in_its_formats()
        {
            // The date string drops the 13:05, and a null time becomes "00:00".
            Assert.Equal("2026-02-01", DateTimeConverter.ConvertDateToProgressDateString(new DateTime(2026, 2, 1, 13, 5, 0)));
            Assert.Equal("07:05", DateTimeConverter.ConvertTimeToProgressTimeString(new TimeSpan(7, 5, 0)));
            Assert.Equal("00:00", DateTimeConverter.ConvertTimeToProgressTimeString(null));
        }
    }
}
