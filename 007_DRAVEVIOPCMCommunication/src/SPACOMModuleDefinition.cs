/*
 * Holds one SPACOM module's name, description, SPA-BUS address, image and gateway guid as settable
 * properties; IPCMSPACOMCommunication passes these around as arrays through its get and set
 * methods.
 */
using System.Drawing;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;


namespace DRAVEVIO.PCM.Communication
{
	/// <summary>
	/// SPACOMModuleDefinition class
	/// Created    : 2005-11-10
	/// Description: This class holds the definition of a SPACOM module: its name,
	///				 description, SPA-BUS address, image and gateway guid.
	/// </summary>
	public class SPACOMModuleDefinition
	{
		string moduleName;
		string moduleDescription;
		int address;
		Image moduleImage;
		/// <summary>
		/// Gateway identifier kept as a plain string; nothing here checks its format.
		/// </summary>
		string gatewayGuid;

		public string ModuleName
		{
			get
			{
				return moduleName;
			}
			set
			{
				moduleName = value;
			}
		}

		public string ModuleDescription
		{
			get
			{
				return moduleDescription;
			}
			set
			{
				moduleDescription = value;
			}
		}

		public int SPAAddress
		{
			get
			{
				return address;
			}
			set
			{
				address = value;
				// Values above 999 are stored as 999, so setting 1500 reads back 999, while zero
				// and negative values are kept as given.
				if(value>999)
				{
					address = 999;
				}
			}
		}

		public Image ModuleImage
		{
			get
			{
				return moduleImage;
			}
			set
			{
				moduleImage = value;
			}
		}

		public string GatewayGuid
		{
			get
			{
				return gatewayGuid;
			}
			set
			{
				gatewayGuid = value;
			}
		}

		/// <summary>
		/// Leaves every field at its default: null strings and image, address zero.
		/// </summary>
		public SPACOMModuleDefinition()
		{
		}

		public SPACOMModuleDefinition(string name, int addr)
		{
			moduleName = name;
			address = addr;
		}

		public SPACOMModuleDefinition(string name, int addr, string description, Image img)
		{
			moduleName = name;
			address = addr;
			moduleDescription = description;
			moduleImage = img;
		}
	}
}
