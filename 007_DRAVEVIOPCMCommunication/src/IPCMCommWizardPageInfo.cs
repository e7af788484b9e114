/*
 * Lets an implementer expose its PCMCommWizardPageInfo through a read-only property.
 */
namespace DRAVEVIO.PCM.Communication
{
	public interface IPCMCommWizardPageInfo
	{
		PCMCommWizardPageInfo WizardPageInfo {get;}
	}
}
