namespace Thorlabs.WPF.LCTF.Common
{
    /// <summary>
    /// A closed range from Min to Max.
    /// </summary>
    public class Range<T>
    {
        #region Constructor

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        #endregion

        #region Properties

        public T Min { get; private set; }

        public T Max { get; private set; }

        #endregion
    }
}
