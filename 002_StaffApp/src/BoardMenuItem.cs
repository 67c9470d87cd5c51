/*
 * Holds one menu entry's id, title, picture file and target type, which starts as BoardDetail.
 */
using System.Collections.Generic;
using System;

namespace StaffApp
{
    public class BoardMenuItem
    {
        public List<string> AdditionalFlags = new List<string> ();

        public BoardMenuItem() =>
            TargetType = typeof(BoardDetail);

        public int Id { get; set; }
        public string Title { get; set; }
        public string PictureFile { get; set; }

        public Type TargetType { get; set; }

        public int TitleId { get; set; }

        /// <summary>
        /// True only when the flag list holds an exactly equal string, so an empty list gives
        /// false.
        /// </summary>
        public bool Is(string what) => AdditionalFlags.Contains(what);
    }
}
