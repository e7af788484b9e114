namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// Defines the types of data files that are available.
    /// ASCII files are text data, while binary files are just that.
    /// </summary>
    public enum DataFileType { BinaryFile, ASCIIFile, Unknown };
}
