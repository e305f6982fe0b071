/*
 * Pins the rules of GetUpdatedVersionCompResult: the first argument is the current version, the
 * second the updated one, and the result says how the updated one stands against it. Versions are
 * compared part by part between the dots.
 */
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    /// <summary>
    /// The rules of Common.GetUpdatedVersionCompResult(current, updated) that the list rests on.
    /// </summary>
    public class VersionCompareTests
    {
        [Fact]
        public void NumbersCompareAsNumbers()
        {
            // 9 and 10 compare as numbers, so 1.10 is newer, although as text "1.10" sorts before
            // "1.9".
            Assert.Equal(eVersionCompareResult.Newer, Common.GetUpdatedVersionCompResult("1.9", "1.10"));
        }

        [Fact]
        public void FewerPartsAgainstMorePartsDecidesByLength()
        {
            // When every shared part is equal, the version with more parts is the newer one.
            Assert.Equal(eVersionCompareResult.Newer, Common.GetUpdatedVersionCompResult("1.2", "1.2.1"));
            Assert.Equal(eVersionCompareResult.Older, Common.GetUpdatedVersionCompResult("1.2.1", "1.2"));
        }

        [Fact]
        public void EqualLetterPartsGoOnToTheNextPart()
        {
            // The equal "a" parts decide nothing, so the last parts, 1 and 2, decide.
            Assert.Equal(eVersionCompareResult.Newer, Common.GetUpdatedVersionCompResult("1.a.1", "1.a.2"));
        }

        [Fact]
        public void CaseDecidesBeforeTheLetter()
        {
            // An upper-case part counts as newer than a lower-case one whatever the letters, so
            // "A" beats "b" both ways round.
            Assert.Equal(eVersionCompareResult.Older, Common.GetUpdatedVersionCompResult("1.A", "1.b"));
            Assert.Equal(eVersionCompareResult.Newer, Common.GetUpdatedVersionCompResult("1.b", "1.A"));
        }

        [Fact]
        public void DigitAgainstLetterIsCompareError()
        {
            // A number part against a letter part gives CompareError instead of an order.
            Assert.Equal(eVersionCompareResult.CompareError, Common.GetUpdatedVersionCompResult("1.2", "1.b"));
        }

        [Fact]
        public void EqualVersionsAreSame()
        {
            Assert.Equal(eVersionCompareResult.Same, Common.GetUpdatedVersionCompResult("1.2.b", "1.2.b"));
        }
    }
}
