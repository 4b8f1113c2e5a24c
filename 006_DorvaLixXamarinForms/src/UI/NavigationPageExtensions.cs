using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI {
    public static class NavigationPageExtensions {
        /// <summary>
        /// Determines whether a NavigationPage is at its Root
        /// (CurrentPage is null or CurrentPage is RootPage)
        /// </summary>
        /// <returns><c>true</c> if is at root; otherwise, <c>false</c>.</returns>
        /// <param name="pg">Page.</param>
        public static bool IsAtRoot(this NavigationPage pg) {
            // A page with nothing pushed or shown counts as at root, so callers can treat an empty
            // stack as nothing to pop.
            if (pg.CurrentPage == null || pg.CurrentPage == pg.RootPage)
                return true;
            return false;
        }
    }
}
