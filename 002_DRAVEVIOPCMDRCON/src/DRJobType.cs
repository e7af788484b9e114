namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// Kinds of jobs the recorder accepts.
    /// </summary>
    enum DRJobType
    {
        ManualTrig,
        ClearLeds,
        DeleteRecordings, // Radera alla inspelningar
        DeleteRecordingsNext,
        UploadRecordings,   // Läs upp alla inspelningar
        UploadRecordingNext
    }
}
