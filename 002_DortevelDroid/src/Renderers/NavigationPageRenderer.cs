/*
 * Customizes the Android navigation bar. The Toolbar is captured when it is added as a child view,
 * and the toolbar menu is rebuilt from the current page's ToolbarItems on view additions, measure
 * passes, current-page changes and item property changes. Secondary items become plain overflow
 * entries. Primary items are always shown, and ExtendedToolbarItems with a positive BadgeCount get
 * a badge layered over the icon. BuildMenu and SetSubtitle dereference toolbar, so they depend on
 * OnViewAdded having stored it.
 */
using System;
using AndroidX.AppCompat.Widget;
using Android.Content.PM;
using Android.Views;
using Dortevel.Controls;
using Dortevel.Droid.Renderers;
using Dortevel.Views.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidAppCompat = Xamarin.Forms.Platform.Android.AppCompat;
using AWidget = Android.Widget;
using ADrawable = Android.Graphics.Drawables;
using Dortevel.Droid.Services;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(NavigationPageRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class NavigationPageRenderer : AndroidAppCompat.NavigationPageRenderer
    {
        /// <summary>
        /// Page whose toolbar items are shown; set on element change and whenever CurrentPage
        /// changes.
        /// </summary>
        private Page _currentPage;
        private Toolbar toolbar;

        void Controller_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Updates badge text in place on items whose icon is a BadgeDrawable bound to the
            // sending item; other items are left untouched.
            if (e.PropertyName == ExtendedToolbarItem.BadgeCountProperty.PropertyName)
            {
                for (int index = 0; index < toolbar.Menu.Size(); index++)
                {
                    var item = toolbar.Menu.GetItem(index);
                    if (item.Icon is BadgeDrawable badgeDrawable)
                    {
                        if (sender is ExtendedToolbarItem toolbarItem && toolbarItem == badgeDrawable.ReferenceFormsItem)
                            badgeDrawable.SetBadgeText(toolbarItem.BadgeCount.ToString());
                    }
                }
            }
        }

        public NavigationPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && e.NewElement.CurrentPage != null)
            {
                // Only a non-null current page is stored; otherwise _currentPage keeps its
                // previous value.
                _currentPage = e.NewElement.CurrentPage;
                SetSubtitle();
            }
        }



        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // SetTitles is posted to the main thread so it runs after the current layout pass.
            Device.BeginInvokeOnMainThread(() =>
            {
                // BaseType is compared exactly, so only pages deriving directly from
                // MasterDetailPage are skipped; deeper subclasses still go through SetTitles.
                if (!_currentPage.GetType().BaseType.Equals(typeof(MasterDetailPage)))
                    SetTitles();
            });
        }

        void SetTitles()
        {
            // Any exception while looking up the toolbar image is swallowed.
            try
            {
                var CurrentTitle = _currentPage.Title;
                
                AWidget.ImageView view = toolbar.FindViewById<AWidget.ImageView>(Resource.Id.ivToolbarImage);
                if (view != null)
                {
                    if (view != null)
                        view.Visibility = ViewStates.Gone;
                }
            }
            catch
            {

            }

        }
        async void OnUberTapped(object sender, EventArgs e)
        {
            var package = MainActivity.Instance.PackageManager;

            
            // If the package is installed, its own URI scheme is opened; otherwise the user is
            // asked whether to open its store page.
            var result = isPackageInstalled("com.ubercab.eats", package);
            if (result)
            {

                Device.OpenUri(new Uri("ubereats://"));
            }
            else
            {
                var download = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Dortevel", "¿Desea descargar Uber eats?", "Descargar", "No");
                if (download)
                {
                    Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.ubercab.eats&hl=es_MX"));
                }
            }

        }

        private bool isPackageInstalled(string packageName, PackageManager packageManager)
        {
            // GetPackageInfo throws NameNotFoundException for a package that isn't installed, so
            // reaching the end of the try means it exists.
            bool found = true;

            try
            {
                packageManager.GetPackageInfo(packageName, 0);
            }
            catch (PackageManager.NameNotFoundException)
            {
                found = false;
            }

            return found;
        }
        void SetSubtitle(string text = null)
        {
            // A null text, the default, clears the subtitle before the menu is rebuilt.
            toolbar.Subtitle = text;
            BuildMenu();
        }

        void BuildMenu()
        {

            Toolbar toolbar = this.toolbar;
            var context = Context;
            var menu = toolbar.Menu;

            var page = Element.CurrentPage;

            // Handlers are removed from every item before being added again, so repeated rebuilds
            // leave one HandleToolbarItemPropertyChanged subscription per item.
            foreach (ToolbarItem item in page.ToolbarItems)
                item.PropertyChanged -= HandleToolbarItemPropertyChanged;

            // The menu is cleared and rebuilt from scratch on every call.
            menu.Clear();

            foreach (ToolbarItem item in page.ToolbarItems)
            {
                var thisItem = item;
                item.PropertyChanged += HandleToolbarItemPropertyChanged;
                if (item.Order == ToolbarItemOrder.Secondary)
                {
                    // Secondary items get only text and a click listener, with no icon and no
                    // show-as-action flag.
                    IMenuItem menutItem = menu.Add(item.Text);
                    menutItem.SetOnMenuItemClickListener(new GenericMenuClickListener(thisItem));
                }
                else
                {
                    IMenuItem menutItem = menu.Add(item.Text);
                    var icon = item.Icon;

                    if (!string.IsNullOrEmpty(icon))
                    {
                        var resources = context.Resources;
                        // This bitmap drawable acts as the check that the icon loads;
                        // ExtendedToolbarItems load their own drawable below.
                        var drawable = new ADrawable.BitmapDrawable(resources, ResourceManager.GetBitmap(resources, icon));
                        if (drawable != default && drawable.Bitmap != default)
                        {
                            if (thisItem is ExtendedToolbarItem)
                            {
                                // Removing before adding keeps a single badge handler per item
                                // across rebuilds.
                                thisItem.PropertyChanged -= Controller_PropertyChanged;
                                thisItem.PropertyChanged += Controller_PropertyChanged;
                                var formsToolbarItem = thisItem as ExtendedToolbarItem;

                                ADrawable.Drawable dw = ResourceManager.GetDrawable(Context, item.Icon.File);

                                // With a BadgeCount of zero or less, the plain icon drawable is
                                // used without a badge.
                                if (formsToolbarItem.BadgeCount > 0)
                                {
                                    var badgeDrawable = new BadgeDrawable(context, formsToolbarItem.BadgeColor.ToAndroid(), formsToolbarItem.BadgeTextColor.ToAndroid());
                                    badgeDrawable.ReferenceFormsItem = formsToolbarItem;
                                    badgeDrawable.SetBadgeText($"{formsToolbarItem.BadgeCount}");
                                    // LayerDrawable draws the icon first and the badge on top of
                                    // it.
                                    dw = new ADrawable.LayerDrawable(new ADrawable.Drawable[] { dw, badgeDrawable }); ;
                                }
                                menutItem.SetIcon(dw);

                            }
                            else
                            {
                                menutItem.SetIcon(drawable);
                            }
                        }
                    }
                    // Primary items are always shown as actions, even when no icon could be
                    // loaded.
                    menutItem.SetShowAsAction(ShowAsAction.Always);
                    menutItem.SetOnMenuItemClickListener(new GenericMenuClickListener(thisItem));
                }
            }
            hideMenu(page);
        }

        void HandleToolbarItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the text, the icon or any badge property rebuilds the whole menu.
            if (e.PropertyName == ToolbarItem.TextProperty.PropertyName || e.PropertyName == ToolbarItem.IconProperty.PropertyName
                || e.PropertyName == ExtendedToolbarItem.BadgeCountProperty.PropertyName
                || e.PropertyName == ExtendedToolbarItem.BadgeColorProperty.PropertyName
                || e.PropertyName == ExtendedToolbarItem.BadgeTextColorProperty.PropertyName
                || e.PropertyName == ExtendedToolbarItem.BadgeBorderColorProperty.PropertyName
                || e.PropertyName == ExtendedToolbarItem.BadgeFontSizeProperty.PropertyName)
            {
                BuildMenu();
            }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
            {
                // Reads CurrentPage from the sender, which is the NavigationPage raising the
                // change.
                _currentPage = (sender as Xamarin.Forms.NavigationPage).CurrentPage;
                SetSubtitle();
            }
        }
        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);
            // Matches the exact Toolbar type only, so a subclass of it would not be stored.
            if (child.GetType().Equals(typeof(Toolbar)))
            {
                toolbar = (Toolbar)child;
            }
            // The menu is rebuilt for every child added, not just for the toolbar.
            BuildMenu();
            hideMenu(_currentPage);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Rebuilding on every measure pass keeps the menu in step with the current page.
            BuildMenu();
            hideMenu(_currentPage);
        }

        void hideMenu(Page currentPage)
        {
            if (toolbar != null)
            {
                // Only MainMenuPage hides the toolbar image here; other pages leave its visibility
                // unchanged.
                if (currentPage is MainMenuPage)
                {
                    AWidget.ImageView view = toolbar.FindViewById<AWidget.ImageView>(Resource.Id.ivToolbarImage);
                    if (view != null)
                    {
                        if (view != null)
                            view.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
    }
}
