using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class TabbedPageWithBackButton : TabbedPage
	{
		/// <summary>
		/// Every tab change is pushed, so the top of the stack is always the current tab.
		/// </summary>
		protected Stack<Page> _pages = new Stack<Page>();

		// This override is to handle the back buttons moving between tabs
		protected override void OnCurrentPageChanged ()
		{
			Page curPage = CurrentPage;
			if (curPage != null)
			{
				_pages.Push (curPage);
			}
			base.OnCurrentPageChanged ();
		}

		// This override is for handling the back button
		protected override bool OnBackButtonPressed ()
		{
			// Inside a tab's own navigation stack, back pops that stack first.
			if (CurrentPage is NavigationPage navigator && !navigator.IsAtRoot ())
			{
				return base.OnBackButtonPressed ();
			}
			if (_pages.Any ())
			{
				// Drops the current tab so the next pop yields the previous one; setting
				// CurrentPage then pushes it again through OnCurrentPageChanged.
				_ = _pages.Pop ();
			}

			if (_pages.Any ())
			{
				CurrentPage = _pages.Pop ();
				return (true);
			}

			return (base.OnBackButtonPressed ());
		}
	}
}
