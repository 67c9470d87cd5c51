/*
 * Integer ids of the board's captions, button texts and messages. They are plain int constants,
 * not an enum, so they can be passed straight to any method that takes an int text id.
 */
namespace StaffApp
{
    /// <summary>
    /// Text ids of the board's messages, for Language.GetTextById.
    /// </summary>
    public static class MsgId
    {
        /// <summary>
        /// Ok and Error use the same ids as AppText.Texts.OK/Error and Captions.Ok/Error (24 and
        /// 25), so keep all three in step if one changes.
        /// </summary>
        public const int Ok = 24;
        public const int Error = 25;
        public const int Success = 34;
        public const int Cancel = 48;
        public const int EnterPasswordHeader = 90;
        public const int Password = 91;
        public const int Continue = 92;
        public const int Going = 112;
        public const int Arriving = 113;
        public const int Information = 349;
        public const int TimeAttestDoc = 388;
        public const int TravelReportHasBeenUnlocked = 434;
        public const int ExpenseReportHasBeenUnlocked = 435;
        /// <summary>
        /// The ids 445 to 453 run in sequence right after PositionNotFound = 444 in AppText.Texts,
        /// so a new id has to avoid this whole range.
        /// </summary>
        public const int PayslipForNoMonth = 445;
        public const int GotoPayslipHistory = 446;
        public const int ForwardTimeAttestationHeader = 447;
        public const int ForwardTimeAttestationQuestion = 448;
        public const int TimeAttestHasBeenForwarded = 449;
        public const int TimeAttestationCannotBeForwarded = 450;
        public const int TimeAttestationDocumentCannotBeOpened = 451;
        public const int TravelDocumentCannotBeOpened = 452;
        public const int ExpenseReportDocumentCannotBeOpened = 453;
    }
}
