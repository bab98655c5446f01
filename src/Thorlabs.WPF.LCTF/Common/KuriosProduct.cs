namespace Thorlabs.WPF.LCTF.Common
{
    /// <summary>
    /// What the connected filter's identity told: its generation (1, or 2 for a model name that starts
    /// with KURIOS2) and, for generation 2, its model name.
    /// </summary>
    public static class KuriosProduct
    {
        #region Properties

        public static int KuriosGeneration { get; set; }

        public static string K2Name { get; set; }

        #endregion
    }
}
