/*
 * Shows messages, errors, validation results and yes/no questions as alerts on the visible page,
 * titled ApplicationName unless a title is passed. Each method finds the page through
 * GetCurrentPage and does nothing, or returns null, when there is none. Dialogs run through
 * MainThread.InvokeOnMainThreadAsync, so callers may await them off the UI thread.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Model;

	public class MessageDisplay : IMessageDisplay
	{
		public string ApplicationName { get; set; }

		private Page GetCurrentPage()
		{
			Page pg = null;

			// The top of the navigation stack is used first; a null or empty stack falls back to
			// MainPage.
			var stack = global::Xamarin.Forms.Application.Current.NavigationProxy.NavigationStack;

			if (stack != null && stack.Count > 0)
			{
				pg = stack[stack.Count - 1];
			}

			if (pg == null)
			{
				pg = global::Xamarin.Forms.Application.Current.MainPage;
			}

			// Drill into navigation pages.
			if (pg is NavigationPage nav)
			{
				// For a NavigationPage, its CurrentPage is returned instead of the container.
				pg = nav.CurrentPage;
			}

			return pg;
		}

		public async Task DisplayMessage(string message, string title = null, string okButtonText = "Ok")
		{
			var pg = GetCurrentPage();

			if (pg != null)
			{
				await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
					await pg.DisplayAlert(title ?? ApplicationName, message, okButtonText));
			}
		}

		public async Task DisplayError(Exception error, string title = null, string okButtonText = "Ok", bool includeStackTrace = true)
		{
			var pg = GetCurrentPage();

			if (pg == null) return;

			// When includeStackTrace is true, the trace follows the message on a new line. A null
			// error throws at this line.
			var st = includeStackTrace ? Environment.NewLine + error.StackTrace : "";

			// An AggregateException is shown through ToStringAll, while other errors show only
			// their Message.
			if (error is AggregateException)
			{
				await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
					await pg.DisplayAlert(title ?? ApplicationName, error.ToStringAll() + st, okButtonText));
			}
			else
			{
				await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
					await pg.DisplayAlert(title ?? ApplicationName, error.Message + st, okButtonText));
			}
		}

		public async Task DisplayValidationResults(List<ValidationResult> results, string title = "Please Correct the Following", string okButtonText = "Close")
		{
			// Null or empty results show nothing, and the page is not looked up.
			if (results == null || results.Count == 0) return;

			var pg = GetCurrentPage();

			if (pg == null) return;

			await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
				await pg.DisplayAlert(title ?? ApplicationName, ValidationHelpers.ResultsAsString(results), okButtonText));
		}

		/// <summary>
		/// Returns null when there is no page or the user cancels, otherwise true for yes and false
		/// for no. With a cancelText the three choices are offered as an action sheet.
		/// </summary>
		public async Task<bool?> DisplayAlert(
			string message,
			string title = null,
			string yesText = "Yes",
			string noText = "No",
			string cancelText = null)
		{
			var pg = GetCurrentPage();

			if (pg == null) return null;

			if (cancelText != null)
			{
				// An action sheet has no message field, so the title and message are joined with a
				// newline to form the sheet title.
				var choice = await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
					await pg.DisplayActionSheet((title ?? ApplicationName) + Environment.NewLine + message, cancelText, null, yesText, noText));
				// The returned button text is compared with yesText first, so if both texts are
				// equal, yes wins. Cancelling gives null.
				return choice == yesText ? true : choice == noText ? false : (bool?)null;
			}

			// Without cancelText, a two-button alert returns true for yesText and false for
			// noText.
			return await global::Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
				await pg.DisplayAlert(title ?? ApplicationName, message, yesText, noText));
		}
	}
