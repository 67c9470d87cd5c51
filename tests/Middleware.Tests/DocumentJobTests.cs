/*
 * Logs in through 002's pages against the middleware server and follows payslips, certificates,
 * recruiting, and the rating and whistleblowing links. PDF content is checked with PdfText, and
 * share or browser calls with Said. PdfText pulls the hex-encoded strings out of the document the
 * viewer holds, and Said captures console output for the span of one action.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Telerik.XamarinForms.PdfViewer;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: payslips, certificates, employee recruit, rate company and whistleblowing,
    /// through 002's pages against the middleware stand-in.
    /// </summary>
    public sealed class DocumentJobTests : StaffAppTests
    {
        /// <summary>
        /// The dashboard's payslip asks for a password. With the login password the PDF shows; any
        /// other password gets the refusal message, and the viewer page never opens.
        /// </summary>
        [Theory]
        [InlineData(AnnaPassword, null)]
        [InlineData("Sommer2024!", DocumentRoutes.WrongPassword)]
        public void The_current_payslip_on_the_dashboard_opens_with_the_login_password_only(string password, string refusal)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("Aktueller Nettozettel | 05/2025");
            Assert.Equal(" Passworteingabe", app.WaitForDialog().Message);
            app.Answer(password);
            if (refusal == null)
            {
                Assert.Contains("Auszahlungsbetrag", PdfText(app));
            }
            else
            {
                Assert.Equal(refusal, app.WaitForDialog().Message);
                Assert.IsNotType<InternalViewerPage>(app.CurrentPage);
            }
        }

        [Fact]
        public void The_payslip_menu_lists_the_monthly_and_annual_payslips_and_shares_an_opened_one()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Nettozettel");
            Assert.NotNull(app.FindText("Nettozettel 04/2025 | 28.04.2025"));
            app.Tap("Nettozettel 05/2025 | 28.05.2025");
            app.Answer(AnnaPassword);
            Assert.Contains("Auszahlungsbetrag: 2.618,13 EUR", PdfText(app));
            app.Back();

            app.Tap("Meine Jahresnettozettel");
            app.Tap("Jahreslohnzettel 2024 | Wurde bereits an das Finanzamt übermittelt");
            app.Answer(AnnaPassword);
            Assert.Contains("Bruttoarbeitslohn: 45.600,00 EUR", PdfText(app));
            // Said captures what the share call writes during the tap; only the start of that text
            // is fixed, since the file path follows it.
            Assert.StartsWith("[Share] would share \"Nettozettel\": file ", Said(() => app.Tap("Share")));
        }

        [Fact]
        public void The_certificate_tab_beside_the_refunds_lists_the_A1_certificates_and_opens_one()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Reisen/Spesenbelege");
            app.Tap("Bescheinigungen");
            Assert.NotNull(app.FindText("A1 Meldung - 19.05.2025"));
            app.Tap("A1 Meldung - 10.03.2025");
            Assert.Contains("Entsendung nach Wien, Österreich", PdfText(app));
        }

        [Fact]
        public void Employee_recruit_lists_the_job_ads_and_shares_the_users_referral_links()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Mitarbeiter werben");
            Assert.NotNull(app.FindText("Sachbearbeiter Lohn (m/w/d) | Keine Prämie | Erstellt am 20.05.2025"));
            // The index's share button shares the user's general referral link, while a job's
            // detail shares the link for that job.
            Assert.EndsWith(": https://jobs.example.com/?ref=1042", Said(() => app.Tap("IndexPageShareButton")).Trim());

            app.Tap("Softwareentwickler (m/w/d) | 1500€ | Erstellt am 02.05.2025");
            Assert.NotNull(app.FindText("https://jobs.example.com/311?ref=1042-311"));
            Assert.EndsWith(": https://jobs.example.com/311?ref=1042-311", Said(() => app.Tap("Share")).Trim());
        }

        [Theory]
        [InlineData("Arbeitgeber bewerten", "https://rating.example.com/company")]
        [InlineData("Whistleblowing", "https://report.example.com/")]
        public void Rate_company_and_whistleblowing_open_the_users_address_in_the_browser(string entry, string address)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            // Menu runs inside Said, so the browser call made by the menu entry is captured.
            Assert.Equal($"[Browser] would open {address} (External)", Said(() => Menu(app, entry)).Trim());
        }

        /// <summary>
        /// The texts of the PDF the viewer shows (the stand-in's PDFs hold them as hex strings).
        /// </summary>
        internal static string PdfText(Headless.AppSession app)
        {
            // The test waits for the viewer page, then reads its bytes as Latin-1. That maps each
            // byte to one char, so the header check and the hex search see the raw file.
            Assert.True(app.WaitUntil(() => app.CurrentPage is InternalViewerPage));
            var pdf = Encoding.Latin1.GetString(app.Find<RadPdfViewer>("pdfViewer").Document);
            Assert.StartsWith("%PDF-", pdf);
            // Each <…> group of uppercase hex is decoded back to Latin-1 text, and the results are
            // joined by newlines: <4869> gives "Hi". An empty <> adds an empty line, and lowercase
            // hex is not matched.
            return string.Join("\n", Regex.Matches(pdf, "<([0-9A-F]*)>").Select(m => Encoding.Latin1.GetString(Convert.FromHexString(m.Groups[1].Value))));
        }

        /// <summary>
        /// What the stand-ins of the phone's share sheet and browser say while the action runs.
        /// </summary>
        internal static string Said(Action action)
        {
            // Console.Out is swapped for a StringWriter and restored in finally, so a throwing
            // action does not leave later output captured; the result holds everything written in
            // between.
            var console = Console.Out;
            var said = new StringWriter();
            Console.SetOut(said);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return said.ToString();
        }
    }
}
