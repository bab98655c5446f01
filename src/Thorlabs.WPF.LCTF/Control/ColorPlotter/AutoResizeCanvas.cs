/*
 * Canvas that reports the extent of its children as its desired size, instead of the zero size a
 * plain Canvas asks for, so a parent that sizes to content can fit what is drawn.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.WPF.LCTF.Control.ColorPlotter
{
    public class AutoResizeCanvas : Canvas
    {
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            double maxWidth = 0;
            double maxHeight = 0;

            foreach (UIElement element in InternalChildren)
            {
                if (element != null)
                {
                    // Each child is measured against the canvas's own constraint.
                    element.Measure(constraint);
                    Size desiredSize = element.DesiredSize;

                    // An unset Canvas.Left or Canvas.Top is NaN and counts as 0. A child at Left
                    // 20 with desired width 100 extends the width to 120. Canvas.Right and
                    // Canvas.Bottom are not considered.
                    double left = (double)element.GetValue(Canvas.LeftProperty);
                    left = (double.IsNaN(left)) ? 0 : left;
                    double width = desiredSize.Width + left;
                    maxWidth = maxWidth < width ? width : maxWidth;

                    double top = (double)element.GetValue(Canvas.TopProperty);
                    top = (double.IsNaN(top)) ? 0 : top;
                    double height = desiredSize.Height + top;
                    maxHeight = maxHeight < height ? height : maxHeight;
                }
            }
            return new Size(maxWidth, maxHeight);
        }
    }
}
