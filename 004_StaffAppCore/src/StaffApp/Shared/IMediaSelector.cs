/*
 * Picks photos or videos as MediaFile lists, with a multi-select flag and a maximum count, raising
 * one event per picked file and one on completion; it also has a Clean call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace StaffApp.Shared
{
    public interface IMediaSelector
    {
        bool MultiSelect { get; set; }

        int MaxMedia { get; set; }

        event EventHandler<MediaFile> OnMediaPicked;
        event EventHandler<IList<MediaFile>> OnMediaPickedCompleted;

        Task<IList<MediaFile>> PickPhotosAsync();
        Task<IList<MediaFile>> PickVideosAsync();

        void Clean();
    }
}
