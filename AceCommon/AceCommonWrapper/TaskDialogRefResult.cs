namespace AceCommonWrapper
{
    /// <summary>The results of the product's task dialogs, by the buttons' dialog ids.</summary>
    public enum TaskDialogRefResult
    {
        IDOK = 1,
        IDCANCEL = 2,
        IDYES = 6,
        IDNO = 7
    }
}
