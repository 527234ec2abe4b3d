/*
 * Hosts the Xamarin.Forms app on Android as its activity. OnCreate styles the window and
 * initializes the UI, payment, scanning, analytics and login libraries, stores bar heights on App,
 * loads App, then turns the launching intent into flags in AppSettings and starts NpsService.
 * Links with the dortevelrico scheme and push-notification extras arrive either at launch through
 * OnCreate or, while the activity is alive, through OnNewIntent. At launch the code only records
 * flags and push fields; OnNewIntent acts at once through App.ShowMessage or
 * App.Load3DSecureRedirect. Activity and permission results are passed on to the sign-in managers
 * and Xamarin.Essentials.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Dortevel.Droid.Services;
using FFImageLoading.Forms.Platform;
using Firebase;
using Firebase.Analytics;
using Openpay.Xamarin;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup;
using UXDivers.Artina.Shared;
using UXDivers.Effects;
using Xamarin.Facebook;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms.Android;
using Android.Views;
using Java.Util;
using FFImageLoading.Svg.Forms;
using Dortevel.Helpers;
using Dortevel.Enums;
using Android.Content;
using System.Threading.Tasks;
using System.Text;
using Android.Net;
using Android.Graphics;

namespace Dortevel.Droid
{
    /// <summary>
    /// Because screen size and orientation are listed in ConfigurationChanges, Android does not
    /// recreate the activity for those changes and calls OnConfigurationChanged instead.
    /// MainLauncher is false, so another activity must start this one.
    /// </summary>
    [Activity(Label = "Dortevel.Droid", Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "dortevelrico", DataHost = "recoverpassword", Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "dortevelrico", DataHost = "3dsecurecallback", Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    public class MainActivity : FormsAppCompatActivity
    {
        // The locale in effect when OnCreate ran. OnConfigurationChanged compares it with a new
        // configuration's locale.
        Java.Util.Locale _locale;
        // Set in OnCreate, so it is null until the first activity has been created. A later
        // creation replaces it.
        public static MainActivity Instance;
        // Assigned in OnCreate after LoadApplication, so it is null while App is being
        // constructed.
        public FirebaseAnalytics firebaseAnalytics;
        // Holds the read and write external storage permissions that GetPermissionsAsync requests
        // as one group.
        private readonly string[] PermissionsGroupLocation = { Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };
        // The request code passed with those permissions. OnRequestPermissionsResult receives it
        // back.
        const int RequestLocationId = 0;
        // The steps before base.OnCreate set the window feature, theme, bar colors, popup support
        // and toolbar layouts. These must be in place before the Forms activity builds its views.
        // The library Init calls come after it and before LoadApplication, so App can use them.
        protected override async  void OnCreate(Bundle bundle)
        {
            this.Window.RequestFeature(WindowFeatures.ActionBar);
            SetTheme(Resource.Style.AppTheme);
            var window = this.Window;
            // The same converted color is used for both the status bar and the navigation bar.
            var color = Xamarin.Forms.Color.FromHex("#52cee6").ToAndroid();
            window.SetStatusBarColor(color);
            window.SetNavigationBarColor(color);
            Popup.Init(this, bundle);
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            // A VM policy built from an empty builder enables no detections, so it replaces any
            // earlier VM policy with one that checks nothing.
            var builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());
            base.OnCreate(bundle);
            FirebaseApp.InitializeApp(this);
            Xamarin.Essentials.Platform.Init(this, bundle);
            // Locks the orientation at runtime as well as in the Activity attribute.
            RequestedOrientation = ScreenOrientation.Portrait;
            Instance = this;
            // The argument false disables fast renderers for cached images.
            CachedImageRenderer.Init(false);
            // The value is discarded. Only the type reference to SvgCachedImage matters.
            var ignore = typeof(SvgCachedImage);
            Forms.Init(this, bundle);
            OpenpayAndroidImpl.Init(this);
            GrialKit.Init(this, "Dortevel.Droid.GrialLicense");
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            FacebookSdk.SdkInitialize(this);

            // Status bar height
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                // Converts pixels to density-independent units and truncates. For example, 72 px
                // at density 3.0 gives 24, and 63 px at density 2.625 gives 24. If the resource is
                // missing, App.StatusBarHeight is left unchanged.
                App.StatusBarHeight = (int)(Resources.GetDimensionPixelSize(resourceId) / Resources.DisplayMetrics.Density);
            }

            //Nav bar height        
            var realMetrics = new Android.Util.TypedValue();
            int navBarSize = 0;
            int statusBarSize = 0;
            var metrics = Resources.DisplayMetrics;
            if (Theme.ResolveAttribute(Resource.Attribute.actionBarSize, realMetrics, true))
            {
                // Converts the theme's action bar size attribute to pixels for the current display
                // metrics.
                navBarSize = Android.Util.TypedValue.ComplexToDimensionPixelSize(realMetrics.Data, metrics);
                // The pixel size is divided by the full density, and the result is truncated.
                App.NavBarHeight = (int)(navBarSize / metrics.Density);
            }

            //Ensure Effects assembly is linked
            FormsHelper.ForceLoadingAssemblyContainingType(typeof(Effects));
            // Captured here so OnConfigurationChanged can detect a locale change. It is re-read
            // whenever the activity is recreated.
            _locale = Resources.Configuration.Locale;
            ReferenceCalendars();

            LoadApplication(new App());
            // The push manager sees the launching intent before the switch below inspects it,
            // whatever its action.
            FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
          
            if (this.Intent != null)
            {
             
                // At launch this only writes flags and push fields to AppSettings. Nothing here
                // navigates.
                switch (this.Intent.Action)
                {
                    // The checks are made in order, so a link containing both "recoverpassword"
                    // and "stores" sets only ResetPassword. A null DataString falls through to
                    // ShowHome.
                    case Intent.ActionView:
                        string openUrl = this.Intent.DataString;
                        System.Console.WriteLine("---- OpenUrl " + openUrl);
                        if (this.Intent.DataString != null && this.Intent.DataString.Contains("recoverpassword"))
                        {
                            AppSettings.SetBoleanProperty("ResetPassword", true);
                        }
                        else if (this.Intent.DataString != null && this.Intent.DataString.Contains("stores"))
                        {
                            AppSettings.SetBoleanProperty("ShowStores", true);
                        }
                        else
                        {
                            AppSettings.SetBoleanProperty("ShowHome", true);
                        }
                        break;                    

                    // An intent with a non-View action and no extras sets nothing. With extras, a
                    // dortevelrico link follows the same three-way choice as the View case. Any
                    // other extras are read as push-notification fields.
                    default:
                        if (this.Intent.Extras != null)
                        {
                            if (this.Intent.DataString != null && this.Intent.DataString.Contains("dortevelrico"))
                            {
                                if (this.Intent.DataString != null && this.Intent.DataString.Contains("recoverpassword"))
                                {
                                    AppSettings.SetBoleanProperty("ResetPassword", true);
                                }
                                else if (this.Intent.DataString != null && this.Intent.DataString.Contains("stores"))
                                {
                                    AppSettings.SetBoleanProperty("ShowStores", true);
                                }
                                else
                                {
                                    AppSettings.SetBoleanProperty("ShowHome", true);
                                }
                            }
                            else if(this.Intent.DataString != null && this.Intent.DataString.Contains("recoverpassword"))
                            {
                                AppSettings.SetBoleanProperty("ResetPassword", true);
                            }
                            else if (this.Intent.DataString != null && this.Intent.DataString.Contains("stores"))
                            {
                                AppSettings.SetBoleanProperty("ShowStores", true);
                            }
                            else
                            {
                                String category = String.Empty;
                                String ID = String.Empty;
                                String title = String.Empty;
                                String message = String.Empty;
                                String extra = String.Empty;
                                String iconnumber = String.Empty;
                                // Each field has plain and "aps."-prefixed keys that write the
                                // same variable. If both are present, whichever comes later in the
                                // key set wins. "category" and "extra" are caught by the if
                                // statements, because the switch sends them to continue.
                                foreach (var key in this.Intent.Extras.KeySet())
                                {
                                    if (key == "category")
                                    {
                                        category = (String)this.Intent.Extras.GetString(key);
                                    }
                                    if (key == "extra")
                                    {
                                        extra = (String)this.Intent.Extras.GetString(key);
                                    }
                                    switch (key)
                                    {
                                        case "aps.category":
                                            category = (String)this.Intent.Extras.GetString(key);
                                            break;

                                        case "aps.ID":
                                        case "ID":
                                            ID = (String)this.Intent.Extras.GetString(key);
                                            break;

                                        case "title":
                                        case "aps.alert.title":
                                            title = (String)this.Intent.Extras.GetString(key);
                                            break;

                                        case "aps.alert.body":
                                        case "message":
                                        case "aps.message":
                                            message = (String)this.Intent.Extras.GetString(key);
                                            break;
                                        case "aps.extra":
                                            extra = (String)this.Intent.Extras.GetString(key);
                                            break;
                                        case "aps.iconnumber":
                                        case "iconnumber":
                                            iconnumber = (String)this.Intent.Extras.GetString(key);
                                            break;
                                        default:
                                            continue;
                                    }

                                }
                                // All six values are stored even when a key was absent, in which
                                // case the empty string is written. PushRecive is set for any
                                // extras bundle that reaches this branch.
                                AppSettings.SetBoleanProperty("PushRecive", true);
                                AppSettings.SetProperty("category", category);
                                AppSettings.SetProperty("ID", ID);
                                AppSettings.SetProperty("Title", title.ToString());
                                AppSettings.SetProperty("Message", message.ToString());
                                AppSettings.SetProperty("IconNumber", iconnumber.ToString());
                                AppSettings.SetProperty("extra", extra.ToString());
                                // NavigatetoPush is set only when category parses as an integer
                                // that is a defined PushNotificationCategory value. For example,
                                // "abc" or an empty category leaves it unset.
                                if (Int32.TryParse(category, out int type) && Enum.IsDefined(typeof(PushNotificationCategory), type))
                                {
                                    AppSettings.SetBoleanProperty("NavigatetoPush", true);
                                }
                            }
                        }
                        break;
                }
            }

            // NpsService is started every time OnCreate completes, including after Recreate.
            Intent intent = new Intent(this, typeof(Dortevel.Droid.Services.NpsService));
            base.StartService(intent);

        }
        // Handles intents delivered to the running activity. Unlike OnCreate, it calls into App
        // directly for 3-D Secure callbacks and push messages.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent != null)
            {
                switch (intent.Action)
                {
                    case Intent.ActionView:
                        // Any dortevelrico link other than the 3-D Secure callback is treated as a
                        // password reset. "stores" is not handled on this path.
                        if (intent.DataString?.Contains("dortevelrico") == true)
                        {
                            if (intent.DataString?.Contains("3dsecurecallback") == true)
                            {
                                var optionalSubPath = intent.DataString?.Contains("id") == true ? intent.DataString.Substring(intent.DataString.IndexOf("id")) : "";
                                App.Load3DSecureRedirect(optionalSubPath);
                            }
                            else
                            {
                                AppSettings.SetBoleanProperty("ResetPassword", true);
                            }
                        }
                        else if (intent.DataString != null && intent.DataString.Contains("recoverpassword"))
                        {
                            AppSettings.SetBoleanProperty("ResetPassword", true);
                        }
                        break;

                    // With no extras, nothing happens.
                    default:
                        if (intent.Extras != null)
                        {

                            // A non-empty "dortevelrico" extra, or failing that a non-empty
                            // "recoverpassword" extra, triggers a password reset.
                            String dortevelrico = intent.Extras.GetString("dortevelrico", String.Empty);
                            if (string.IsNullOrEmpty(dortevelrico))
                            {
                                dortevelrico = intent.Extras.GetString("recoverpassword", String.Empty);
                            }

                            if (!String.IsNullOrEmpty(dortevelrico))
                            {
                                AppSettings.SetBoleanProperty("ResetPassword", true);
                            }
                            else
                            {
                                // Missing keys default to empty strings.
                                String ID = intent.Extras.GetString("ID", String.Empty);
                                String title = intent.Extras.GetString("title", String.Empty);
                                String message = intent.Extras.GetString("message", String.Empty);
                                String category = intent.Extras.GetString("category", String.Empty);
                                String extra = intent.Extras.GetString("extra", String.Empty);
                                String iconnumber = intent.Extras.GetString("iconnumber", String.Empty);

                                // A category that parses but is not a defined enum value is
                                // ignored. A category that does not parse, such as an empty one,
                                // sends the whole intent to the push manager instead.
                                if (Int32.TryParse(category, out int type))
                                {
                                    if (Enum.IsDefined(typeof(PushNotificationCategory), type))
                                    {
                                        PushNotificationCategory notificationCategory = (PushNotificationCategory)type;
                                        // The final argument true is passed through to
                                        // App.ShowMessage unchanged.
                                        App.ShowMessage(notificationCategory, ID, title, message, iconnumber, extra, true);
                                    }
                                }
                                else
                                {
                                    FirebasePushNotificationManager.ProcessIntent(this, intent, true);
                                }
                            }
                        }
                        break;

                }
            }
        }
        // Encodes the text as UTF-8 and then as Base64. For example, "hi" gives the bytes 0x68
        // 0x69 and the result "aGk=".
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        // Reverses Base64Encode. Input that is not valid Base64 throws a FormatException from
        // Convert.FromBase64String.
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        // Has no await, so it completes synchronously. Permission for Bluetooth is checked, but
        // the storage group in PermissionsGroupLocation is what gets requested.
        async Task GetPermissionsAsync()
        {
            if (CheckSelfPermission(Android.Manifest.Permission.Bluetooth) == Android.Content.PM.Permission.Granted)
            {
                return;
            }

            // When Android says a rationale should be shown, the request is made only after the
            // user taps the positive button. The negative button just closes the dialog.
            if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.Bluetooth))
            {
                var alert = new AlertDialog.Builder(this);

                alert.SetTitle("Weldevan necesita permisos");
                alert.SetMessage("Weldevan necesita permisos especiales para poder compartir produstos y ofertas");
                alert.SetPositiveButton("Solicitar permisos", (senderAlert, args) =>
                {
                    RequestPermissions(PermissionsGroupLocation, RequestLocationId);
                });

                alert.SetNegativeButton("Denegar", (senderAlert, args) =>
                {
                });
                Dialog dialog = alert.Create();
                dialog.Show();
                return;
            }

            RequestPermissions(PermissionsGroupLocation, RequestLocationId);
        }
        
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Informs GrialKit of every configuration change this activity handles itself.
            GrialKit.NotifyConfigurationChanged(newConfig);

            // Below API level 20, a locale change recreates the activity so resources reload.
            // OnCreate then captures the new locale.
            if (((int)Android.OS.Build.VERSION.SdkInt < 20) && (!_locale.Equals(newConfig.Locale)))
            {
                Recreate();
            }
        }

        void ReferenceCalendars()
        {
            // Only the construction matters; the calendar instance is discarded.
            var temp = new System.Globalization.UmAlQuraCalendar();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The same result goes to both sign-in managers, and each receives every request code.
            GoogleManagerImpl.OnActivityResult(requestCode, resultCode, data);
            FacebookManagerImpl.OnActivityResult(requestCode, resultCode, data);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passing results to Xamarin.Essentials lets its pending permission requests complete.
            // Requests made by this class with RequestLocationId also arrive here.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
