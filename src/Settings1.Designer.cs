//------------------------------------------------------------------------------
// Settings1.settings から作られる設定クラス（ユーザー スコープ）
//------------------------------------------------------------------------------

namespace ExcelAddInIkkatsu {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings1 : global::System.Configuration.ApplicationSettingsBase {

        private static Settings1 defaultInstance = ((Settings1)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings1())));

        public static Settings1 Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string licensekey {
            get { return ((string)(this["licensekey"])); }
            set { this["licensekey"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string mail {
            get { return ((string)(this["mail"])); }
            set { this["mail"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonKwbnT {
            get { return ((bool)(this["CommonKwbnT"])); }
            set { this["CommonKwbnT"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonKwbnS {
            get { return ((bool)(this["CommonKwbnS"])); }
            set { this["CommonKwbnS"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonYupa {
            get { return ((bool)(this["CommonYupa"])); }
            set { this["CommonYupa"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonFUTSU {
            get { return ((bool)(this["CommonFUTSU"])); }
            set { this["CommonFUTSU"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonSEINOH {
            get { return ((bool)(this["CommonSEINOH"])); }
            set { this["CommonSEINOH"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonASKUL {
            get { return ((bool)(this["CommonASKUL"])); }
            set { this["CommonASKUL"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CommonDAIICHI {
            get { return ((bool)(this["CommonDAIICHI"])); }
            set { this["CommonDAIICHI"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public System.DateTime checkdate {
            get { return ((System.DateTime)(this["checkdate"])); }
            set { this["checkdate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int checkcount {
            get { return ((int)(this["checkcount"])); }
            set { this["checkcount"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string chkkeisrowcolumn {
            get { return ((string)(this["chkkeisrowcolumn"])); }
            set { this["chkkeisrowcolumn"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string chkjyukyunichiji {
            get { return ((string)(this["chkjyukyunichiji"])); }
            set { this["chkjyukyunichiji"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool rowchk01 {
            get { return ((bool)(this["rowchk01"])); }
            set { this["rowchk01"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk01tag {
            get { return ((string)(this["rowchk01tag"])); }
            set { this["rowchk01tag"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk01coun {
            get { return ((string)(this["rowchk01coun"])); }
            set { this["rowchk01coun"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool rowchk02 {
            get { return ((bool)(this["rowchk02"])); }
            set { this["rowchk02"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk02tag {
            get { return ((string)(this["rowchk02tag"])); }
            set { this["rowchk02tag"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk02coun {
            get { return ((string)(this["rowchk02coun"])); }
            set { this["rowchk02coun"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool rowchk03 {
            get { return ((bool)(this["rowchk03"])); }
            set { this["rowchk03"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk03tag {
            get { return ((string)(this["rowchk03tag"])); }
            set { this["rowchk03tag"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string rowchk03coun {
            get { return ((string)(this["rowchk03coun"])); }
            set { this["rowchk03coun"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://toi.kuronekoyamato.co.jp/cgi-bin/tneko")]
        public string YamatoUrl {
            get { return ((string)(this["YamatoUrl"])); }
            set { this["YamatoUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://trackings.post.japanpost.jp/services/srv/search/")]
        public string JapanPostUrl {
            get { return ((string)(this["JapanPostUrl"])); }
            set { this["JapanPostUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.daiichi-kamotsu.co.jp/cgi/W3X05IM.php")]
        public string DaiichiUrl {
            get { return ((string)(this["DaiichiUrl"])); }
            set { this["DaiichiUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://k2k.sagawa-exp.co.jp/p/web/okurijosearch.do")]
        public string SagawaUrl {
            get { return ((string)(this["SagawaUrl"])); }
            set { this["SagawaUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://corp.fukutsu.co.jp/situation/tracking_no_hunt/")]
        public string FukuyamaUrl {
            get { return ((string)(this["FukuyamaUrl"])); }
            set { this["FukuyamaUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://track.seino.co.jp/cgi-bin/gnpquery.pgm")]
        public string SeinoUrl {
            get { return ((string)(this["SeinoUrl"])); }
            set { this["SeinoUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.askul-logist.co.jp/tracking/")]
        public string AskulUrl {
            get { return ((string)(this["AskulUrl"])); }
            set { this["AskulUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://tracker-tools.example/ikkatsu/download/ver.txt")]
        public string VerUrl {
            get { return ((string)(this["VerUrl"])); }
            set { this["VerUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://tracker-tools.example/ikkatsu/license/")]
        public string LicenseUrl {
            get { return ((string)(this["LicenseUrl"])); }
            set { this["LicenseUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://i3.ytimg.com/vi/")]
        public string ThumbnailUrl {
            get { return ((string)(this["ThumbnailUrl"])); }
            set { this["ThumbnailUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://images.example/summaries/")]
        public string SummaryImageUrl {
            get { return ((string)(this["SummaryImageUrl"])); }
            set { this["SummaryImageUrl"] = value; }
        }
    }
}
