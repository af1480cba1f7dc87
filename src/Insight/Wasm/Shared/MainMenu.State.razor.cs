/*
 * Holds whether the menu is open; it starts open and the toggle handler flips it.
 */
#pragma warning disable 1591

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MainMenu
    {
        private bool isOpened = true;
    }
}
#pragma warning restore 1591
