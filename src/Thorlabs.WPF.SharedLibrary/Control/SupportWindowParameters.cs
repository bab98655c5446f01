/*
 * Carries the texts of the support window: its title, the captions of the expander header and of
 * the copy and save buttons, and the contact text. The window uses it as its DataContext.
 */
namespace Thorlabs.WPF.SharedLibrary.Control
{
    /// <summary>
    /// The texts that a SupportWindow shows.
    /// </summary>
    public class SupportWindowParameters
    {
        #region Properties

        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        public string TitleString { get; set; }

        /// <summary>
        /// Gets or sets the expander header while it is collapsed.
        /// </summary>
        public string MoreButtonString { get; set; }

        /// <summary>
        /// Gets or sets the expander header while it is expanded.
        /// </summary>
        public string LessButtonString { get; set; }

        /// <summary>
        /// Gets or sets the contact text.
        /// </summary>
        public string TextLabelString { get; set; }

        /// <summary>
        /// Gets or sets the caption of the copy button.
        /// </summary>
        public string CopyButtonString { get; set; }

        /// <summary>
        /// Gets or sets the caption of the save button.
        /// </summary>
        public string SaveButtonString { get; set; }

        #endregion
    }
}
