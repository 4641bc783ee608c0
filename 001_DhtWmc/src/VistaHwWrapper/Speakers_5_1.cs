/*
 * Wraps the 5.1 speaker device in the same way: Instance caches the first core in Aodev.AllDevices
 * marked 5.1, and assigning null clears it. Speakers_5_1Stubs keeps ProLogicIIEnabled, Dimension,
 * CenterWidth and PanoramaEnabled in fields so the UI can run without hardware. They start as
 * enabled, Middle, the enum's default value and enabled.
 */
namespace VistaHwWrapper
{
	using CoreAudDefs;

	public class Speakers_5_1 : SpeakersCommon {

		private static Speakers_5_1 instance;

		public Speakers_5_1(IAodevCore dev) : base(dev) {}

		public static Speakers_5_1 Instance
		{
			set { instance = value; }
			get
			{
				// Stays null when AllDevices is null or holds no 5.1 core, so each get searches
				// again.
				if (instance == null)
				{
					if (Aodev.AllDevices != null)
					{
						foreach(IAodevCore core in Aodev.AllDevices)
						{
							if (core.IsSpeakers5_1)
							{
								instance = new Speakers_5_1(core);
								break;
							}
						}
					}
				}
				return instance;
			}
		}
	}

	public class Speakers_5_1Stubs : Speakers_5_1
	{
		EnumFentetiaPLIIxCenterWidth centerWidth;
		EnumFentetiaPLIIxDimension dimension = EnumFentetiaPLIIxDimension.Middle;
		bool panoramaEnabled = true;
		bool proLogicIIEnabled = true;

		public Speakers_5_1Stubs() : base(null) {}

		public override bool ProLogicIIEnabled
		{
			set { proLogicIIEnabled = value; }
			get { return proLogicIIEnabled; }
		}

		public override EnumFentetiaPLIIxDimension Dimension
		{
			set { dimension = value; }
			get { return dimension; }
		}

		public override EnumFentetiaPLIIxCenterWidth CenterWidth
		{
			set { centerWidth = value; }
			get { return centerWidth; }
		}

		public override bool PanoramaEnabled
		{
			set { panoramaEnabled = value; }
			get { return panoramaEnabled; }
		}
	}
    internal class AodDevCollection : System.Collections.Generic.List<Aodev> { }
}
