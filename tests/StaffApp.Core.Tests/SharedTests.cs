/*
 * Checks three shared helpers: a dictionary that answers missing keys from a fallback function,
 * great-circle distance in kilometres between coordinates, and coordinate parsing that turns
 * unreadable text into an empty value.
 */
using System.Collections.Generic;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Xunit;

namespace StaffApp.Core.Tests
{
    public class SharedTests
    {
        [Fact]
        public void Localizations_MissingKeyGivesTheFallback()
        {
            var localizations = new DefaultValueDictionary<string, string>(new Dictionary<string, string> { ["Ok_Text"] = "OK" }, key => "??" + key);

            // The missing key yields the factory's result, "??" plus the key, instead of throwing.
            Assert.Equal(("OK", "??Cancel_Text"), (localizations["Ok_Text"], localizations["Cancel_Text"]));
            // Reading a missing key through the indexer does not add it, so TryGetValue still
            // reports false.
            Assert.False(localizations.TryGetValue("Cancel_Text", out _));
        }

        [Theory]
        [InlineData("51.2194", "4.4025", 41.2)]
        [InlineData("51,2194", " 4,4025", 41.2)]
        [InlineData("50.8503", "4.3517", 0)]
        public void Distance_IsGreatCircleKilometres(string latitude, string longitude, double expected)
        {
            var brussels = new Coordinates(50.8503, 4.3517);

            // Precision 1 compares to one decimal place. The rows give 41.2 km to 51.2194, 4.4025
            // whether it is written with points or with commas and a leading space, and 0 for the
            // same point.
            Assert.Equal(expected, new DistanceCalculator().GetDistance(brussels, Coordinates.Parse(latitude, longitude)), 1);
        }

        [Theory]
        [InlineData("", "4.4")]
        [InlineData("north", "4.4")]
        [InlineData(null, null)]
        public void Coordinates_UnreadableGiveEmpty(string latitude, string longitude)
        {
            Assert.True(Coordinates.Parse(latitude, longitude).IsEmpty());
        }
    }
}
