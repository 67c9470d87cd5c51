/*
 * Drives the absence pages through a headless session against the middleware server of the
 * StaffAppTests base. Each test logs in as Anna and works through the list, the request form or
 * the sick note, then checks what the pages show and what the server holds for that user in
 * server.State. Absences waits until the list page has loaded its items and formats each as title,
 * right-hand info and subtitle. Create opens a new entry of a chosen kind through the create
 * button and its choice dialog.
 */
using System;
using System.IO;
using System.Linq;
using Headless;
using Plugin.Media;
using StaffApp;
using StaffApp.DataObjects;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: the absence list and detail, the absence request and the sick note, through
    /// 002's pages against the middleware stand-in.
    /// </summary>
    public sealed class AbsenceJobTests : StaffAppTests
    {
        /// <summary>
        /// The message expected after an accepted request.
        /// </summary>
        private const string Created = "Ihr Abwesenheitsantrag wurde zur Genehmigung weitergeleitet.";

        [Fact]
        public void The_absence_list_shows_the_requests_by_start_and_a_request_opens_with_its_history()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Geplante Abwesenheiten");

            // Each entry is "Title InfoToTheRight Subtitle" as built by Absences; there are four,
            // the same count the refusal test expects to stay unchanged.
            Assert.Equal(new[] { "Arztbesuch 2,50 h Status: genehmigt", "Urlaub 10 Tage Status: genehmigt", "Urlaub 5 Tage Status: abgelehnt", "Fortbildung 2 Tage Status: beantragt" }, Absences(app));
            On(app, "tap {0}", "item", "Urlaub | 10 Tage");

            Assert.IsType<AbsenceDetailPage>(app.CurrentPage);
            Assert.NotNull(app.FindText("genehmigt"));
            Assert.Equal(new[] { "Meine Bemerkung: | Sommerurlaub", "Vertretung | Karl Huber", "Infos zur Genehmigung | Genehmigt durch: Karl Huber | am: 01.07.2025 um 10:15 Uhr | Bemerkung: Schönen Urlaub!" },
                app.OnUi(() => app.Screen.Render() != null ? app.Screen.Items.Where(i => i.Kind == "item").Select(i => i.Text).ToArray() : null));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void An_absence_request_with_a_substitute_is_checked_held_and_listed(bool submittedWithTheEnterKey)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Create(app, "Abwesenheitsantrag");
            On(app, "type {0} 2027-03-01", "date");
            // The date item with nth 1 is the end date, as the held record's "to" shows.
            On(app, "type {0} 2027-03-05", "date", nth: 1);
            app.Pick("AbsenceTypePicker", "Arztbesuch");
            // Switching from one type to another leaves Urlaub, held as code UR.
            app.Pick("AbsenceTypePicker", "Urlaub");
            On(app, "type {0} hub", "entry");
            if (submittedWithTheEnterKey)
            {
                // Completing the search entry takes the substitute without tapping a suggestion;
                // the direct UI call bypasses the Host, so WaitIdle waits for the app to settle.
                app.OnUi(() => ((Xamarin.Forms.Entry)app.Screen.Items.First(i => i.Kind == "entry").Element).SendCompleted());
                app.WaitIdle();
            }
            else
            {
                // Either way, the held record must show the substitute as 1/1001.
                app.Tap("Karl Huber / 1 / 1001");
            }
            app.Type("Remark", "Skiurlaub");
            On(app, "tap {0}", "toolbar");

            Assert.Equal(Created, app.WaitForDialog().Message);
            app.Answer("OK");
            // The new request is the last absence held for the user; its remark is in the first
            // history entry's subtitle.
            var held = server.State.User(Anna)["absences"].AsArray().Last();
            Assert.Equal("UR 2027-03-01 2027-03-05 beantragt 1/1001 Skiurlaub",
                $"{held["code"]} {held["from"]} {held["to"]} {held["status"]} {held["substitute"]} {held["history"][0]["subtitle"]}");
            Menu(app, "Geplante Abwesenheiten");
            // From 1 to 5 March 2027, Monday to Friday, gives 5 days.
            Assert.Equal("Urlaub 5 Tage Status: beantragt", Absences(app).Last());
        }

        [Theory]
        [InlineData(null, "2025-12-01", "Wählen Sie eine Abwesenheitsart aus")]
        [InlineData("Arztbesuch", "2025-12-01", "Bitte geben Sie ein Zeitfenster für ihre Abwesenheit ein.")]
        [InlineData("Urlaub", "2025-12-31", "Ihr Resturlaub 2025 reicht nicht aus: beantragt 23 Tage, verfügbar 20 Tage.")]
        public void A_request_without_a_required_field_or_over_the_vacation_left_is_refused(string type, string to, string refusal)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Create(app, "Abwesenheitsantrag");
            On(app, "type {0} 2025-12-01", "date");
            On(app, "type {0} " + to, "date", nth: 1);
            if (type != null)
            {
                app.Pick("AbsenceTypePicker", type);
            }
            On(app, "tap {0}", "toolbar");

            Assert.Equal(refusal, app.WaitForDialog().Message);
            // A refused request adds nothing: the user still has the four absences that were
            // seeded.
            Assert.Equal(4, server.State.User(Anna)["absences"].AsArray().Count);
        }

        [Fact]
        public void A_sick_note_with_a_photo_is_held_with_its_picture_and_names_who_was_informed()
        {
            var photos = Directory.CreateTempSubdirectory("absence-tests-").FullName;
            var photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            // The bytes are written unchanged and later compared with the picture that the server
            // holds.
            File.WriteAllBytes(Path.Combine(photos, "attest.png"), photo);
            CrossMedia.PhotoFolder = photos;
            try
            {
                using var app = Start();
                LogIn(app, Anna, AnnaPassword);
                Create(app, "Krankbuchung");
                // Only the end date is typed; the held "from" shows that the start defaults to
                // today.
                On(app, "type {0} " + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), "date", nth: 1);
                app.Type("InformationEntry", "Grippe");
                app.Tap("Foto/Datei auswählen");
                app.Answer("Foto aufnehmen");
                On(app, "tap {0}", "toolbar");

                var dialog = app.WaitForDialog();
                Assert.Equal(("Krankbuchung wurde erfolgreich gespeichert!", "Folgende Personen wurden informiert:\n   • Karl Huber\n   • Personalabteilung"), (dialog.Title, dialog.Message));
                var note = server.State.User(Anna)["sickNotes"].AsArray().Single();
                Assert.Equal($"{DateTime.Today:yyyy-MM-dd} {DateTime.Today.AddDays(2):yyyy-MM-dd} Grippe attest.png", $"{note["from"]} {note["to"]} {note["info"]} {note["fileName"]}");
                // The picture is held as a data URI with an image/jpg prefix around the unchanged
                // PNG bytes.
                Assert.Equal("data:image/jpg;base64," + Convert.ToBase64String(photo), (string)note["picture"]);
            }
            finally
            {
                // PhotoFolder is static and is reset so that later tests do not read from the
                // deleted folder.
                CrossMedia.PhotoFolder = null;
                Directory.Delete(photos, true);
            }
        }

        private static string[] Absences(AppSession app)
        {
            // The items load after the page appears; without this wait the cast below would read a
            // null source.
            Assert.True(app.WaitUntil(() => (app.CurrentPage as AbsenceListPage)?.StandardListView.ItemsSource != null));
            return app.OnUi(() => ((AbsenceListPage)app.CurrentPage).StandardListView.ItemsSource.Cast<StaffAbsenceItem>().Select(a => $"{a.Title} {a.InfoToTheRight} {a.Subtitle}").ToArray());
        }

        private static void Create(AppSession app, string page)
        {
            app.Tap("CreateButton");
            // The create button opens a choice dialog, and the page's name picks the form.
            app.Answer(page);
        }
    }
}
