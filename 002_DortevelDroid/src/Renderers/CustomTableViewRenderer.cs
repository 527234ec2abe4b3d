/*
 * Android renderer for CustomTableView that can hide the list dividers and restyles TextCell rows.
 * OnElementChanged removes the dividers when SeperatorVisible is None, tinting them on API 21 and
 * later and shrinking and hiding them on older versions. GetModelRenderer swaps in a nested model
 * renderer. Its GetView applies the view's GroupHeader text size, colour, font attributes,
 * alignment and separator settings to each TextCell row it produces.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Dortevel.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using TableView = Xamarin.Forms.TableView;

using Android.Views;
using AView = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using Dortevel.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomTableView), typeof(CustomTableViewRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class CustomTableViewRenderer : TableViewRenderer
    {
        private bool FirstElementAdded;

        public CustomTableViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            // With no native list view there is nothing to style.
            if (Control == null)
                return;

            var cTableView = (CustomTableView)e.NewElement;
            var listView = Control;

            // The below code is to remove the list view divider you don't need it to show for Android.
            if (cTableView.SeperatorVisible == SeparatorVisibility.None)
            {
                // On API 21 and later the divider drawable is tinted transparent; older versions
                // set the divider height to zero and hide the drawable.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                    listView.Divider.SetTint(Xamarin.Forms.Color.Transparent.ToAndroid());
                else
                {
#pragma warning disable 618
                    listView.DividerHeight = 0;
                    listView.Divider.ClearColorFilter();
                    listView.Divider.SetVisible(false, false);
#pragma warning restore 618
                }

                listView.SetHeaderDividersEnabled(false);
            }
        }

        protected override TableViewModelRenderer GetModelRenderer(ListView listView, TableView view)
        {
            return new CustomHeaderTableViewModelRenderer(Context, listView, view);
        }

        private class CustomHeaderTableViewModelRenderer : TableViewModelRenderer
        {
            private readonly CustomTableView _customTableView;

            public CustomHeaderTableViewModelRenderer(Context context, ListView listView, TableView view) :
                base(context, listView, view)
            {
                _customTableView = view as CustomTableView;
            }

            public override AView GetView(int position, AView convertView, ViewGroup parent)
            {
                var view = base.GetView(position, convertView, parent);
                var cell = GetCellForPosition(position);

                // Only rows whose cell is exactly a TextCell are styled, so subclasses of TextCell
                // fail this type check.
                if (cell.GetType() == typeof(TextCell))
                {
                    try
                    {
                        // Walks a fixed child path: the row layout, its first child, that child's
                        // second child, then its first child as a TextView. Any other layout makes
                        // a cast yield null, and the exception that follows is swallowed, leaving
                        // the row unstyled.
                        var innerLayout = ((((view as LinearLayout).GetChildAt(0) as LinearLayout)
                            .GetChildAt(1) as LinearLayout).GetChildAt(0) as TextView);
                        var seperatorLayout = (view as LinearLayout).GetChildAt(1);

                        innerLayout.SetTextSize(ComplexUnitType.Sp, _customTableView.GroupHeaderTextSize);
                        innerLayout.SetTextColor(_customTableView.GroupHeaderTextColor.ToAndroid());

                        // Bold and Italic are compared by equality first, so the combined
                        // Bold|Italic value reaches the HasFlag branch, and None ends in Normal.
                        if (_customTableView.GroupHeaderFontAttributes == FontAttributes.Bold)
                            innerLayout.SetTypeface(innerLayout.Typeface, TypefaceStyle.Bold);
                        else if (_customTableView.GroupHeaderFontAttributes == FontAttributes.Italic)
                            innerLayout.SetTypeface(innerLayout.Typeface, TypefaceStyle.Italic);
                        else if (_customTableView.GroupHeaderFontAttributes.HasFlag(FontAttributes.Italic) &&
                                 _customTableView.GroupHeaderFontAttributes.HasFlag(FontAttributes.Bold))
                            innerLayout.SetTypeface(innerLayout.Typeface, TypefaceStyle.BoldItalic);
                        else
                            innerLayout.SetTypeface(innerLayout.Typeface, TypefaceStyle.Normal);

                        // Each of the three TextAlignment values maps to the matching gravity:
                        // Start, End or Center.
                        if (_customTableView.GroupHeaderHorizontalPosition == Xamarin.Forms.TextAlignment.Start)
                            innerLayout.Gravity = GravityFlags.Start;
                        else if (_customTableView.GroupHeaderHorizontalPosition == Xamarin.Forms.TextAlignment.End)
                            innerLayout.Gravity = GravityFlags.End;
                        else if (_customTableView.GroupHeaderHorizontalPosition == Xamarin.Forms.TextAlignment.Center)
                            innerLayout.Gravity = GravityFlags.Center;

                        // The row's second child is treated as the separator. It is shown only for
                        // Default visibility and set to Gone for None.
                        seperatorLayout.SetBackgroundColor(_customTableView.GroupHeaderSeperatorColor.ToAndroid());

                        if (_customTableView.GroupHeaderSeperatorVisible == SeparatorVisibility.Default)
                            seperatorLayout.Visibility = ViewStates.Visible;
                        else
                            seperatorLayout.Visibility = ViewStates.Gone;
                    }
                    catch (System.Exception e)
                    {
                    }
                }

                return view;
            }
        }
    }
}
