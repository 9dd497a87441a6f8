/*
 * Checks the path and name helpers behind the USD file layout.
 */
using InventorDataParser.Utilities;
using UsdDataConverter.Utilities;
using Xunit;

namespace RadeonProRender.Tests
{
    public class NameUtilitiesTests
    {
        [Fact]
        public void RelativePathsClimbOutOfTheFoldersNotShared()
        {
            Assert.Equal("B", NameUtilities.GetRelativePath("A", "A/B"));
            // A/D and A/B/C share one folder, so one ../ leaves D before going down into B/C.
            Assert.Equal("../B/C", NameUtilities.GetRelativePath("A/D", "A/B/C"));
            Assert.Equal(1, NameUtilities.GetCommonFoldersCount(new[] { "A", "D" }, new[] { "A", "B", "C" }));
        }

        [Fact]
        public void PrimNamesKeepLettersDigitsAndUnderscoreAndStartWithNoDigit()
        {
            // Colon and space become underscores, and a leading digit gets an underscore in front.
            Assert.Equal("Bolt_1", NameUtilites.GetClearNameToUsd("Bolt:1"));
            Assert.Equal("_2nd_Part", NameUtilites.GetClearNameToUsd("2nd Part"));
            Assert.Equal("/Robot/Arm/Arm", "Robot/Arm/Arm".GetLayerName());
        }
    }
}
