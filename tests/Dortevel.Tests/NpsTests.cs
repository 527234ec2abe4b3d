/*
 * Tests the satisfaction survey as a user with a pending survey sees it: resume opens the start
 * page, and a star score leads to an options or comment page and then a final page. Each answer is
 * checked on the server through Answered. This helper expects exactly one non-pending score for
 * that user, so each test can answer once. Other tests create a new pending survey with
 * State.AddPurchase, either resuming or sending an NPS push to open it.
 */
using Dortevel.Server;
using Xunit;

namespace Dortevel.Tests
{
    /// <summary>The satisfaction survey (NPS): opened on resume or by a push, answered or closed.</summary>
    public class NpsTests : AppTest
    {
        /// <summary>
        /// A different user from the demo one; OpenSurvey expects this user to have a survey
        /// waiting.
        /// </summary>
        private const string Email = "encuesta@dortevel.example";

        private State State => Phone.Server.State;

        /// <summary>
        /// Assert.Single fails when the user has no answered score or more than one, and it returns
        /// the only one.
        /// </summary>
        private NpsScoreRecord Answered() => Assert.Single(State.Scores.Values, s => s.UserId == State.FindUser(Email).Id && !s.Pending);

        /// <summary>The number of the last image button (the page's close button has no text).</summary>
        private int CloseButton() => Phone.Screen.Split('\n').Where(l => l.Contains("] image button:")).Select(l => Number("", l)).Last();

        /// <summary>Signs in as the user with a pending survey and resumes, which opens it.</summary>
        private string OpenSurvey()
        {
            SignIn(Email);
            var screen = Do("resume");
            Assert.Contains("(NpsStartPage)", screen);
            return screen;
        }

        [Fact]
        public void TwoStarsNeedACategoryAndSendTheChosenOptionThenTheFinalPageOpensPromotions()
        {
            OpenSurvey();
            var screen = Do("tap 2");
            Assert.Contains("(StarOptions123Page)", screen);
            Assert.Contains("MAL", screen);

            Assert.Contains("Falta seleccionar una categoria", Tap("ENVIAR"));
            Do("answer Ok");
            // Of these four taps, the server records a single option, id 12.
            Tap("Producto");
            Tap("Sabor");
            Tap("Servicio");
            Tap("Trato del personal");
            Assert.Contains("(NpsFinalPage)", Tap("ENVIAR"));

            var score = Answered();
            Assert.Equal(2, score.Value);
            Assert.Equal(new[] { 12 }, score.Options.Select(o => o.OptionId));

            Assert.Contains("(PromotionsPage)", Tap("VER PROMOCIONES"));
            // Once the score is sent, a resume no longer opens the survey.
            Assert.DoesNotContain("(NpsStartPage)", Do("resume"));
        }

        [Fact]
        public void TheOtherOptionNeedsADescriptionWhichIsSentWithIt()
        {
            OpenSurvey();
            Do("tap 3");
            Tap("Producto");
            Tap("Otro");
            Assert.Contains("Falta la descripción de otro", Tap("ENVIAR"));
            Do("answer Ok");

            Do("type " + Number("editor:") + " La leche estaba cortada");
            Assert.Contains("(NpsFinalPage)", Tap("ENVIAR"));
            var option = Assert.Single(Answered().Options);
            // The option is compared as an (id, description) pair, so the text typed into the
            // editor must reach the server.
            Assert.Equal((23, "La leche estaba cortada"), option);
        }

        [Fact]
        public void FourStarsAskForACommentAndSendItThenTheFinalPageGoesHome()
        {
            OpenSurvey();
            // Four stars open the options page for 4 and 5 stars, which asks for a comment instead
            // of a category.
            var screen = Do("tap 4");
            Assert.Contains("(StarOptions45Page)", screen);
            Assert.Contains("BIEN", screen);

            Assert.Contains("Escribe tu opinión sobre tu experiencia", Tap("ENVIAR"));
            Do("answer Ok");
            Do("type " + Number("editor:") + " Muy buen café");
            screen = Tap("ENVIAR");
            Assert.Contains("(NpsFinalPage)", screen);

            var score = Answered();
            Assert.Equal(4, score.Value);
            Assert.Equal("Muy buen café", score.Comment);

            // On this final page the close button returns Home.
            Assert.Contains("(HomePage)", Do("tap " + CloseButton()));
        }

        [Fact]
        public void ClosingTheSurveySendsTheEmptyAnswerAndNoSurveyIsPendingAfterwards()
        {
            OpenSurvey();
            var screen = Do("tap " + CloseButton());
            Assert.Contains("(HomePage)", screen);

            // Closing without answering still records a score, with value 0.
            Assert.Equal(0, Answered().Value);
            Assert.Contains("(HomePage)", Do("resume"));

            // A new purchase (askForScore left at its default) creates another survey, and the
            // next resume opens it.
            State.AddPurchase(Email, "2", "Latte", 10);
            Assert.Contains("(NpsStartPage)", Do("resume"));
        }

        [Fact]
        public void AnNpsPushOpensTheSurveyOfANewPurchase()
        {
            SignIn("demo@dortevel.example");
            Assert.DoesNotContain("(NpsStartPage)", Do("resume"));

            State.AddPurchase("demo@dortevel.example", "2", "Latte grande", 10);
            // This NPS push has a title and message but no badge field; its alert appears first,
            // and answering it opens the survey.
            var screen = Do("push 20 Encuesta | ¿Cómo te atendimos?");
            Assert.Contains("¿Cómo te atendimos?", screen);
            screen = Do("answer Ok");
            Assert.Contains("(NpsStartPage)", screen);
        }
    }
}
