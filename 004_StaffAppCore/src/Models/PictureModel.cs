/*
 * Plain pair of a picture's name and path.
 */
namespace StaffApp.Core.Models
{
    public class PictureModel
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
