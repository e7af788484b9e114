using System.Drawing;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Communication
{
	/// <summary>
	/// IPCMSPACOMCommunication interface
	/// Created    : 2005-11-10
	/// Description: Defines interface which SPACOM COMMs protocols must implement so that 
	///		         SPACOM plugin can show the correct UI Wizard Pages etc. 
	///				 
	/// Used by    : SPACOM gateway plugin and SPACOM COMM protocol plugins.
	/// </summary>
	public interface IPCMSPACOMCommunication
	{
		/// <summary>
		/// Method is used by SPACOM gateway plugin to get WizardPage instance for configuring SPA-BUS address.
		/// </summary>
		WizardPage GetSPAAddressPage(string protocolName);
		/// <summary>
		/// Method is used by the master plugin configuration NSO custompage to get the SPACOM module definitions.
		/// </summary>
		SPACOMModuleDefinition[] GetSPACOMModuleDefinitions();
		/// <summary>
		/// Method is used to set SPACOM module definition to the master plugin
		/// </summary>
		void SetSPACOMModuleDefinitions(SPACOMModuleDefinition[] definitions);
		/// <summary>
		/// Returns a small image that can be for example be used on the IRF to show it's type
		/// It is recommend that the image is a 24 bit image of size 16x16 pixels.
		/// </summary>
		Image	GetSPACOMImage();
	}
}
