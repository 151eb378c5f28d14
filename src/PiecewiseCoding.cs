using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.Analysis
{
    public static class PiecewiseCoding
    {
        /// <summary>
        /// Transform a value onto the scale [-(n-1), n-1] defined by a set of n values
        /// </summary>
        /// <param name="values">The current values</param>
        /// <param name="value">The value to recale</param>
        /// <returns>The rescaled value</returns>
        private static double RescaleTerm(IEnumerable<double> values, double value)
        {
            // With values {10, 20, 40} there are 2 pivots past the first, so 10 maps to -2, 40
            // maps to 2 and 20 maps to -2 + 2*10*2/30, about -0.67.
            double num_pivots_z = values.Count() - 1;
            double min = values.Min(), max = values.Max();
            // If all values are equal, max - min is zero and the result is not a finite number.
            return 2.0 * (value - min) * num_pivots_z / (max - min) - num_pivots_z;
        }

        /// <summary>
        /// Code a set of values using piecewise coding
        /// </summary>
        /// <param name="values">The values to compute piecewise codings for</param>
        /// <param name="value">The value to base the code on</param>
        /// <returns>A collection of length values - 1 representing the piecewise
        /// codes for the specified value in the set</returns>
        public static IEnumerable<double> Code(IEnumerable<double> values, double value, bool extrapolationerror = true)
        {
            int count = values.Count();
            // An empty set of values makes the length -1 here, and the array allocation throws.
            double[] code = new double[count - 1];
            // Take a copy of the rescaled pivots for quick access inside the loop
            double[] pivots = values.Select(v => RescaleTerm(values, v)).ToArray();
            // Transform value onto the same scale
            double value_z = RescaleTerm(values, value);
            if (value_z < pivots.Min())
            {
                if (extrapolationerror)
                {
                    throw new Exception(String.Format("A value of {0} was specified for a piecewise attribute.  The minimum value is {1}.",
                        value, values.Min()));
                }
                // Without the error, a value outside the range is returned as all zeros.
                return code;
            }

            if (value_z > pivots.Max())
            {
                if (extrapolationerror)
                {
                    throw new Exception(String.Format("A value of {0} was specified for a piecewise attribute.  The maximum value is {1}.",
                        value, values.Max()));
                }
                return code;
            }

            // Compute the pivots
            for (int i = 0; i < count - 1; ++i)
            {
                // Stop processing pivots if we don't extend past the current one
                if (value_z < pivots[i])
                    break;
                // Each term is capped at the next pivot, so a value beyond a segment fills that
                // segment completely and the loop moves on.
                code[i] = Math.Min(value_z, pivots[i + 1]);

                // The zeroth term is unchanged.
                // Afterwards we subtract the current pivot from the term.
                if (i > 0)
                    code[i] -= pivots[i];
            }
            return code;
        }
    }
}
