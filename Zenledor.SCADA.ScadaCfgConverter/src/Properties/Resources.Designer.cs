namespace Zenledor.SCADA.ScadaCfgConverter.Properties {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zenledor.SCADA.ScadaCfgConverter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на <!-- DOCTYPE SDKO2_CONFIG SYSTEM "SDKO2_CONFIG.dtd" --&gt;
        ///
        ///&lt;SDKO2_CONFIG version="20"&gt;
        ///	&lt;COMMON name="SITE1" descript=""&gt;
        ///		&lt;VIBRO_PARAMS&gt;
        ///			&lt;VIBRO_PARAM num="1" name="Average"&gt;
        ///				&lt;!DOCTYPE P_TAGS SYSTEM "TAGS_TITLE"&gt;
        ///				&lt;P_TAGS&gt;
        ///					&lt;P_TAG_AV name="V1 In Radial Average"    &gt;2501&lt;/P_TAG_AV&gt;
        ///					&lt;P_TAG_P2P name="V1 In Radial Pk-Pk"     &gt;2502&lt;/P_TAG_P2P&gt;
        ///					&lt;P_TAG_RMS name="V1 In Radial True RMS"  &gt;2503&lt;/P_TAG_RMS&gt;
        ///					&lt;P_TAG_PK name="V1 In Radial Pk"         &gt;2504&lt;/P_TAG_PK&gt;
        ///					&lt;P_TAG_1X name="V1 In Radial 1X"         &gt;2505&lt;/P_TAG_1X&gt;
        ///				&lt;/P_TAGS&gt;
        ///			&lt;/VIBRO_PARAM&gt;
        ///			&lt;VIBRO_PARAM num="2" name="300-9" [остальная часть строки не уместилась]&quot;; .
        /// </summary>
        internal static string ConverterCfg_20_30_cfg {
            get {
                return ResourceManager.GetString("ConverterCfg_20_30_cfg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;?xml version=&quot;1.0&quot;?&gt;
        ///&lt;!DOCTYPE SDKO2_CONFIG SYSTEM &quot;SDKO2_CONFIG.dtd&quot;&gt;
        ///&lt;SDKO2_CONFIG version=&quot;30&quot;&gt;
        ///	&lt;COMMON name=&quot;Пример&quot; descript=&quot;&quot;&gt;
        ///		&lt;VIBRO_PARAMS&gt;
        ///			&lt;VIBRO_PARAM num=&quot;1&quot; name=&quot;Average&quot;&gt;
        ///				&lt;!DOCTYPE P_TAGS SYSTEM &quot;TAGS_TITLE&quot;&gt;
        ///				&lt;P_TAGS&gt;
        ///					&lt;P_TAG_AV name=&quot;V1 In Radial Average&quot;    &gt;20001&lt;/P_TAG_AV&gt;
        ///					&lt;P_TAG_P2P name=&quot;V1 In Radial Pk-Pk&quot;     &gt;20002&lt;/P_TAG_P2P&gt;
        ///					&lt;P_TAG_RMS name=&quot;V1 In Radial True RMS&quot;  &gt;20003&lt;/P_TAG_RMS&gt;
        ///					&lt;P_TAG_PK name=&quot;V1 In Radial Pk&quot;         &gt;20004&lt;/P_TAG_PK&gt;
        ///					&lt;P_TAG_1X name=&quot;V1 In Radial 1X&quot;         &gt;20005&lt;/P_TAG  [остальная часть строки не уместилась]&quot;; .
        /// </summary>
        internal static string ConverterCfg_30_3021_cfg_en {
            get {
                return ResourceManager.GetString("ConverterCfg_30_3021_cfg_en", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;?xml version=&quot;1.0&quot;?&gt;
        ///&lt;!DOCTYPE SDKO2_CONFIG SYSTEM &quot;SDKO2_CONFIG.dtd&quot;&gt;
        ///&lt;SDKO2_CONFIG version=&quot;30&quot;&gt;
        ///	&lt;COMMON name=&quot;Пример&quot; descript=&quot;&quot;&gt;
        ///		&lt;VIBRO_PARAMS&gt;
        ///			&lt;VIBRO_PARAM num=&quot;1&quot; name=&quot;СКЗ&quot;&gt;
        ///				&lt;!DOCTYPE P_TAGS SYSTEM &quot;TAGS_TITLE&quot;&gt;
        ///				&lt;P_TAGS&gt;
        ///					&lt;P_TAG_AV name=&quot;V1 In Radial СКЗ&quot;    &gt;20001&lt;/P_TAG_AV&gt;
        ///					&lt;P_TAG_P2P name=&quot;V1 In Radial PkПк&quot;     &gt;20002&lt;/P_TAG_P2P&gt;
        ///					&lt;P_TAG_RMS name=&quot;V1 In Radial True СКЗ&quot;  &gt;20003&lt;/P_TAG_RMS&gt;
        ///					&lt;P_TAG_PK name=&quot;V1 In Radial Pk&quot;         &gt;20004&lt;/P_TAG_P [остальная часть строки не уместилась]&quot;; .
        /// </summary>
        internal static string ConverterCfg_30_3021_cfg_ru {
            get {
                return ResourceManager.GetString("ConverterCfg_30_3021_cfg_ru", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на # Каждый следующий ключ должен начинаться с новой строки. Пробелы в начале строки игнорируются. Если строка начинается с символа &apos;#&apos; вся она считается комментарием.
        /// 20000-Background - мнемосхема по умолчанию .
        /// </summary>
        internal static string ConverterCfg_30_3021_lpbsvc {
            get {
                return ResourceManager.GetString("ConverterCfg_30_3021_lpbsvc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;!-- DOCTYPE SDKO2_CONFIG SYSTEM &quot;SDKO2_CONFIG.dtd&quot; --&gt;
        ///
        ///&lt;SDKO2_CONFIG version=&quot;30&quot;&gt;
        ///	&lt;COMMON name=&quot;%s&quot; descript=&quot;&quot;&gt;
        ///		&lt;VIBRO_PARAMS&gt;
        ///%s		&lt;/VIBRO_PARAMS&gt;
        ///		&lt;SAU_PARAMS&gt;
        ///%s		&lt;/SAU_PARAMS&gt;
        ///		&lt;PRESETS/&gt;
        ///		&lt;CRITERIA/&gt;
        ///		&lt;MACHINE_MODELS&gt;
        ///%s		&lt;/MACHINE_MODELS&gt;
        ///		&lt;ELEMENT_MODELS&gt;
        ///%s		&lt;/ELEMENT_MODELS&gt;
        ///		&lt;BEARINGS&gt;
        ///%s		&lt;/BEARINGS&gt;
        ///		&lt;RECIP_MOTION_COMPRESSORS&gt;
        ///%s		&lt;/RECIP_MOTION_COMPRESSORS&gt;
        ///		&lt;VIBRO_COMPRESSORS&gt;
        ///%s		&lt;/VIBRO_COMPRESSORS&gt;
        ///		&lt;TABLES&gt;
        ///&lt;!--			&lt;TABLE tag=&quot;47000&quot; name=&quot;Шаблон&quot; xwidth=&quot;4&quot; yheight=&quot;3&quot;&gt;
        ///			&lt;CELL tag=&quot;47999&quot; nam [остальная часть строки не уместилась]&quot;; .
        /// </summary>
        internal static string sdko2_config_30 {
            get {
                return ResourceManager.GetString("sdko2_config_30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;?xml version=&quot;1.0&quot;?&gt;
        ///
        ///&lt;!DOCTYPE SDKO2_CONFIG SYSTEM &quot;SDKO2_CONFIG.dtd&quot;&gt;
        ///
        ///&lt;SDKO2_CONFIG version=&quot;31&quot;&gt;
        ///	&lt;COMMON name=&quot;%s&quot; descript=&quot;&quot;&gt;
        ///		&lt;VIBRO_PARAMS&gt;
        ///%s		&lt;/VIBRO_PARAMS&gt;
        ///		&lt;SAU_PARAMS&gt;
        ///%s		&lt;/SAU_PARAMS&gt;
        ///		&lt;CRITERIA&gt;
        ///%s		&lt;/CRITERIA&gt;
        ///		&lt;MACHINE_MODELS&gt;
        ///%s		&lt;/MACHINE_MODELS&gt;
        ///		&lt;ELEMENT_MODELS&gt;
        ///%s		&lt;/ELEMENT_MODELS&gt;
        ///		&lt;BEARINGS&gt;
        ///%s		&lt;/BEARINGS&gt;
        ///		&lt;RECIP_MOTION_COMPRESSORS&gt;
        ///%s		&lt;/RECIP_MOTION_COMPRESSORS&gt;
        ///		&lt;VIBRO_COMPRESSORS&gt;
        ///%s           [остальная часть строки не уместилась]&quot;; .
        /// </summary>
        internal static string sdko2_config_31 {
            get {
                return ResourceManager.GetString("sdko2_config_31", resourceCulture);
            }
        }
    }
}
