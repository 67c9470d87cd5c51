/*
 * Lets the user take a photo or pick one from the gallery, shows it, and stores it in Value as a
 * JPEG data-URI string. A button click either removes the shown photo or opens an action sheet,
 * which leads to AskPermission, then ChoosePhoto, then SetValueAsBase64String. That last step sets
 * Value, and the Value setter redraws the image and the button caption on the main thread.
 * HasChanged records a removal or a completed chooser run, and PictureModel and Matches connect
 * the element to the expense picture model by Name.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Storage;
using Com.Sage.AllaRix.Storage.Handler;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using StaffApp.UIElements;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    class PictureInputElement : InputElement
    {
        /// <summary>
        /// The media file from the last pick; it is null after a clear or after the user cancels
        /// the picker.
        /// </summary>
        private MediaFile chosenPhoto;
        /// <summary>
        /// Set to true after a removal or after the chooser ran with permission granted, even when
        /// the user then cancelled; it is never reset in this class.
        /// </summary>
        public bool HasChanged { get; set; }
        private string valueString;
        public string FileName { get; private set; }

        public override string Value
        {
            get =>valueString;
            set
            {
                valueString = value;

                if (string.IsNullOrEmpty(value))
                {
                    chosenPhoto = null;
                    FileName = "";
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        image.HeightRequest = 0;
                        image.Source = null;
                        button.Text = Language.GetTextById(125, "Foto/Datei auswählen");
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        image.HeightRequest = 200;
                        // The value is expected to begin with the prefix that
                        // SetValueAsBase64String adds, because DeleteImageInfo removes a fixed
                        // number of characters.
                        image.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(DeleteImageInfo(value))));
                        button.Text = Language.GetTextById(127, "Foto/Datei entfernen");
                    });
                }
            }
        } 
        protected string photoStringAfterCompletion;

        protected readonly Xamarin.Forms.Button button;
        protected readonly Xamarin.Forms.Image image;
        protected readonly Xamarin.Forms.Label requiredMarker;

        /// <summary>
        /// The button chooses or removes the photo, the image shows it, and the required marker
        /// stands below.
        /// </summary>
        public PictureInputElement()
        {
            button = new Xamarin.Forms.Button { Text = Language.GetTextById(125, "Foto/Datei auswählen") };
            button.Clicked += OpenChoosePhotoDialog;
            image = new Xamarin.Forms.Image { HeightRequest = 0 };
            requiredMarker = new Xamarin.Forms.Label { Text = Language.GetTextById(11, "Pflichtfeld"), IsVisible = false };
            elementLayout.Children.Add(button);
            elementLayout.Children.Add(image);
            elementLayout.Children.Add(requiredMarker);
        }

        public override string LabelText
        {
            get;
            set;
        }

        /// <summary>
        /// The required state is kept only as the visibility of the marker label.
        /// </summary>
        public override bool Required
        {
            get => requiredMarker.IsVisible;
            set => requiredMarker.IsVisible = value;
        }

        private void OpenChoosePhotoDialog(object sender, EventArgs e)
        {
            // A non-null image source means a photo is shown, so the same button now acts as
            // "remove".
            if (image.Source != null)
            {
                image.Source = null;
                chosenPhoto = null;
                FileName = "";
                image.HeightRequest = 0;
                button.Text = Language.GetTextById(125, "Foto/Datei auswählen");
                // Setting Value to null runs the setter's clearing branch, which also resets the
                // image and button on the main thread.
                Value = null;

                HasChanged = true;
            }
            else
            { 
                ActionSheetConfig choosePhotoDialog = new ActionSheetConfig()
                {
                    UseBottomSheet = true,
                    Title = Language.GetTextById(126, "In NORTAFEN hochladen"),
                    Cancel = new ActionSheetOption(Language.GetTextById(048, "Abbrechen"))
                };
                // The strings "gallery" and "camera" must match the cases in both AskPermission
                // and ChoosePhoto.
                choosePhotoDialog.Add(Language.GetTextById(132, "Aus Gallerie auswählen"), async () => await AskPermission("gallery"));
                choosePhotoDialog.Add(Language.GetTextById(133, "Foto aufnehmen"), async () => await AskPermission("camera"));
                UserDialogs.Instance.ActionSheet(choosePhotoDialog);
            }
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest InputPage and turns off its ShouldRefresh while
        /// the picker is open, then turns it back on after the picker returns, whether or not a
        /// photo was chosen.
        /// </summary>
        private async Task ChoosePhoto(string type)
        {
            Page navigationRoot = null;
            Element parent = Parent;

            while (parent != null)
            {
                if (parent is InputPage)
                {
                    navigationRoot = (InputPage)parent;
                    parent = null;
                }
                else
                {
                    parent = parent.Parent;
                }
            }

            InputPage iPage = navigationRoot as InputPage;

            if (iPage != null)
            {
                iPage.ShouldRefresh = false;
            }

            switch (type)
            {
                case "gallery":

                    // Quality is the logged-on user's CompressionRate, or 100 with no user; the
                    // size limit is the user's MaxImageSize if above 500, else 500, so 1200 gives
                    // 1200 while 300 or no user gives 500.
                    chosenPhoto = await CrossMedia.Current.PickPhotoAsync
                    (
                        new PickMediaOptions()
                        {
                            CompressionQuality = SessionHandling.Instance?.LoggedOnUser != null ? SessionHandling.Instance?.LoggedOnUser.CompressionRate ?? 100 : 100,
                            CustomPhotoSize = 100,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            MaxWidthHeight = SessionHandling.Instance?.LoggedOnUser?.MaxImageSize > 500 ? SessionHandling.Instance.LoggedOnUser.MaxImageSize : 500
                        }
                    );
                break;

                case "camera":
                    chosenPhoto = await CrossMedia.Current.TakePhotoAsync
                    (
                        new StoreCameraMediaOptions()
                        {
                            CompressionQuality = SessionHandling.Instance?.LoggedOnUser != null ? SessionHandling.Instance?.LoggedOnUser.CompressionRate ?? 100 : 100,
                            CustomPhotoSize = 100,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            MaxWidthHeight = SessionHandling.Instance?.LoggedOnUser?.MaxImageSize > 500 ? SessionHandling.Instance.LoggedOnUser.MaxImageSize : 500,
                            SaveToAlbum = false,
                        }
                    );
                    break;
            }

			if (iPage != null)
			{
				iPage.ShouldRefresh = true;
			}

            if (chosenPhoto != null)
            {
                // The file name is the text after the last '/', so a path ending in "/IMG_1.jpg"
                // gives "IMG_1.jpg".
                FileName = chosenPhoto.Path.Substring(chosenPhoto.Path.LastIndexOf('/') + 1);
                button.Text = Language.GetTextById(127, "Foto/Datei entfernen");
                image.HeightRequest = 200;
                image.Source = ImageSource.FromStream(() => chosenPhoto.GetStream());
                // Sets Value, whose setter replaces the stream-based source with one decoded from
                // the stored string.
                SetValueAsBase64String();
            }
		}
        /// <summary>
        /// canChoosePhoto starts as null, becomes true only while every permission is granted, and
        /// stays false once any check fails. For example, if Camera is granted but Storage is
        /// denied and then refused by PermissionManager, the result is false. An unknown type
        /// checks no permissions, leaves null, and does nothing.
        /// </summary>
        private async Task AskPermission(String type)
        {
            Permission[] permissions = new Permission[0];
            switch (type)
            {
                case "camera":
                    permissions = new Permission[] { Permission.Camera , Permission.Storage };
                    break;
                case "gallery":
                    permissions = new Permission[] { Permission.Storage, Permission.Photos };
                    break;
            }

            bool? canChoosePhoto = null;
            foreach (Permission permission in permissions)
            {
                PermissionStatus PermissionStatus = PermissionStatus.Unknown;
                PermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (PermissionStatus == PermissionStatus.Granted && canChoosePhoto != false)
                {
                    canChoosePhoto = true;
                }

                if (PermissionStatus != PermissionStatus.Granted)
                {
                    PermissionStatus = await PermissionManager.CheckPermissions(permission);
                    if (canChoosePhoto.GetValueOrDefault() || canChoosePhoto == null )
                    {
                        canChoosePhoto = PermissionStatus == PermissionStatus.Granted;
                    }
                }
            }

            // The chooser opens only when every listed permission ended up granted.
            if (canChoosePhoto != null && canChoosePhoto == true)
            {
                await ChoosePhoto(type);
                HasChanged = true;
            }
        }

        /// <summary>
        /// Reads the whole photo stream into a buffer of stream.Length bytes on a task and waits
        /// for it, then Base64-encodes it behind the "data:image/jpg;base64," prefix that
        /// DeleteImageInfo later strips.
        /// </summary>
        private void SetValueAsBase64String()
        {
            using (Stream stream = chosenPhoto.GetStream())
            {
                string valueString = "";
                byte[] bytes = new byte[stream.Length];
                Task task = new Task(() =>
                {
                    int i = stream.ReadAsync(bytes, 0, (int)stream.Length).Result;
                    valueString = System.Convert.ToBase64String(bytes);
                });

                task.Start();
                task.Wait();
                StringBuilder sb = new StringBuilder();
                sb.Append("data:image/jpg;base64,");
                sb.Append(valueString);
                Value = sb.ToString();
            }
        }

        private string DeleteImageInfo(string image)
        {
            return image.Substring("data:image/jpg;base64,".Length);
        }

        protected override void UpdateErrorDisplay()
        {
            // The button border shows the error color after a failed check and the normal picture
            // color otherwise.
            button.BorderColor = ErrorAfterCheck ? App.Error : App.PictureOk;

        }

        public Models.Expense.ExpensePictureItemEntryModel PictureModel => new Models.Expense.ExpensePictureItemEntryModel()
        {
            Type = GetType().ToString(),
            Name = Name,
            DefaultValue = DefaultValue,
            Value = Value,
            LabelText = LabelText
        };

        /// <summary>
        /// Elements and models are paired by Name alone.
        /// </summary>
        public bool Matches(Models.Expense.ExpensePictureItemEntryModel model)
		{
			return Name == model.Name;
		}
    }
}
