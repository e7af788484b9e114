/*
 * Two callback signatures, each taking a DRJobStatus and returning nothing.
 */
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.DRCON
{
    public delegate void PCMDRJobReadyEvent(DRJobStatus status);

    public delegate void PCMDRJobStatusEvent(DRJobStatus status);
}
