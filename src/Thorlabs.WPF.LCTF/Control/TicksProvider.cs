/*
 * Builds axis tick positions across an integer range, choosing a step from the range's order of
 * magnitude and the requested tick count, never below MinStep. GetTicks picks the rounding index
 * and step. CreateTicks then lays out multiples of that step, and GetTicks pins the first and last
 * ticks to the exact range ends.
 */
using System;
using System.Collections.Generic;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Control
{
    class TicksProvider
    {
        private double minStep;
        public double MinStep
        {
            get { return minStep; }
            set
            {
                if (minStep != value)
                {
                    minStep = value;
                }
            }
        }
        public List<double> GetTicks(Range<int> range, int ticksCount)
        {
            double realMin = range.Min;
            double realMax = range.Max;
            // Order of magnitude of the span: 400 to 730 gives log10(330) ≈ 2.52, so index 3.
            int index = (int)Math.Round(Math.Log10(realMax - realMin));

            double min = RoundHelper.Round(realMin, index);
            double max = RoundHelper.Round(realMax, index);
            // If rounding at that index makes both ends equal, the index is lowered by one and
            // both ends are rounded again so the span is not zero.
            if (min == max)
            {
                index -= 1;
                min = RoundHelper.Round(realMin, index);
                max = RoundHelper.Round(realMax, index);
            }
            double realStep = (max - min) / ticksCount;

            int dec = index;
            double nearestRealStep = RoundHelper.Round(realStep, dec);
            // A step that rounds to zero is retried one index lower, and if it is still zero the
            // unrounded step is used.
            if (nearestRealStep == 0)
            {
                dec -= 1;
                nearestRealStep = RoundHelper.Round(realStep, dec);
                if (nearestRealStep == 0)
                {
                    nearestRealStep = realStep;
                }
            }
            // MinStep is zero until set, and then acts as a floor on tick spacing.
            if (nearestRealStep < minStep)
            {
                nearestRealStep = minStep;
            }
            List<double> ticks = new List<double>();
            if (nearestRealStep != 0)
            {
                ticks = CreateTicks(realMin, realMax, nearestRealStep);
                if (ticks.Count > 0)
                {
                    // The ends are replaced by the exact range bounds, so the outer gaps can
                    // differ from the step.
                    ticks[0] = range.Min;
                    ticks[ticks.Count - 1] = range.Max;
                }
            }
            return ticks;
        }
        private static List<double> CreateTicks(double start, double finish, double step)
        {
            // Starts at the largest multiple of step not above start: start 410 with step 50 gives
            // 400.
            double beginValue = step * Math.Floor(start / step);
            // If adding step does not change the value, the loop below would never advance, so no
            // ticks are returned.
            if (beginValue == beginValue + step)
            {
                return new List<double>();
            }

            List<double> ticks = new List<double>();
            // The half-step margin keeps a tick that lands just past finish. With finish 730 and
            // step 50 it also adds 750, which GetTicks then replaces with 730.
            for (double value = beginValue; value <= finish + step * 0.5; value += step)
            {
                ticks.Add(value);
            }

            return ticks;
        }
    }
}
