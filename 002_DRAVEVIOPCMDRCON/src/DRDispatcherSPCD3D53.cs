/*
 * Sets up a dispatcher for the SPCD3D53 module. The constructor reads the user name from the user
 * management tool and sets the module name, six analog channels and the cycle count.
 * defineChannels runs the base definitions and then adds four digital channels, numbered 9 to 12,
 * with no analog channels of its own.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON
{
    class DRDispatcherSPCD3D53 : DRDispatcherSPCDxD5x
    {
        public DRDispatcherSPCD3D53(IPCMNavigatorStructureObject selectedNso)
            : base(selectedNso)
        {
            IPCMUserManagement um = selectedNso.Kernel.GetToolDescriptorInstance("UMS")
                as IPCMUserManagement;
            // User name
            this.userName = um.GetUserName();

            // Module name
            moduleName = "SPCD3D53";
            analogChannelCount = 6;
            cycleCount = 38;
        }

        protected override void defineChannels()
        {
            base.defineChannels();
            // Each channel gets a new object because the previous instance has already been passed
            // to AddChannel.
            DigitalChannel channel = new DigitalChannel();
            channel.ChannelID = "3d>";
            channel.ChannelNumber = 9;
            comtrade.AddChannel(channel);

            channel = new DigitalChannel();
            channel.ChannelID = "3d>>";
            channel.ChannelNumber = 10;
            comtrade.AddChannel(channel);

            channel = new DigitalChannel();
            channel.ChannelID = "I2f";
            channel.ChannelNumber = 11;
            comtrade.AddChannel(channel);

            channel = new DigitalChannel();
            channel.ChannelID = "I5f";
            channel.ChannelNumber = 12;
            comtrade.AddChannel(channel);
        }
    }
}
