namespace CoreAudDefs
{
    using System.ComponentModel;

    /// <summary>
    /// Métodos e propriedades comuns a um ou mais dispositivos de áudio.
    /// </summary>
    public interface IAodevCore
    {
        /// <summary>
        /// Raised when a property value changes. The signature matches
        /// INotifyPropertyChanged.PropertyChanged, but this interface does not inherit
        /// INotifyPropertyChanged. Code that looks for that interface, such as data binding,
        /// therefore finds this event only if the implementing class also declares
        /// INotifyPropertyChanged. Handlers should read PropertyChangedEventArgs.PropertyName to
        /// see which member changed.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        #region Platform

        /// <summary>
        /// Indica se é o dispositivo de saída padrão.
        /// </summary>
        bool IsDefaultRenderDevice { get; }

        /// <summary>
        /// Obtém o tipo de saída do dispositivo (alto-falantes, fones de ouvido, S/PDIF ou HDMI).
        /// </summary>
        EnumAodevType DeviceType { get; }

        /// <summary>
        /// Indica se a memória da plataforma excede os recursos de DSC.
        /// </summary>
        bool PlatformAtLeastFentetiaSoundRoom { get; }

        /// <summary>
        /// Indica se a memória da plataforma excede os recursos de Fentetia TrueHD.
        /// </summary>
        bool PlatformAtLeastFentetiaHomeTheater { get; }

        /// <summary>
        /// Indica se a plataforma suporta Pro Logic II/x.
        /// </summary>
        bool SupportsPl2x { get; }

        /// <summary>
        /// Indica se a plataforma suporta Fentetia Soundspace Expander.
        /// </summary>
        bool SupportsFentetiaSoundSpaceExpander { get; }

        /// <summary>
        /// Indica se a plataforma suporta Fentetia Natural Bass.
        /// </summary>
        bool SupportsFentetiaNaturalBass { get; }

        /// <summary>
        /// Indica se a plataforma suporta Fentetia Headphone.
        /// </summary>
        bool SupportsFentetiaHeadphone { get; }

        /// <summary>
        /// Indica se a plataforma suporta Fentetia Digital Live.
        /// </summary>
        bool SupportsFentetiaDigitalLive { get; }

        /// <summary>
        /// Indica se a plataforma suporta a configuração de largura da imagem central do Pro Logic II/x.
        /// </summary>
        bool SupportsPl2xCenterWidth { get; }

        /// <summary>
        /// Controla o estado do Pro Logic II/x.
        /// </summary>
        bool EnablePl2x { get; set; }

        /// <summary>
        /// Controla o estado do Fentetia Soundspace Expander.
        /// </summary>
        bool EnableFentetiaSoundSpaceExpander { get; set; }

        /// <summary>
        /// Controla o estado do Fentetia Natural Bass.
        /// </summary>
        bool EnableFentetiaNaturalBass { get; set; }

        /// <summary>
        /// Controla o estado do Fentetia Headphone.
        /// </summary>
        bool EnableFentetiaHeadphone { get; set; }

        /// <summary>
        /// Controla o estado do Fentetia Digital Live.
        /// </summary>
        bool EnableFentetiaDigitalLive { get; set; }

        /// <summary>
        /// Controla o valor de aprimoramento dos graves do Natural Bass
        /// </summary>
        EnumNatBassBoost NaturalBassBoost { get; set; }

        /// <summary>
        /// Controla a amplitude frontal do Pro Logic II/x.
        /// </summary>
        EnumFentetiaPLIIxCenterWidth CenterWidth { get; set; }

        /// <summary>
        /// Controla a dimensão do Pro Logic II/x.
        /// </summary>
        EnumFentetiaPLIIxDimension Dimension { get; set; }

        #endregion

        #region Devices

        /// <summary>
        /// Indica se o dispositivo de saída é headphone/fone de ouvido.
        /// </summary>
        bool IsHeadphones { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é SPDIF.
        /// </summary>
        bool IsSpdifOut { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é HDMI.
        /// </summary>
        bool IsHdmiOut { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é 4
        /// </summary>
        bool IsSpeakers4 { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é 5.1.
        /// </summary>
        bool IsSpeakers5_1 { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é 7.1.
        /// </summary>
        bool IsSpeakers7_1 { get; }

        /// <summary>
        /// Indica se o dispositivo de saída é estéreo.
        /// </summary>
        bool IsSpeakersStereo { get; }

        /// <summary>
        /// Obtém o modo de falantes do dispositivo de saída.
        /// </summary>
        EnumAodevSpeakerMode SpeakerMode { get; }

        #endregion

        #region Windows

        /// <summary>
        /// Volume atual do dispositivo de saída.
        /// </summary>
        float Volume { get; set; }

        /// <summary>
        /// Indica se o dispositivo de saída está mudo.
        /// </summary>
        bool Mute { get; set; }

        /// <summary>
        /// Formato atual do dispositivo de saída.
        /// </summary>
        WAVEFORMATEXTENSIBLE_STRUCT Format { get; set; }

        /// <summary>
        /// Tipo do dispositivo de áudio.
        /// </summary>
        EnumEndpointFormFactor FormFactor { get; set; }

        /// <summary>
        /// Descrição atributo PKEY_Device_DeviceDesc
        /// </summary>
        string DeviceDescription { get; set; }

        /// <summary>
        /// Nome amigável do dispositivo de saída.
        /// Atributo PKEY_Device_FriendlyName
        /// </summary>
        string FriendlyName { get; set; }

        /// <summary>
        /// Id do dispositivo de saída.
        /// </summary>
        string Id { get; set; }
        #endregion
    }
}
