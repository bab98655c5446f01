/*
 * Draws a table of switching times as a map: one cell per pair of wavelengths, the from wavelength
 * (the table's row) rising upwards and the to wavelength (its column) rising to the right, coloured
 * from blue for the smallest time through green and yellow to red for the largest. Tick marks and
 * labels at the wavelengths TicksProvider picks over the wavelength range run along the left and
 * bottom edges. The map is drawn again whenever the data or the range changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Control.ColorPlotter
{
    public class ColorPlotter : AutoResizeCanvas
    {
        #region Fields

        private const double PlotSize = 200;
        private const double AxisWidth = 40;
        private const double LabelHeight = 16;
        private const double TickLength = 4;
        private const int TicksCount = 4;
        private readonly TicksProvider _ticksProvider = new TicksProvider();

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(double[,]),
            typeof(ColorPlotter), new PropertyMetadata(null, OnPlotChanged));

        public static readonly DependencyProperty WavelengthRangeProperty = DependencyProperty.Register("WavelengthRange", typeof(Range<int>),
            typeof(ColorPlotter), new PropertyMetadata(null, OnPlotChanged));

        /// <summary>
        /// Gets or sets the times, a row per from wavelength and a column per to wavelength, both in
        /// equal steps across the wavelength range.
        /// </summary>
        public double[,] Data
        {
            get { return (double[,])GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Gets or sets the wavelength range the rows and columns span, in nm.
        /// </summary>
        public Range<int> WavelengthRange
        {
            get { return (Range<int>)GetValue(WavelengthRangeProperty); }
            set { SetValue(WavelengthRangeProperty, value); }
        }

        #endregion

        #region Private Methods

        private static void OnPlotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPlotter)d).Redraw();
        }

        private void Redraw()
        {
            Children.Clear();
            double[,] data = Data;
            Range<int> range = WavelengthRange;
            if (data == null || data.Length == 0 || range == null)
            {
                return;
            }

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double time in data)
            {
                min = Math.Min(min, time);
                max = Math.Max(max, time);
            }

            // One pixel per cell, the first row at the bottom, stretched to the plot's size.
            int rows = data.GetLength(0);
            int columns = data.GetLength(1);
            int[] pixels = new int[rows * columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    double scale = max > min ? (data[row, column] - min) / (max - min) : 0;
                    // The visible spectrum from 440 to 645 nm runs blue, cyan, green, yellow, red.
                    Color color = WavelengthHelper.Wavelength2Color((int)(440 + scale * (645 - 440)));
                    pixels[(rows - 1 - row) * columns + column] = (color.R << 16) | (color.G << 8) | color.B;
                }
            }
            var bitmap = new WriteableBitmap(columns, rows, 96, 96, PixelFormats.Bgr32, null);
            bitmap.WritePixels(new Int32Rect(0, 0, columns, rows), pixels, columns * 4, 0);
            var image = new Image { Source = bitmap, Width = PlotSize, Height = PlotSize, Stretch = Stretch.Fill };
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
            SetLeft(image, AxisWidth);
            SetTop(image, LabelHeight / 2);
            Children.Add(image);

            double bottom = LabelHeight / 2 + PlotSize;
            foreach (double tick in _ticksProvider.GetTicks(range, TicksCount))
            {
                double offset = (tick - range.Min) / (range.Max - range.Min) * PlotSize;

                // To wavelength along the bottom edge.
                Children.Add(new Line { X1 = AxisWidth + offset, Y1 = bottom, X2 = AxisWidth + offset, Y2 = bottom + TickLength, Stroke = Brushes.Black });
                var bottomLabel = new TextBlock { Text = tick.ToString(), Width = AxisWidth, TextAlignment = TextAlignment.Center };
                SetLeft(bottomLabel, AxisWidth + offset - AxisWidth / 2);
                SetTop(bottomLabel, bottom + TickLength);
                Children.Add(bottomLabel);

                // From wavelength along the left edge.
                Children.Add(new Line { X1 = AxisWidth - TickLength, Y1 = bottom - offset, X2 = AxisWidth, Y2 = bottom - offset, Stroke = Brushes.Black });
                var leftLabel = new TextBlock { Text = tick.ToString(), Width = AxisWidth - TickLength - 2, TextAlignment = TextAlignment.Right };
                SetTop(leftLabel, bottom - offset - LabelHeight / 2);
                Children.Add(leftLabel);
            }
        }

        #endregion
    }
}
