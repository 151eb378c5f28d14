/*
 * Checks piecewise coding over the levels 10, 20 and 40, both inside the range and at 50, just
 * past the maximum.
 */
using System;
using System.Linq;
using Xunit;

namespace BRASATEC.Analysis.Tests
{
    public class PiecewiseCodingTests
    {
        static readonly double[] values = { 10, 20, 40 };

        [Fact]
        public void CodesAValueInsideTheRange()
        {
            // The codes are rounded to four places before the exact comparison.
            Assert.Equal(new[] { -0.6667, 1.3333 }, PiecewiseCoding.Code(values, 30).Select(c => Math.Round(c, 4)));
        }

        [Fact]
        public void AValuePastTheMaximumThrowsOrGivesZeros()
        {
            Assert.Throws<Exception>(() => PiecewiseCoding.Code(values, 50, true));
            // With false, an out-of-range value gives zeros instead of throwing.
            Assert.Equal(new[] { 0.0, 0.0 }, PiecewiseCoding.Code(values, 50, false));
        }
    }
}
