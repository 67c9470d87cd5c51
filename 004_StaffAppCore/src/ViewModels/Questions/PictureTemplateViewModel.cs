/*
 * Backs a picture question where the user picks photos from the gallery or takes one with the
 * camera. Each picture is kept in the Pictures collection as a PictureModel with a generated name
 * and a file path. OnInitializing must run before ChoosePicture, because it initializes
 * CrossMedia, builds the action-sheet options and restores earlier pictures from the registration
 * value. That value is a semicolon-separated list of paths, the same format GetValue produces, so
 * a saved answer reloads into the same list. RemovePicture deletes a picture by its generated
 * name, and GenerateName keeps those names apart with a running counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Extensions;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Serilog;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions
{
    public class PictureTemplateViewModel : QuestionViewModel
    {
        private string[] options;
        private string selectedOption;
        private int _index;
        /// <summary>
        /// These localization keys are used both to build the action-sheet entries and to recognize
        /// which entry came back, so both places depend on the same key.
        /// </summary>
        private string galleryKey = "FromGallery_Text";
        private string cameraKey = "TakePicture_Text";

        /// <summary>
        /// Source of a previously saved answer; a null registration simply means no pictures are
        /// restored.
        /// </summary>
        private readonly FeedbackItemRegistration _feedbackRegistration;
        private readonly Shared.IMediaSelector _mediaSelector;

        private ICommand commandChoosePicture;
        private ICommand commandRemovePicture;
        private ObservableCollection<PictureModel> pictures;

        public PictureTemplateViewModel(FeedbackItem feedbackItem, FeedbackItemRegistration feedbackRegistration)
            : base(feedbackItem)
        {
            ChoosePictureCommand = new Command(ChoosePicture);
            RemovePictureCommand = new Command(RemovePicture);
            // Starts with an empty collection so bindings and GetValue have a list before
            // OnInitializing replaces it.
            Pictures = new ObservableCollection<PictureModel>();

            _feedbackRegistration = feedbackRegistration;

            _mediaSelector = UnityConfig.Container.Resolve<Shared.IMediaSelector>();
            // Multi-select lets one gallery pick return several photos, and FromGallery adds each
            // of them as its own picture.
            _mediaSelector.MultiSelect = true;
        }

        public override string GetValue()
        {
            // Joins the paths with ';'. For example, pictures at a.jpg and b.jpg give
            // "a.jpg;b.jpg", and no pictures give an empty string; FillImageSources splits on the
            // same separator.
            return string.Join(";", Pictures.Select(a => a.Path));
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();

            // Initialized here, before FromGallery or FromCamera read its capability flags or take
            // a photo.
            await CrossMedia.Current.Initialize();

            // The gallery entry comes first in the sheet and the camera entry second.
            options = new[] { Localizations[galleryKey], Localizations[cameraKey] };

            // Assigns a new collection, so the Pictures setter raises a change notification for
            // bindings.
            Pictures = FillImageSources().Where(x => x.Path != null).ToObservableCollection();
        }

        private IEnumerable<PictureModel> FillImageSources()
        {
            // A null registration, a null value or a whitespace-only value all mean there are no
            // saved pictures.
            if (string.IsNullOrWhiteSpace(_feedbackRegistration?.Value))
            {
                return Enumerable.Empty<PictureModel>();
            }

            // Names are not stored in the value, so each saved path gets a fresh generated name.
            // For example, "x.jpg;y.jpg" yields two pictures whose names end in consecutive
            // counter values.
            var result = _feedbackRegistration.Value.Split(';').Select(a => new PictureModel
            {
                Name = GenerateName(),
                Path = a,
            });
            return result;
        }

        public ICommand ChoosePictureCommand
        {
            get => commandChoosePicture;
            set
            {
                if (Equals(commandChoosePicture, value))
                {
                    return;
                }
                commandChoosePicture = value;
                OnPropertyChanged(nameof(ChoosePictureCommand));
            }
        }

        public ICommand RemovePictureCommand
        {
            get => commandRemovePicture;
            set
            {
                if (Equals(commandRemovePicture, value))
                {
                    return;
                }
                commandRemovePicture = value;
                OnPropertyChanged(nameof(RemovePictureCommand));
            }
        }

        public ObservableCollection<PictureModel> Pictures
        {
            get => pictures;
            private set
            {
                // Compares by reference: setting the same collection instance raises no
                // notification, while a new instance always does.
                if (Equals(pictures, value))
                {
                    return;
                }
                pictures = value;
                OnPropertyChanged(nameof(Pictures));
            }
        }

        private ImageSource ConstructImage(string base64stream)
        {
            if (string.IsNullOrWhiteSpace(base64stream))
            {
                return null;
            }

            try
            {
                var imageAsBytes = Convert.FromBase64String(base64stream);
                return ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error while trying to read back from base64 encoded image");
                Crashes.TrackError(e);
            }

            return null;
        }

        private async void ChoosePicture()
        {
            // Returns the text of the tapped button. Cancelling or dismissing gives a value that
            // matches neither option, so nothing further happens.
            selectedOption = await DisplayActionSheet(Localizations["ChooseOption_Text"], Localizations["Cancel_Text"], null, options);

            if (selectedOption == Localizations[galleryKey])
            {
                await FromGallery();
            }
            else if (selectedOption == Localizations[cameraKey])
            {
                await FromCamera();
            }
        }

        private async void RemovePicture(object pictureName)
        {
            try
            {
                // The command parameter is the picture's Name. A non-string argument makes the
                // cast throw, which the catch below handles. Only the first matching picture is
                // removed.
                var item = Pictures.FirstOrDefault(x => x.Name == (string)pictureName);

                if (item != null)
                {
                    Pictures.Remove(item);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "RemovePicture");
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        /// <summary>
        /// Names only need to be unique within this view model: the counter makes two pictures
        /// taken in the same second differ, e.g. "05-03-24 9-07-12" followed by 0 then 1.
        /// </summary>
        private string GenerateName()
        {
            // The counter is never reset, so it keeps rising across restored, gallery and camera
            // pictures for the life of this view model.
            return $"{DateTime.Now:dd-MM-yy H-mm-ss}{this._index++}.jpg";
        }

        private async Task FromGallery()
        {
            // Shows an error and stops when the platform cannot pick photos.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert(Localizations["Error_Text"], Localizations["GalleryNotAvailable_Text"], Localizations["OK_Text"], "");
                return;
            }
            try
            {
                var photoMediaList = await _mediaSelector.PickPhotosAsync();

                // A null or empty list is treated as a cancelled pick and leaves Pictures
                // unchanged.
                if (photoMediaList is null || photoMediaList.Count == 0)
                {
                    return;
                }

                foreach (var mediaFile in photoMediaList)
                {
                    // Items are added to the existing collection, so bindings see
                    // collection-change events rather than a new Pictures instance.
                    Pictures.Add(new PictureModel
                    {
                        Name = GenerateName(),
                        Path = mediaFile.Path,
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Picturetemplate select photo from galery failed");
                Crashes.TrackError(e);
                await DisplayAlert(Localizations["Error_Text"], Localizations["ErrorSelectingPicture_Text"], Localizations["OK_Text"], "");
            }
        }

        private async Task FromCamera()
        {
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert(Localizations["Error_Text"], Localizations["CameraNotAvailable_Text"], Localizations["OK_Text"], "");
                return;
            }

            // The name is created before the capture so the same value names the stored file and
            // the PictureModel built in HandleFile.
            var name = GenerateName();
            try
            {
                // CompressionQuality 70 is on the 0–100 scale. PhotoSize.MaxWidthHeight with
                // MaxWidthHeight 1000 scales the photo so its longer side is at most 1000 pixels.
                var mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "ButtonsForCleaners",
                    Name = name,
                    CompressionQuality = 70,
                    MaxWidthHeight = 1000,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                });

                // A null result means the camera was closed without taking a photo.
                if (mediaFile != null)
                {
                    HandleFile(mediaFile, name);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Picturetemplate take photo with camera failed");
                Crashes.TrackError(e);
                await DisplayAlert(Localizations["Error_Text"], Localizations["ErrorTakingPicture_Text"], Localizations["OK_Text"], "");
            }
        }

        private void HandleFile(MediaFile mediaFile, string name)
        {
            if (mediaFile == null)
            {
                return;
            }

            // Builds a copy of the current pictures plus the new one instead of adding to the
            // existing collection.
            var list = new ObservableCollection<PictureModel>(Pictures)
            {
                new PictureModel
                {
                    Name = name,
                    Path = mediaFile.Path
                }
            };

            // The assignment is posted to the main thread. Because the list is a new instance, the
            // setter always raises the Pictures change notification there.
            Device.BeginInvokeOnMainThread(() => Pictures = list);
        }
    }
}
