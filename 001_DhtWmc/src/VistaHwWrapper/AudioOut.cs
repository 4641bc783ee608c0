/*
 * Wraps the stereo output device: Instance picks the first core in Aodev.AllDevices marked stereo,
 * caches it, and searches again after being set to null. The Fentetia virtual-speaker switch
 * passes straight to that core. AudioOutStubs keeps the switch in a field, starting true, for use
 * without hardware.
 */
namespace VistaHwWrapper
{
	using CoreAudDefs;

	public class AudioOut : Aodev
	{
		private static AudioOut instance;
		public AudioOut(IAodevCore dev) : base(dev) {}

		public virtual bool EnableFentetiaVirtualSpeakers {
			get { return base.DeviceCore.EnableFentetiaTech; }
			set { base.DeviceCore.EnableFentetiaTech = value; }
		}

		public static AudioOut Instance {
			set {instance = value;}
			get {
				if (instance == null) {
					if (Aodev.AllDevices != null) {
						foreach(IAodevCore core in Aodev.AllDevices) {
							if (core.IsSpeakersStereo) {
								instance = new AudioOut(core);
								break;
							}
						}
					}
				}
				return instance;
			}
		}
	}

	public class AudioOutStubs : AudioOut
	{
		bool enableFentetiaVirtualSpeakers = true;

		public AudioOutStubs() : base(null) {}

		public override bool EnableFentetiaVirtualSpeakers
		{
			set { enableFentetiaVirtualSpeakers = value; }
			get { return enableFentetiaVirtualSpeakers; }
		}
	}
}
