namespace PhotometryExport
{
    /// <summary>
    /// The export format chosen in PhotometricFolderBrowser: IES, LDT, or each file in its own format.
    /// </summary>
    public enum PhotometryType
    {
        Ies,
        Ldt,
        AutoSelect
    }
}
