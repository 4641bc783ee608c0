namespace CoreAudDefs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Kind of output an endpoint is. Headphones and HeadphoneDevice are one value under the names
    /// that the driver families use.
    /// </summary>
    public enum EnumAodevType
    {
        Speakers,
        Headphones,
        HeadphoneDevice = Headphones,
        Spdif,
        Hdmi
    }

    /// <summary>
    /// Speaker layout of an endpoint. Each driver family names the same channel counts its own way,
    /// so the names of one layout share one value. 0 means no speaker layout.
    /// </summary>
    public enum EnumAodevSpeakerMode
    {
        UNKNOWN = 0,
        Headphones,
        Atmos_Headphone = Headphones,
        Stereo,
        StereoSpeakers = Stereo,
        Quad,
        Surround40 = Quad,
        Surround5_1,
        Surround51 = Surround5_1,
        Atmos_5_1_2 = Surround5_1,
        Surround7_1,
        Surround71 = Surround7_1,
        Atmos_7_1_4 = Surround7_1
    }

    /// <summary>
    /// Endpoint form factor, with the values of the Windows EndpointFormFactor enumeration.
    /// </summary>
    public enum EnumEndpointFormFactor
    {
        Speakers = 1,
        EndpointFormFactor_Speakers = Speakers,
        Headphones = 3,
        Spdif = 8,
        Hdmi = 9
    }

    public enum EnumFentetiaPLIIxDimension
    {
        DIMENSION_MINUS_3,
        DIMENSION_MINUS_2,
        DIMENSION_MINUS_1,
        DIMENSION_ZERO,
        DIMENSION_PLUS_1,
        DIMENSION_PLUS_2,
        DIMENSION_PLUS_3
    }

    public enum EnumFentetiaPLIIxCenterWidth
    {
        CWIDTH_0,
        CWIDTH_1,
        CWIDTH_2,
        CWIDTH_3,
        CWIDTH_4,
        CWIDTH_5,
        CWIDTH_6,
        CWIDTH_7
    }

    /// <summary>
    /// Natural Bass boost; the underlying value is the boost in dB.
    /// </summary>
    public enum EnumNatBassBoost
    {
        BOOST_0DB,
        BOOST_1DB,
        BOOST_2DB,
        BOOST_3DB,
        BOOST_4DB,
        BOOST_5DB,
        BOOST_6DB
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEXTENSIBLE_STRUCT
    {
        public WAVEFORMATEX Format;
        public ushort wValidBitsPerSample;
        public uint dwChannelMask;
        public Guid SubFormat;
    }

    /// <summary>
    /// Key of an endpoint property: the property set and the id within it.
    /// </summary>
    public struct PropKey
    {
        public Guid Fmtid;
        public uint Pid;
    }
}
