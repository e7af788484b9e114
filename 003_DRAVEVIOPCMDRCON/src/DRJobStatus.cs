namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// Defines the type of status of the job that has been executed.
    /// </summary>
    public enum DRJobStatus
    {
        /// <summary>
        /// Implies job has successfully completed.
        /// </summary>
        Completed = 0,
        /// <summary>
        /// Implies an generic unsuccessfull operation occurred.
        /// </summary>
        Failed = 1 ,
        /// <summary>
        /// Implies the job failed due to an unsupported.
        /// </summary>
        FailedUnsupportedVersion,
        /// <summary>
        /// There was not enough memory in the ring buffer.
        /// </summary>
        FailedRecordingMemoryFull,
        /// <summary>
        /// The disturbance recorder failed to trigger.
        /// </summary>
        RecorderNotTriggered,
        /// <summary>
        /// User voided
        /// </summary>
        AbortedbyUser
    }
}
