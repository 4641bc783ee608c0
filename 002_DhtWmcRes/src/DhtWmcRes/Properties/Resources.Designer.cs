namespace DhtWmcRes.Properties {
    /// <summary>
    ///   Строго типизированный класс ресурса для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем снова запустите ResGen.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DhtWmcRes.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string infoBack {
            get {
                return ResourceManager.GetString("infoBack", resourceCulture);
            }
        }
        
        public static string infoIndex0_UsingDcc {
            get {
                return ResourceManager.GetString("infoIndex0_UsingDcc", resourceCulture);
            }
        }
        
        public static string infoIndex1_HP {
            get {
                return ResourceManager.GetString("infoIndex1_HP", resourceCulture);
            }
        }
        
        public static string infoIndex2_Stereo {
            get {
                return ResourceManager.GetString("infoIndex2_Stereo", resourceCulture);
            }
        }
        
        public static string infoIndex3_5_1 {
            get {
                return ResourceManager.GetString("infoIndex3_5_1", resourceCulture);
            }
        }
        
        public static string infoIndex4_7_1 {
            get {
                return ResourceManager.GetString("infoIndex4_7_1", resourceCulture);
            }
        }
        
        public static string infoIndex5_Digital {
            get {
                return ResourceManager.GetString("infoIndex5_Digital", resourceCulture);
            }
        }
        
        public static string infoIndex6_OtherFeatures {
            get {
                return ResourceManager.GetString("infoIndex6_OtherFeatures", resourceCulture);
            }
        }
        
        public static string infoIndexIndex {
            get {
                return ResourceManager.GetString("infoIndexIndex", resourceCulture);
            }
        }
        
        public static string infoIndexVersion {
            get {
                return ResourceManager.GetString("infoIndexVersion", resourceCulture);
            }
        }
        
        public static string infoRtf0_UsingDcc {
            get {
                return ResourceManager.GetString("infoRtf0_UsingDcc", resourceCulture);
            }
        }
        
        public static string infoRtf0_UsingDcc_10ft {
            get {
                return ResourceManager.GetString("infoRtf0_UsingDcc_10ft", resourceCulture);
            }
        }
        
        public static string infoRtf0_UsingDccDsr {
            get {
                return ResourceManager.GetString("infoRtf0_UsingDccDsr", resourceCulture);
            }
        }
        
        public static string infoRtf1_HP {
            get {
                return ResourceManager.GetString("infoRtf1_HP", resourceCulture);
            }
        }
        
        public static string infoRtf2_Stereo {
            get {
                return ResourceManager.GetString("infoRtf2_Stereo", resourceCulture);
            }
        }
        
        public static string infoRtf3_5_1 {
            get {
                return ResourceManager.GetString("infoRtf3_5_1", resourceCulture);
            }
        }
        
        public static string infoRtf4_7_1 {
            get {
                return ResourceManager.GetString("infoRtf4_7_1", resourceCulture);
            }
        }
        
        public static string infoRtf5_Digital {
            get {
                return ResourceManager.GetString("infoRtf5_Digital", resourceCulture);
            }
        }
        
        public static string infoRtf6_OtherFeatures {
            get {
                return ResourceManager.GetString("infoRtf6_OtherFeatures", resourceCulture);
            }
        }
        
        public static string infoRtf6_OtherFeatures_10ft {
            get {
                return ResourceManager.GetString("infoRtf6_OtherFeatures_10ft", resourceCulture);
            }
        }
        
        public static string LabelDefaults {
            get {
                return ResourceManager.GetString("LabelDefaults", resourceCulture);
            }
        }
        
        public static string LabelDontShowAgain {
            get {
                return ResourceManager.GetString("LabelDontShowAgain", resourceCulture);
            }
        }
        
        public static string LabelExit {
            get {
                return ResourceManager.GetString("LabelExit", resourceCulture);
            }
        }
        
        public static string LabelMoreInfo {
            get {
                return ResourceManager.GetString("LabelMoreInfo", resourceCulture);
            }
        }
        
        public static string LabelPlayTest {
            get {
                return ResourceManager.GetString("LabelPlayTest", resourceCulture);
            }
        }
        
        public static string LabelSoundControlPanel {
            get {
                return ResourceManager.GetString("LabelSoundControlPanel", resourceCulture);
            }
        }
        
        public static string LabelTechStateOff {
            get {
                return ResourceManager.GetString("LabelTechStateOff", resourceCulture);
            }
        }
        
        public static string LabelTechStateOn {
            get {
                return ResourceManager.GetString("LabelTechStateOn", resourceCulture);
            }
        }
        
        public static string LabelVolume {
            get {
                return ResourceManager.GetString("LabelVolume", resourceCulture);
            }
        }
        
        public static string MsgAeroWarning {
            get {
                return ResourceManager.GetString("MsgAeroWarning", resourceCulture);
            }
        }
        
        public static string MsgAudioDriverError {
            get {
                return ResourceManager.GetString("MsgAudioDriverError", resourceCulture);
            }
        }
        
        public static string MsgExiting {
            get {
                return ResourceManager.GetString("MsgExiting", resourceCulture);
            }
        }
        
        public static string MsgHowChangeDefault {
            get {
                return ResourceManager.GetString("MsgHowChangeDefault", resourceCulture);
            }
        }
        
        public static string MsgInternalError {
            get {
                return ResourceManager.GetString("MsgInternalError", resourceCulture);
            }
        }
        
        public static string MsgNoEndpoints {
            get {
                return ResourceManager.GetString("MsgNoEndpoints", resourceCulture);
            }
        }
        
        public static string ParamBoost {
            get {
                return ResourceManager.GetString("ParamBoost", resourceCulture);
            }
        }
        
        public static string ParamCenterWidth {
            get {
                return ResourceManager.GetString("ParamCenterWidth", resourceCulture);
            }
        }
        
        public static string ParamDimension {
            get {
                return ResourceManager.GetString("ParamDimension", resourceCulture);
            }
        }
        
        public static string TitleHDMI {
            get {
                return ResourceManager.GetString("TitleHDMI", resourceCulture);
            }
        }
        
        public static string TitleHP {
            get {
                return ResourceManager.GetString("TitleHP", resourceCulture);
            }
        }
        
        public static string TitleQuadraphonic {
            get {
                return ResourceManager.GetString("TitleQuadraphonic", resourceCulture);
            }
        }
        
        public static string TitleSPDIF {
            get {
                return ResourceManager.GetString("TitleSPDIF", resourceCulture);
            }
        }
        
        public static string TitleSpeakers_2 {
            get {
                return ResourceManager.GetString("TitleSpeakers_2", resourceCulture);
            }
        }
        
        public static string TitleSpeakers_5_1 {
            get {
                return ResourceManager.GetString("TitleSpeakers_5_1", resourceCulture);
            }
        }
        
        public static string TitleSpeakers_7_1 {
            get {
                return ResourceManager.GetString("TitleSpeakers_7_1", resourceCulture);
            }
        }
    }
}
