/*
 * Walks the tab bar and the pages behind it, either as the seeded demo user after SignIn or as a
 * guest. Item and Rows read list items from the screen text. A list item appears there as a "- [n]
 * item:" header followed by its rows. Some tests add purchases or delete the user on the server
 * first, so the next page load sees the change. The level tests depend on the demo user's six
 * seeded visits.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Dortevel.Tests
{
    /// <summary>
    /// The tab bar and the pages it opens (home and its toolbar, my shopping, promotions, stores,
    /// my level), driven from the program's start as a signed-in member or a guest.
    /// </summary>
    public class TabsTests : AppTest
    {
        /// <summary>
        /// SignIn signs in with this user by default, so purchases added under it show up in the
        /// session.
        /// </summary>
        const string Demo = "demo@dortevel.example";

        /// <summary>The number of the list item whose rows include the text.</summary>
        int Item(string text)
        {
            // Holds the number of the latest item header seen; -1 until the first header.
            int n = -1;
            foreach (var line in Phone.Screen.Split('\n'))
            {
                var m = Regex.Match(line, @"^- \[(\d+)\] item:");
                // A header line is never matched against the text itself, so the text must be in
                // one of the item's rows. Text found before any header is skipped because n is
                // still -1.
                if (m.Success) n = int.Parse(m.Groups[1].Value);
                else if (line.Contains(text) && n > 0) return n;
            }
            // The exception includes the whole screen, so a failure shows what was rendered.
            throw new Xunit.Sdk.XunitException($"no item with '{text}':\n{Phone.Screen}");
        }

        /// <summary>
        /// Multiline makes ^ match at each line start, so every item header is counted once.
        /// </summary>
        static int Rows(string screen) => Regex.Matches(screen, @"^- \[\d+\] item:", RegexOptions.Multiline).Count;

        [Fact]
        public void EachTabOpensItsPageAndIsShownSelected()
        {
            SignIn();

            var screen = Tap("MIS COMPRAS");
            Assert.Contains("(MyShoppingPage)", screen);
            // The selected tab is shown by its "_selected" image next to its title, and only one
            // tab carries it at a time.
            Assert.Contains("tab_shoping_selected | MIS COMPRAS", screen);

            screen = Tap("PROMOCIONES");
            Assert.Contains("(PromotionsPage)", screen);
            Assert.Contains("tab_promotions_selected | PROMOCIONES", screen);
            Assert.DoesNotContain("tab_shoping_selected", screen);

            screen = Tap("TIENDAS");
            Assert.Contains("(StoresPage)", screen);
            Assert.Contains("tab_stores_selected | TIENDAS", screen);

            screen = Tap("MI NIVEL");
            Assert.Contains("(MiDortevelPage)", screen);
            Assert.Contains("tab_midortevel_selected | MI NIVEL", screen);

            screen = Tap("INICIO");
            Assert.Contains("(HomePage)", screen);
            Assert.Contains("tab_card_selected | INICIO", screen);
            Assert.DoesNotContain("tab_midortevel_selected", screen);
        }

        [Fact]
        public void AGuestsTabBarHidesMyShoppingAndMyLevel()
        {
            StartAtLogin();
            // A guest's tab bar has no MIS COMPRAS or MI NIVEL, on Home and on every other tab.
            var screen = Tap("ENTRA COMO INVITADO");

            Assert.Contains("(HomePage)", screen);
            Assert.Contains("tab_card_selected | INICIO", screen);
            Assert.DoesNotContain("MIS COMPRAS", screen);
            Assert.DoesNotContain("MI NIVEL", screen);

            screen = Tap("TIENDAS");
            Assert.Contains("(StoresPage)", screen);
            Assert.Contains("tab_stores_selected | TIENDAS", screen);
            Assert.DoesNotContain("MIS COMPRAS", screen);
            Assert.DoesNotContain("MI NIVEL", screen);
        }

        [Fact]
        public void HomeShowsCurrentPromotionsAndTheNearestStoresAndOpensThem()
        {
            var screen = SignIn();

            // Only current promotions appear on Home; the seeded promo_old is left out.
            Assert.Contains("promo_americano_home | DETALLE", screen);
            Assert.Contains("promo_pan_home | DETALLE", screen);
            Assert.DoesNotContain("promo_old", screen);
            int roma = screen.IndexOf("DORTEVEL ROMA"), condesa = screen.IndexOf("DORTEVEL CONDESA"), polanco = screen.IndexOf("DORTEVEL POLANCO");
            // The stores are listed nearest first. IndexOf returns -1 for a missing name, so roma
            // > 0 also checks that the first store is on the screen.
            Assert.True(roma > 0 && roma < condesa && condesa < polanco, screen);
            Assert.Contains("3.4 km", screen);

            screen = Tap("promo_pan_home");
            Assert.Contains("(PromotionDetailsPage)", screen);
            Assert.Contains("promo_pan_detalle", screen);

            Do("back");
            // Item finds the Condesa store's list item through its row text, since its header line
            // has no name.
            screen = Do("tap " + Item("DORTEVEL CONDESA"));
            Assert.Contains("(StoresPage)", screen);
            Assert.Contains("pin: Dortevel Condesa", screen);
        }

        [Fact]
        public void TheBellListsTheNotificationsAndOpensOnlyThoseWithALongText()
        {
            SignIn();
            var screen = Do("tap " + Toolbar("news"));
            Assert.Contains("(NotificationsListPage)", screen);
            Assert.Contains("Bienvenido a Dortevel", screen);
            Assert.Contains("Califica la app", screen);

            screen = Do("tap " + Item("Califica la app"));
            // An item without a long text stays on the list when tapped.
            Assert.Contains("(NotificationsListPage)", screen);

            screen = Do("tap " + Item("Bienvenido a Dortevel"));
            Assert.Contains("(NotificationDetailsPage)", screen);
            // An item with a long text opens its details page, which shows that text.
            Assert.Contains("con 5 visitas eres compa", screen);
        }

        [Fact]
        public void TheQrScannerOpensAUrlInTheWebViewAndRefusesOtherText()
        {
            SignIn();
            var screen = Do("tap " + Toolbar("qrIcon"));
            Assert.Contains("(ZXingScannerPage)", screen);

            screen = Do("scan https://dortevel.example/promo");
            Assert.Contains("(WebViewPage)", screen);
            Assert.Contains("web view: https://dortevel.example/promo", screen);

            Do("back");
            Do("tap " + Toolbar("qrIcon"));
            // Text that is not a URL gets the invalid-QR alert instead of opening a web view.
            screen = Do("scan hola");
            Assert.Contains("Este QR no es valido por el momento", screen);
        }

        [Fact]
        public void MyShoppingListsTheUsersPurchasesNewestFirst()
        {
            SignIn();
            // askForScore: false keeps this purchase from opening a survey.
            Phone.Server.State.AddPurchase(Demo, "3", "Té chai", 9, askForScore: false);

            var screen = Tap("MIS COMPRAS");

            // Seven items: the six seeded purchases plus the one just added.
            Assert.Equal(7, Rows(screen));
            // The newest purchase is listed first.
            Assert.True(screen.IndexOf("Té chai") < screen.IndexOf("Café americano grande"), screen);
            Assert.Contains("Dortevel Polanco", screen);
        }

        [Fact]
        public void PromotionsCarouselStepsBothWaysAroundAndFoldsItsDetails()
        {
            SignIn();
            var screen = Tap("PROMOCIONES");
            Assert.Contains("- item 1/2 (current):\nimage: promo_americano", screen);
            Assert.Contains("promo_americano_detalle", screen);

            screen = Tap("right_arrow_icon");
            Assert.Contains("- item 2/2 (current):\nimage: promo_pan", screen);
            screen = Tap("right_arrow_icon");
            // With two items the carousel wraps: right from 2/2 goes to 1/2, and left from 1/2
            // goes back to 2/2.
            Assert.Contains("- item 1/2 (current):\nimage: promo_americano", screen);
            screen = Tap("left_arrow_icon");
            Assert.Contains("- item 2/2 (current):\nimage: promo_pan", screen);

            // The up arrow folds the current item's details, and the chevron unfolds them again.
            screen = Tap("up_arrow_icon");
            Assert.DoesNotContain("promo_pan_detalle", screen);
            screen = Tap("chevron_below_blue");
            Assert.Contains("- item 2/2 (current):\nimage: promo_pan_detalle", screen);
        }

        [Fact]
        public void StoreSearchKeepsPinsMatchingNameOrAddressWithoutCaseOrAccents()
        {
            SignIn();
            var screen = Tap("TIENDAS");
            // All three stores have a pin before any search.
            Assert.Equal(3, Regex.Matches(screen, "^pin: ", RegexOptions.Multiline).Count);
            int search = Number("BUSCAR TU TIENDA");

            Do($"type {search} CONDESA");
            // The filter applies on enter, not while typing.
            screen = Do($"enter {search}");
            Assert.Contains("pin: Dortevel Condesa", screen);
            Assert.DoesNotContain("pin: Dortevel Roma", screen);

            // Lowercase, unaccented "alvaro obregon" matches the address "Av. Álvaro Obregón", so
            // the match ignores case and accents and also checks addresses.
            Do($"type {search} alvaro obregon");
            screen = Do($"enter {search}");
            Assert.Contains("pin: Dortevel Roma | Av. Álvaro Obregón", screen);
            Assert.DoesNotContain("pin: Dortevel Condesa", screen);

            Do($"type {search} xyz");
            screen = Do($"enter {search}");
            Assert.DoesNotContain("pin: ", screen);

            // The close icon clears the search box and brings all three pins back.
            screen = Tap("bt_close_icon");
            Assert.Contains("entry: \"\" (BUSCAR TU TIENDA)", screen);
            Assert.Equal(3, Regex.Matches(screen, "^pin: ", RegexOptions.Multiline).Count);
        }

        [Fact]
        public void MyLevelShowsTheLevelItsProgressAndTheBenefitsPopups()
        {
            SignIn();
            for (int i = 0; i < 3; i++)
                Phone.Server.State.AddPurchase(Demo, "1", "Espresso", 5, askForScore: false);
            var screen = Tap("MI NIVEL");
            Assert.Contains("image: level2_main_image", screen);
            Assert.Contains("9/5", screen);
            Assert.Contains("Te faltan 0 visitas para mantener tu nivel.", screen);

            screen = Tap("VER MIS BENEFICIOS");
            Assert.Contains("-- popup (MiDortevel4BenefitsPopupPage)", screen);
            screen = Tap("CERRAR");
            Assert.DoesNotContain("-- popup", screen);

            // Tapping the next level's image previews it: 9 of its 10 visits, so 1 short.
            screen = Tap("level3_main_image");
            Assert.Contains("9/10", screen);
            Assert.Contains("Te falta 1 visita para subir de nivel.", screen);

            screen = Tap("VER BENEFICIOS MERO MERO");
            Assert.Contains("-- popup (MiDortevelNext1BenefitsPopupPage)", screen);
            screen = Tap("CERRAR");
            Assert.DoesNotContain("-- popup", screen);
        }

        [Fact]
        public void ANewLevelPushShowsTheLevelReachedFromTheVisits()
        {
            SignIn();
            // Six visits before the purchases; four more make 10, exactly level 3's 10.
            Assert.Contains("6/5", Tap("MI NIVEL"));
            for (int i = 0; i < 4; i++)
                Phone.Server.State.AddPurchase(Demo, "2", "Latte", 10, askForScore: false);

            // The new-level push keeps the app on Home and shows the level-change popup over it.
            var screen = Do("push 10 Nuevo nivel | Subiste de nivel");
            Assert.Contains("(HomePage)", screen);
            Assert.Contains("-- popup (LevelChangePopupPage)", screen);
            Assert.Contains("image: incondicinal_next_logo", screen);

            screen = Tap("CERRAR");
            Assert.DoesNotContain("-- popup", screen);

            // MI NIVEL was opened less than five seconds earlier, so without the wait the tab
            // would show the earlier load.
            Thread.Sleep(5000);   // MI NIVEL loads at most once in five seconds
            screen = Tap("MI NIVEL");
            Assert.Contains("image: level3_main_image", screen);
            Assert.Contains("10/10", screen);
            Assert.Contains("Te faltan 0 visitas para mantener tu nivel.", screen);
        }

        [Fact]
        public void MyLevelFallsBackToTheBuiltInLevelsWhenTheServerRefuses()
        {
            SignIn();
            // The account is gone on the server, so its token no longer names a user: /miNivel answers 401.
            Phone.Server.State.DeleteUser(Phone.Server.State.FindUser(Demo));

            // The server refuses the request, so the page falls back to the built-in levels: level
            // 1 and no visit count.
            var screen = Tap("MI NIVEL");
            Assert.Contains("image: level1_main_image", screen);
            Assert.DoesNotContain("/5", screen);

            screen = Tap("level2_main_image");
            Assert.Contains("0/5", screen);
            // The built-in levels carry no visits, so level 2 shows 0 of 5.
            Assert.Contains("Te faltan 5 visitas para subir de nivel.", screen);

            screen = Tap("VER MIS BENEFICIOS");
            Assert.Contains("-- popup (MiDortevel1BenefitsPopupPage)", screen);
        }
    }
}
