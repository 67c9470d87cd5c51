/*
 * Display data for one question and answer, with a flag and image sources for answers that are
 * images.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Models
{
    public class SignatureOverviewQuestionDisplayModel
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public bool IsImage { get; set; }
        public List<string> ImageSources { get; set; }
    }
}
