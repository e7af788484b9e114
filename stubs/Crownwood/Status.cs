// Small stand-in for Crownwood.DotNetMagic (third-party UI library), written from its callers.

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// Three-way state of a wizard button property (shown or enabled).
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// The wizard control decides from the position of the selected page.
        /// </summary>
        Default,

        /// <summary>
        /// Always shown or enabled.
        /// </summary>
        Yes,

        /// <summary>
        /// Always hidden or disabled.
        /// </summary>
        No
    }
}
