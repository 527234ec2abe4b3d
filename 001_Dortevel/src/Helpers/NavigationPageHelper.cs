/*
 * Routes pushes, pops and Detail swaps to the active navigation stack. That stack is the Detail
 * navigation of the first MasterDetailPage found in the app's modal stack, either shown directly
 * or as the current page of an ExtendedNavigationPage, and otherwise App.AppNavigation itself.
 * Nearly every navigation call is queued with Device.BeginInvokeOnMainThread and not awaited, so
 * the Task a method returns completes before the page actually changes. The GoTo methods skip the
 * push when the target page type is already on top. Exceptions are caught and discarded at each
 * level.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Controls;
using Dortevel.ViewModels.Offerts;
using Dortevel.Views.Base;
using Dortevel.Views.Home;
using Dortevel.Views.MyBees;
using Dortevel.Views.Notifications;
using Dortevel.Views.Offerts;
using Dortevel.Views.Products;
using Xamarin.Forms;

namespace Dortevel.Helpers
{
	public class NavigationPageHelper
	{
		/// <summary>
		/// Created on the first read of Instance and returned on every later read, so all callers
		/// share one helper.
		/// </summary>
		private static NavigationPageHelper _instance;
		public static NavigationPageHelper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new NavigationPageHelper();
				}
				return _instance;
			}
		}
		/// <summary>
		/// The top modal page wins whenever at least one modal is shown. Otherwise the last entry
		/// of the root NavigationStack is used. The result is null when App.AppNavigation is null.
		/// </summary>
		public Page GetCurrentPage()
		{
			Page currentPage = null;
			if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
			{
				currentPage = App.AppNavigation?.ModalStack.Last();
			}
			else
			{
				currentPage = App.AppNavigation?.NavigationStack?.ToList().Last();
			}
			return currentPage;
		}
		/// <summary>
		/// With allowDuplicated true the page is pushed unconditionally. With false, the push is
		/// skipped when the current top page has exactly the same runtime type.
		/// </summary>
		public async Task PushModalAsync(Page page, bool isAnimated = true, bool allowDuplicated = true)
		{
			if (allowDuplicated)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						await App.AppNavigation.PushModalAsync(page, isAnimated);
					}
					catch { }
				});
			}
			else
			{
				// Types are compared exactly, so a subclass of the current page's type counts as a
				// different page and is pushed.
				if (GetCurrentPage().GetType() == page.GetType())
				{
					return;
				}
				try
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							await App.AppNavigation.PushModalAsync(page, isAnimated);
						}
						catch (Exception ex)
						{
						}
					});
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// The modal count is checked now, but the pop runs later on the main thread. If the stack
		/// changes in between, the pop's failure lands in the inner catch.
		/// </summary>
		public async Task PopModalAsync()
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							await App.AppNavigation.PopModalAsync();
						}
						catch (Exception ex)
						{
						}
					});
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Pushes onto the navigation inside the top modal instead of adding a new modal. This only
		/// happens when that modal is an ExtendedNavigationPage; any other modal type leaves
		/// navigation unchanged.
		/// </summary>
		public async Task ModalPushAsync(Page page, bool isAnimated = true)
		{
			try
			{
				if (GetCurrentPage().GetType() == page.GetType())
				{
					return;
				}
				// With an empty modal stack the index is -1. The resulting exception goes to the
				// outer catch, and nothing is pushed.
				var nav = App.AppNavigation.ModalStack[App.AppNavigation.ModalStack.Count - 1];
				if (nav is ExtendedNavigationPage)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							await (nav as NavigationPage).PushAsync(page, isAnimated);
						}
						catch (Exception ex)
						{
						}
					});
				}
			}
			catch (Exception ex)
			{
			}
		}
		/// <summary>
		/// Pops the Detail stack of the first hosting MasterDetailPage in the modal stack. The root
		/// navigation is popped only when no modal matches either host shape.
		/// </summary>
		public async Task PopAsync(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{
					// Walks a snapshot of the modal stack from its first entry upward.
					// GetCurrentPage treats the last entry as the top, so the earliest pushed host
					// is the one chosen.
					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is MasterDetailPage)
							{
								MasterDetailPage homeP = modalPage as MasterDetailPage;
								Device.BeginInvokeOnMainThread(async () =>
								{
									try
									{
										// If Detail is not a NavigationPage, the cast yields null
										// and the pop throws inside this catch. The method has
										// already returned at that point, so the root navigation
										// is not popped either.
										await (homeP.Detail as NavigationPage).PopAsync(isAnimated);
									}
									catch (Exception ex)
									{
									}
								});
								// Returns right after queueing. The loop stops at the first
								// matching host even if later modals are also hosts.
								return;
							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								Device.BeginInvokeOnMainThread(async () =>
								{
									try
									{
										await (homeP.Detail as NavigationPage).PopAsync(isAnimated);
									}
									catch (Exception ex)
									{
									}
								});
								return;
							}
						}
						catch (Exception ex) { }
					}
				}
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						await App.AppNavigation.PopAsync(isAnimated);
					}
					catch (Exception ex)
					{
					}
				});
			}
			catch (Exception ex)
			{

			}
		}
		/// <summary>
		/// Uses the same host search as PopAsync, but pushes instead of popping.
		/// </summary>
		public async Task PushAsync(Page page, bool isAnimated = true)
		{
			try
			{

				// The duplicate check has its own catch, so a null or failing GetCurrentPage does
				// not block the push. When a modal is shown, the page compared is the top modal
				// itself, not the Detail's current page.
				try
				{
					if (GetCurrentPage().GetType() == page.GetType())
					{
						return;
					}
				}
				catch { }

				// The guard reads ModalStack.Count only after confirming ModalStack is non-null.
				// Without a shown modal, control falls through to the root push below.
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{
					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is MasterDetailPage)
							{
								MasterDetailPage homeP = modalPage as MasterDetailPage;
								Device.BeginInvokeOnMainThread(async () =>
								{
									try
									{
										await (homeP.Detail as NavigationPage).PushAsync(page, isAnimated);
									}
									catch (Exception ex)
									{
									}
								});
								return;
							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								Device.BeginInvokeOnMainThread(async () =>
								{
									try
									{
										await (homeP.Detail as NavigationPage).PushAsync(page, isAnimated);
									}
									catch (Exception ex)
									{
									}
								});
								return;
							}
						}
						catch (Exception ex) { }
					}
				}
				// Reached when no modal is shown or none of them hosts a MasterDetailPage. The
				// page then goes onto the root navigation.
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						await App.AppNavigation.PushAsync(page, isAnimated);
					}
					catch (Exception ex)
					{
					}
				});
			}
			catch (Exception ex)
			{

			}
		}
		/// <summary>
		/// Acts only on App.AppNavigation. A Detail stack inside a modal host is left as it is.
		/// </summary>
		public async Task PopToRootAsync()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					await App.AppNavigation.PopToRootAsync();
				}
				catch (Exception ex)
				{
				}
			});
		}
		/// <summary>
		/// Hides NewMainPage's back button, then removes every other page from the root
		/// NavigationStack and clears each removed page's BindingContext. NewMainPage is neither
		/// pushed nor inserted here. This runs synchronously on the calling thread.
		/// </summary>
		public void ResetNavigation(Page NewMainPage)
		{
			NavigationPage.SetHasBackButton(NewMainPage, false);
			// Iterates over a copy because RemovePage changes the live stack. A failure on one
			// page is caught so the remaining pages are still processed.
			foreach (Page page in App.AppNavigation.NavigationStack.ToList())
			{
				if (page != NewMainPage)
				{
					try
					{
						App.AppNavigation.RemovePage(page);
						page.BindingContext = null;
					}
					catch { }
				}
			}
		}
		/// <summary>
		/// Replaces the host's Detail with a new ExtendedNavigationPage around a fresh instance of
		/// the given type, then hides the flyout. Activator.CreateInstance needs a public
		/// parameterless constructor on that type. On failure the call recurses with trys
		/// incremented. Trace: trys 0 fails, so it retries with 1; if that fails too, the call with
		/// 2 returns at once, giving at most two attempts.
		/// </summary>
		public static void NavigatePage(Type Page, Action complete = null, int trys = 0)
		{
			// This cap ends the retry recursion started from the catch blocks below.
			if (trys >= 2)
			{
				return;
			}
			if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
			{
				foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
				{
					try
					{
						// The outer branch accepts any ExtendedNavigationPage. One whose current
						// page is not a MasterDetailPage is skipped, and the loop moves on to the
						// next modal.
						if (modalPage is ExtendedNavigationPage)
						{
							if ((modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (MasterDetailPage)(modalPage as NavigationPage).CurrentPage;
								Device.BeginInvokeOnMainThread(() =>
								{
									try
									{
										// A new navigation wrapper is built on every call, so the
										// previous Detail stack and its history are replaced, not
										// pushed onto.
										homeP.Detail = new ExtendedNavigationPage((Page)Activator.CreateInstance(Page));
										// The Detail's title is cleared to an empty string each
										// time it is replaced.
										homeP.Detail.Title = string.Empty;
										homeP.IsPresented = false;
									}
									catch (Exception ex)
									{
										Console.WriteLine(ex.ToString());
										// ++trys also changes the captured variable, so a later
										// failure in the same closure would see the raised count.
										NavigatePage(Page, complete, ++trys);

									}
								});
								// complete runs right after queueing, before the Detail swap
								// executes. A retry that passes the trys check calls complete
								// again.
								complete?.Invoke();
								return;
							}
						}
						else if (modalPage is MasterDetailPage)
						{
							MasterDetailPage homeP = modalPage as MasterDetailPage;
							Device.BeginInvokeOnMainThread(() =>
							{
								try
								{
									homeP.Detail = new ExtendedNavigationPage((Page)Activator.CreateInstance(Page));
									homeP.Detail.Title = string.Empty;
									homeP.IsPresented = false;
								}
								catch (Exception ex)
								{
									Console.WriteLine(ex.ToString());
									NavigatePage(Page, complete, ++trys);
								}
							});
							complete?.Invoke();
							return;
						}
					}
					catch (Exception ex)
					{
					}
				}

			}
			// Fallback when no modal host exists. It requires the application's MainPage to be an
			// ExtendedNavigationPage currently showing a MasterDetailPage; the direct casts throw
			// otherwise.
			var MainPage = Application.Current as App;
			ExtendedNavigationPage navigation = (ExtendedNavigationPage)MainPage.MainPage;
			MasterDetailPage homePage = (MasterDetailPage)navigation.CurrentPage;
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					homePage.Detail = new ExtendedNavigationPage((Page)Activator.CreateInstance(Page));
					homePage.Detail.Title = string.Empty;
					homePage.IsPresented = false;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
					NavigatePage(Page, complete, ++trys);
				}
			});
			complete?.Invoke();
		}
		/// <summary>
		/// Opens the flyout through Shell.Current, not through the MasterDetailPage hosts the other
		/// methods search. AppShell bindings are refreshed before the flyout is shown.
		/// </summary>
		public static void OpenMenu(int trys = 0)
		{
			(Shell.Current as AppShell)?.UpdateBinding();
			Shell.Current.FlyoutIsPresented = true;
		}
		/// <summary>
		/// Follows the same host search, fallback and two-attempt retry cap as NavigatePage, but
		/// only sets IsPresented to false.
		/// </summary>
		public static void CloseMenu(int trys = 0)
		{
			if (trys >= 2)
			{
				return;
			}
			if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
			{
				foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
				{
					try
					{
						if (modalPage is ExtendedNavigationPage)
						{
							if ((modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								// Casting through NavigationPage is valid because
								// ExtendedNavigationPage matched the check above.
								MasterDetailPage homeP = (MasterDetailPage)(modalPage as NavigationPage).CurrentPage;
								Device.BeginInvokeOnMainThread(() =>
								{
									try
									{
										homeP.IsPresented = false;
									}
									catch (Exception ex)
									{
										Console.WriteLine(ex.ToString());
										CloseMenu(++trys);
									}
								});
								return;
							}
						}
						else if (modalPage is MasterDetailPage)
						{
							MasterDetailPage homeP = modalPage as MasterDetailPage;
							Device.BeginInvokeOnMainThread(() =>
							{
								try
								{
									homeP.IsPresented = false;
								}
								catch (Exception ex)
								{
									Console.WriteLine(ex.ToString());
									CloseMenu(++trys);
								}
							});
							return;
						}
					}
					catch (Exception ex)
					{
					}
				}
			}
			// The fallback has the same MainPage precondition as NavigatePage. The casts throw if
			// MainPage is not an ExtendedNavigationPage showing a MasterDetailPage.
			var MainPage = Application.Current as App;
			ExtendedNavigationPage navigation = (ExtendedNavigationPage)MainPage.MainPage;
			MasterDetailPage homePage = (MasterDetailPage)navigation.CurrentPage;
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					homePage.IsPresented = false;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
					CloseMenu(++trys);
				}
			});
		}

		/// <summary>
		/// Pushes a ProductsPage onto the first host's Detail navigation unless one is already on
		/// top. When no modal host with a NavigationPage Detail exists, nothing happens, because
		/// there is no root fallback.
		/// </summary>
		public async Task GoToProducts(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							// The first branch matches a HomeMasterPage shown directly as a modal.
							// The second matches any MasterDetailPage wrapped in an
							// ExtendedNavigationPage.
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								// A HomeMasterPage whose Detail is not a NavigationPage does not
								// end the search; the loop continues with the next modal.
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									// Only the top page is checked, so a ProductsPage deeper in
									// the stack does not prevent another push.
									if (nav.CurrentPage is ProductsPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new ProductsPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is ProductsPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new ProductsPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}


		/// <summary>
		/// Same search and duplicate rule as GoToProducts, with OffertPage(false) as the pushed
		/// page.
		/// </summary>
		public async Task GoToOfferts(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is OffertPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new OffertPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is OffertPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new OffertPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// If an OffertPage is already on top, its view model's OnOffertStored command runs in
		/// place of a push. Otherwise OffertPage(false, true) is pushed. Either way the method
		/// stops at the first host with a NavigationPage Detail.
		/// </summary>
		public async Task GoToSoredOfferts(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									var page = nav.CurrentPage;
									// The command runs on the calling thread, not through the
									// main-thread queue. If the BindingContext is not an
									// OffertViewModel, the null-conditional skips it and nothing
									// happens.
									if (page is OffertPage)
									{
										(page.BindingContext as OffertViewModel)?.OnOffertStored.Execute(null);
									}
									else
									{
										Device.BeginInvokeOnMainThread(async () =>
										{
											try
											{
												await nav.PushAsync(new OffertPage(false, true), isAnimated);
											}
											catch (Exception ex)
											{
											}
										});
									}
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									var page = nav.CurrentPage;
									if (page is OffertPage)
									{
										(page.BindingContext as OffertViewModel)?.OnOffertStored.Execute(null);
									}
									else
									{
										Device.BeginInvokeOnMainThread(async () =>
										{
											try
											{
												await nav.PushAsync(new OffertPage(false, true), isAnimated);
											}
											catch (Exception ex)
											{
											}
										});
									}
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Same search and duplicate rule as GoToProducts, with MyBeesPage(false) as the pushed
		/// page.
		/// </summary>
		public async Task GoToBeePage(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is MyBeesPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new MyBeesPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is MyBeesPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new MyBeesPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Any WebViewPage on top blocks the push whatever its URL, so a different url is not
		/// opened while one is showing.
		/// </summary>
		public async Task GoToWebPage(string url, bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is WebViewPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new WebViewPage(url,false,false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is WebViewPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new WebViewPage(url, false, false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Same search and duplicate rule as GoToProducts, with NotificationsListPage(false) as the
		/// pushed page.
		/// </summary>
		public async Task GoToNotificationsList(bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is NotificationsListPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new NotificationsListPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									if (nav.CurrentPage is NotificationsListPage)
									{
										return;
									}
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new NotificationsListPage(false), isAnimated);
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
		}


		/// <summary>
		/// Has no duplicate check, so each call pushes another NotificationDetailsPage for the
		/// given ID onto the first host's Detail navigation.
		/// </summary>
		public async Task GoToNotificationPop(string ID, bool isAnimated = true)
		{
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new NotificationDetailsPage(ID));
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}

							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									NavigationPage nav = homeP.Detail as NavigationPage;
									Device.BeginInvokeOnMainThread(async () =>
									{
										try
										{
											await nav.PushAsync(new NotificationDetailsPage(ID));
										}
										catch (Exception ex)
										{
										}
									});
									return;
								}
							}
						}
						catch (Exception ex) { }
					}

				}

			}
			catch (Exception ex)
			{

			}
		}
		/// <summary>
		/// The badge is left alone while the notifications list is on top. If no page is found or
		/// the top page is not a BasePage, currentPage is null and the update is dropped by the
		/// inner catch.
		/// </summary>
		public void SetBadgeValue(int badgeValue)
		{
			try
			{
				// The page is resolved now, at call time. The queued update targets that page even
				// if navigation changes before the update runs.
				var currentPage = GetNavigationCurrentPage<BasePage>();
				if (currentPage is NotificationsListPage)
				{
					return;
				}
				// The badge update on the page is marshalled to the main thread.
				Device.BeginInvokeOnMainThread(() =>{
					try
					{
						currentPage.IconNotificationBadge(badgeValue);
					}
					catch (Exception ex)
					{
					}
				});
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Returns the top page of the first host's Detail navigation, cast to T, or else the
		/// Shell's current page. It returns null when that page is not a T. It stops at the first
		/// host even when the cast fails.
		/// </summary>
		T GetNavigationCurrentPage<T>() where T : BasePage
		{
			T page = null;
			try
			{
				if (App.AppNavigation?.ModalStack != null && App.AppNavigation?.ModalStack.Count > 0)
				{

					// Every successful match returns directly, so page stays null through this
					// loop. It is only assigned from the Shell fallback below.
					foreach (var modalPage in App.AppNavigation.ModalStack.ToList())
					{
						try
						{
							if (modalPage is HomeMasterPage)
							{
								HomeMasterPage homeP = modalPage as HomeMasterPage;
								if (homeP.Detail is NavigationPage)
								{
									return (homeP.Detail as NavigationPage).CurrentPage as T;
								}
							}
							else if (modalPage is ExtendedNavigationPage && (modalPage as ExtendedNavigationPage).CurrentPage is MasterDetailPage)
							{
								MasterDetailPage homeP = (modalPage as ExtendedNavigationPage).CurrentPage as MasterDetailPage;
								if (homeP.Detail is NavigationPage)
								{
									return (homeP.Detail as NavigationPage).CurrentPage as T;
								}
							}
						}
						catch (Exception ex) { }
					}

				}
			}
			catch (Exception ex)
			{

			}
			// Reached only when no modal host has a NavigationPage Detail, or when the search
			// threw. The result is then Shell.Current's page, or null if there is no Shell or the
			// page is not a T.
			page = page ?? Shell.Current?.CurrentPage as T;
			return page;
		}
	}
}
