/*
 * Drives the paid membership from the side menu. An unpaid user reaches the non-member page, its
 * activation popup and the card form on the pay page. A user marked paid on the server reaches the
 * member pages instead. OpenMembership marks the user paid before the menu opens, so the paid
 * state decides which page "Membresía" leads to. FillCard expects the non-member page to be
 * showing. The checks read the screen, the server's State (card, declined charges, cancel flag)
 * and AppMobileSettings.
 */
using Dortevel.Helpers;
using Dortevel.Server;
using Xunit;

namespace Dortevel.Tests
{
    /// <summary>The paid membership: the menu item, activation with a card, and a member's screens.</summary>
    public class MembershipTests : AppTest
    {
        /// <summary>
        /// The server's FindUser and MarkPaid look the user up by this address, so it must be the
        /// one SignIn uses.
        /// </summary>
        private const string Email = "demo@dortevel.example";

        /// <summary>
        /// A property rather than a field, because Phone is only set once a test calls Start.
        /// </summary>
        private State State => Phone.Server.State;

        /// <summary>The number of the last interactive line with the text (a popup's lines come after its page's).</summary>
        private int Last(string text) => Phone.Screen.Split('\n').Where(l => l.Contains(text) && l.StartsWith("[")).Select(l => Number(text, l)).Last();

        /// <summary>Signs in, marks the user paid first when asked, and opens "Membresía" from the menu.</summary>
        private string OpenMembership(int paidMonths = 0)
        {
            SignIn(Email);
            // Marking the user paid here, before the menu opens, makes "Membresía" lead to the
            // member page instead of the non-member page.
            if (paidMonths > 0)
                State.MarkPaid(Email, paidMonths);
            Do("menu");
            return Tap("Membresía");
        }

        /// <summary>From the non-member page: ACTIVAR, accept the terms, ACTIVAR, fill in the card.</summary>
        private void FillCard(string number)
        {
            Tap("ACTIVAR");
            // Ticks the terms box in the popup; without this, ACTIVAR only shows the terms alert.
            Tap("image unselected");
            // The popup's ACTIVAR line comes after the page's own ACTIVAR, so Last picks the
            // popup's button.
            Assert.Contains("(MembershipPayPage)", Do("tap " + Last("button: ACTIVAR")));
            Do("type " + Number("Nombre del titular") + " Daniela Ortega");
            Do("type " + Number("Número de tarjeta") + " " + number);
            Do("type " + Number("(MM)") + " 12");
            // Uses the last two digits of the year three years ahead, so the card's expiry stays
            // in the future whenever the test runs.
            Do("type " + Number("(AA)") + " " + (DateTime.Now.Year + 3) % 100);
            Do("type " + Number("(CVV)") + " 123");
        }

        [Fact]
        public void TheMenuItemFollowsBoton1()
        {
            SignIn(Email);
            Assert.Contains("Membresía", Do("menu"));
            Do("back");

            // Hiding the BOTON1 entry of the app config on the server removes the menu item once a
            // resume has read the config again.
            State.Seed.AppConfig.Single(c => c.Codigo == "BOTON1").Mostrar = false;
            Do("resume");
            Assert.DoesNotContain("Membresía", Do("menu"));
        }

        [Fact]
        public void PayingNeedsTheTermsWhoseLinkReturnsToThePopup()
        {
            OpenMembership();
            Assert.Contains("(MembershipNoActivePage)", Phone.Screen);
            Assert.Contains("(MembershipActivatePopupPage)", Tap("ACTIVAR"));

            // Pressing the popup's ACTIVAR before the terms box is ticked shows the terms alert.
            Assert.Contains("Debes aceptar los términos y condiciones", Do("tap " + Last("button: ACTIVAR")));
            Do("answer Ok");

            Assert.Contains("(MembershipTermsAndConditionsPage)", Tap("link: TÉRMINOS Y CONDICIONES"));
            // Back from the terms page returns to the popup, not to the non-member page behind it.
            Assert.Contains("(MembershipActivatePopupPage)", Tap("backicon"));
        }

        [Fact]
        public void ACardFailingTheLuhnCheckIsNotValidatedAndAValidOneIsDeclinedForANonMember()
        {
            OpenMembership();
            // This card fails the Luhn check. The eight doubled digits add to 22 (seven 1s doubled
            // to 2, and the leading 4 doubled to 8). The undoubled ones add to 9, so the total of
            // 31 is not a multiple of 10. With a final 1 instead the total is 30, so the number in
            // the next step passes.
            FillCard("4111111111111112");
            Assert.Contains("No se pudo validar tu tarjeta", Tap("ACEPTAR"));
            Do("answer Ok");
            // The card was refused in the app, so no charge reached the server.
            Assert.Empty(State.FindUser(Email).DeclinedCharges);

            Do("type " + Number("Número de tarjeta") + " 4111111111111111");
            var screen = Tap("ACEPTAR");
            Assert.Contains("La tarjeta fue declinada por el banco", screen);
            Assert.Contains("(MembershipPayPage)", screen);
            // A valid card is charged and declined for an unpaid user; the attempt is recorded,
            // and neither side marks the user paid.
            Assert.NotEmpty(State.FindUser(Email).DeclinedCharges);
            Assert.False(State.FindUser(Email).Paid);
            Assert.False(AppMobileSettings.IsUserMembershipActive);
        }

        [Fact]
        public void AMarkedPaidUserActivatesWithACardAndSeesTheMembershipPage()
        {
            OpenMembership();
            // The user is marked paid after the non-member page has opened, so the same form now
            // ends in an active membership.
            State.MarkPaid(Email, 1);
            FillCard("4111111111111111");
            Assert.Contains("¡Tu membresía está activa!", Tap("ACEPTAR"));
            Assert.Contains("(MembershipPage)", Do("answer Ok"));
            Assert.True(AppMobileSettings.IsUserMembershipActive);

            var screen = Tap("MÉTODO DE PAGO");
            // The payment method shows the card brand's image and only the last four digits.
            Assert.Contains("image visa | **** **** **** 1111", screen);
        }

        [Fact]
        public void AThreeDSecureReturnWithoutARedirectedChargeRequestsNoSubscription()
        {
            OpenMembership();
            FillCard("4111111111111111");
            // Opens the 3-D Secure return link with id tr0001 before any card was sent, which
            // gives the bank-verification error.
            Assert.Contains("No se pudo verificar el pago con tu banco", Do("link dortevelrico://3dsecurecallback?id=tr0001"));
            Do("answer Ok");
            Tap("ACEPTAR");
            Do("answer Ok");

            // Even once the user is paid and a card has been sent and declined, the same return
            // link still fails.
            State.MarkPaid(Email, 1);
            Assert.Contains("No se pudo verificar el pago con tu banco", Do("link dortevelrico://3dsecurecallback?id=tr0001"));
            // No card is stored for the user.
            Assert.Null(State.FindUser(Email).Card);
        }

        [Fact]
        public void AMemberSeesTheirMembershipAndTheGifts()
        {
            var screen = OpenMembership(3);
            Assert.Contains("(MembershipPage)", screen);
            // Three months were marked paid before the menu opened, so the member page shows that
            // count and a next charge line.
            Assert.Contains("Meses de membresía: 3", screen);
            Assert.Contains("Próximo cobro membresía: ", screen);

            screen = Tap("REGALOS");
            Assert.Contains("(MembershipGiftsPopupPage)", screen);
            Assert.Contains("12 MESES:", screen);
        }

        [Fact]
        public void TheNextGiftIsCountedToTheNextThreeMonthsFromTheStart()
        {
            Assert.Contains("Tu próximo regalo en 59 días", OpenMembership(1));
        }

        [Fact]
        public void AMemberChangesTheCardWhichThePaymentMethodShowsWithAHiddenNumber()
        {
            OpenMembership(1);
            var screen = Tap("MÉTODO DE PAGO");
            Assert.Contains("(MembershipMetodoDePagoPage)", screen);
            Assert.Contains("Próximo cobro membresia:", screen);

            Assert.Contains("(MembershipEditMetodoPage)", Do("tap 7"));
            Assert.Contains("(MembershipPayPage)", Tap("Actualizar método de pago"));
            Do("type " + Number("Nombre del titular") + " Daniela Ortega");
            Do("type " + Number("Número de tarjeta") + " 5555555555554444");
            Do("type " + Number("(MM)") + " 11");
            Do("type " + Number("(AA)") + " " + (DateTime.Now.Year + 2) % 100);
            Do("type " + Number("(CVV)") + " 321");
            Assert.Contains("Tu método de pago fue actualizado", Tap("ACEPTAR"));

            screen = Do("answer Ok");
            Assert.Contains("(MembershipEditMetodoPage)", screen);
            Assert.Contains("MASTERCARD", screen);
            // The new card shows masked to its last four digits with its brand; the server keeps
            // the number, which ends in 4444.
            Assert.Contains("**** **** **** 4444", screen);
            Assert.DoesNotContain("5555", screen);
            Assert.Contains("**** **** **** 4444", Do("back"));
            Assert.EndsWith("4444", State.FindUser(Email).Card.CardNumber);
        }

        [Fact]
        public void CancelingKeepsTheMembershipToThePeriodEndAndHidesTheCancelButton()
        {
            OpenMembership(1);
            Assert.Contains("(MembershipCancelPopupPage)", Tap("CANCELAR MEMBRESÍA"));
            // The popup's confirm button has the same text as the page's cancel button and comes
            // after it, so Last taps the popup's.
            Assert.Contains("Tu membresía fue cancelada. Seguirá activa hasta el", Do("tap " + Last("CANCELAR MEMBRESÍA")));

            var screen = Do("answer Ok");
            Assert.Contains("Membresía cancelada, activa hasta el", screen);
            // After cancelling, the page replaces the cancel button with an end-date line, and the
            // membership stays active until then.
            Assert.DoesNotContain("CANCELAR MEMBRESÍA", screen);
            Assert.True(State.FindUser(Email).CancelRequested);
            Assert.True(AppMobileSettings.IsUserMembershipActive);
            Assert.True(AppMobileSettings.IsUserMembershipCanceled);
        }
    }
}
