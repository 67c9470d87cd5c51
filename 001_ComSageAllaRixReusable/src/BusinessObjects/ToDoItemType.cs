namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    /// <summary>
    /// The member names double as backend type strings, so renaming one changes the text it maps
    /// to.
    /// </summary>
    public enum ToDoItemType
    {
        /// <summary>
        /// E_REISEBELEG from backend.
        /// </summary>
        Reisebeleg,
        
        /// <summary>
        /// DOC-Document of a travel proposal created via employee app (Reiseantrag).
        /// </summary>
        Reisebeleg_a,
        
        /// <summary>
        /// Value of type for an ToDoItem with type resulting in time attestation themeAttest()
        /// being called.
        /// </summary>
        ZNGEN,
        
        /// <summary>
        /// Value of type for an ToDoItem with type resulting in absence request themeAbsenceRequest()
        /// being called.
        /// </summary>
        abwantrag,
        
        /// <summary>
        /// E_SPESENBELEG result of backend call of dp.spesenwelt.getDocumentsFilter.p in productive env.
        /// </summary>
        Spesenbeleg,
        
        /// <summary>
        /// Value of type for an ToDoItem with type resulting in time correction presetTypeApprove()
        /// being called.
        /// </summary>
        Ausreisser,
        
        /// <summary>
        /// Value of type for an ToDoItem with type resulting in time correction presetTypeTimeCorrection()
        /// being called.
        /// </summary>
        ZKA1
    }
}
