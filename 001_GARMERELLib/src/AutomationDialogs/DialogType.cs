namespace GARMEREL.Lib.AutomationDialogs
{
    /// <summary>
    /// Diferents types of dialogs
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// OpenFileDialog
        /// </summary>
        OpenFileDialog,

        /// <summary>
        /// SaveFileDialog
        /// </summary>
        SaveFileDialog ,


        /// <summary>
        /// FolderBrowserDialog
        /// </summary>
        FolderBrowserDialog
    }
}
