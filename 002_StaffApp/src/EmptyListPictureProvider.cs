/*
 * Picks one of five empty-list image file names at random, sharing one static Random so that
 * repeated calls within a run vary.
 */
using System;

namespace StaffApp
{
    internal class EmptyListPictureProvider
    {
        private static readonly Random random = new Random();
        private static readonly string[] images = new[]
        {
            "empty.png",
            "empty2.png",
            "empty3.png",
            "empty4.png",
            "empty5.png"
        };

        public static string GetPicture() => images[random.Next(images.Length)];
    }
}
