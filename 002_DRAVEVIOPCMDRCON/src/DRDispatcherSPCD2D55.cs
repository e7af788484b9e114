/*
 * Sets up a dispatcher for the SPCD2D55 module. The constructor reads the current user's name from
 * the user management tool and sets the module name, the analog channel count and the cycle count.
 * defineChannels runs the base definitions first, then adds two analog current channels and four
 * digital channels to the shared comtrade object.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON
{
    class DRDispatcherSPCD2D55 : DRDispatcherSPCDxD5x
    {
        public DRDispatcherSPCD2D55(IPCMNavigatorStructureObject selectedNso)
            : base(selectedNso)
        {
            IPCMUserManagement um = selectedNso.Kernel.GetToolDescriptorInstance("UMS")
                as IPCMUserManagement;
            // User name 
            this.userName = um.GetUserName();

            // Module name
            moduleName = "SPCD2D55";
            // These assignments run after the base constructor, so they replace any values set
            // there.
            analogChannelCount = 8;
            cycleCount = 30;
        }


        protected override void defineChannels()
        {
            // After the base definitions, this module adds its own channels with numbers 7 to 12:
            // analog channels 7 and 8, then digital channels 9 to 12.
            base.defineChannels();
            //Analog channels
            AnalogChannel channel = new AnalogChannel();

            channel.ChannelID = "I01";
            channel.ChannelNumber = 7;
            channel.Unit = "A";
            
			channel.ChannelMultiplier = 0.0014142;
            comtrade.AddChannel(channel);

            // Each channel gets a new object instead of reusing the previous one, because the
            // earlier instance has already been passed to AddChannel.
            channel = new AnalogChannel();
            channel.ChannelID = "I02";
            channel.ChannelNumber = 8;
            channel.Unit = "A";
			channel.ChannelMultiplier = 0.0014142;
            comtrade.AddChannel(channel);

            //Digital channels
            DigitalChannel channel2 = new DigitalChannel();
            channel2.ChannelID = "dI01>";
            channel2.ChannelNumber = 9;
            comtrade.AddChannel(channel2);

            channel2 = new DigitalChannel();
            channel2.ChannelID = "dI02>";
            channel2.ChannelNumber = 10;
            comtrade.AddChannel(channel2);

            channel2 = new DigitalChannel();
            channel2.ChannelID = "I2f(HV)";
            channel2.ChannelNumber = 11;
            comtrade.AddChannel(channel2);

            channel2 = new DigitalChannel();
            channel2.ChannelID = "I2f(LV)";
            channel2.ChannelNumber = 12;
            comtrade.AddChannel(channel2);
        }
    }
}
