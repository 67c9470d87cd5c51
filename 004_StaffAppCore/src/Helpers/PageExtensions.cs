/*
 * Lets a caller await the closing of a page by polling the navigation stack every pollingDelay
 * milliseconds until the page is gone. With the default of 300 and a page popped after 1 second,
 * the loop returns at the check near 1.2 seconds.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public static class PageExtensions
	{
		public static async Task WaitForClose(this INavigation navigation, Page page, CancellationToken token, int pollingDelay = 300)
		{
			var stack = navigation.NavigationStack;
			while (stack.Contains(page))
			{
				await Task.Delay(pollingDelay);
				// Cancellation is noticed only after a delay and ends the wait normally, without
				// throwing.
				if (token.IsCancellationRequested)
				{
					return;
				}

				stack = navigation.NavigationStack;
			}
		}

		public static async Task WaitForClose(this INavigation navigation, Page page, int pollingDelay = 300)
		{
			var stack = navigation.NavigationStack;
			while (stack.Contains(page))
			{
				await Task.Delay(pollingDelay);
				stack = navigation.NavigationStack;
			}
		}
	}
}
