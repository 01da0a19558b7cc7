/*
 * Holds the program-wide constant codes and the shared static state that other code reads and
 * writes through the class name. The constants are fixed string or integer codes grouped by what
 * they tag: enable flags, user roles, bill types, bill logs, bill status, unit types, account
 * subjects, price types, and report run, chart and export modes. The static fields carry mutable
 * state for the whole process: application and operator settings, a tab control, a browser, ribbon
 * page collections, a dock manager, a skin name, a registration flag and a read-only color.
 */
using DevExpress.XtraTab;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Docking;
using System.Drawing;

namespace LORLENO.Public.Common
{
    /// <summary>
    /// Every member is const or static, so there is one copy of each value for the whole process
    /// and all callers see the same fields.
    /// </summary>
    public class Global
    {
        //----------------------------------------------------------
        //系统常量
        //----------------------------------------------------------
        //关闭/启用
        public const string FLG_TRUE = "Y";
        /// <summary>
        /// Flags are single-letter strings, so a comparison must use "Y" or "N" exactly; a
        /// lowercase or any other value matches neither.
        /// </summary>
        public const string FLG_FALSE = "N";

        //用户权限
        public const string FLG_ROLE_ADMIN = "管理员";
        /// <summary>
        /// Role values are full Chinese words rather than short codes, so any role string compared
        /// against them must carry exactly the same text.
        /// </summary>
        public const string FLG_ROLE_OPER = "业务员";


        //----------------------------------------------------------
        //单据类型
        //----------------------------------------------------------

        //采购、销售
        public const string FLG_BILL_TYPE_QCYE = "00";
        /// <summary>
        /// Bill type codes are two-digit zero-padded strings, so "01" and "1" are different codes,
        /// and text ordering matches numeric order only while every code keeps two digits.
        /// </summary>
        public const string FLG_BILL_TYPE_JHDD = "01";
        public const string FLG_BILL_TYPE_XSDD = "02";
        public const string FLG_BILL_TYPE_JHRK = "03";
        public const string FLG_BILL_TYPE_XSCK = "04";
        public const string FLG_BILL_TYPE_SKD  = "05";
        public const string FLG_BILL_TYPE_FKD  = "06";
        public const string FLG_BILL_TYPE_JHTH = "07";
        public const string FLG_BILL_TYPE_XSTH = "08";
        public const string FLG_BILL_TYPE_JHHH = "09";
        public const string FLG_BILL_TYPE_XSHH = "10";

        //物料、费用
        public const string FLG_BILL_TYPE_BSD = "11";
        public const string FLG_BILL_TYPE_BYD = "12";
        public const string FLG_BILL_TYPE_QTRK = "13";
        public const string FLG_BILL_TYPE_QTCK = "14";
        public const string FLG_BILL_TYPE_TJDB = "15";
        public const string FLG_BILL_TYPE_QTSR = "16";
        public const string FLG_BILL_TYPE_XJFY = "17";
        public const string FLG_BILL_TYPE_YBFY = "18";
        public const string FLG_BILL_TYPE_PDD  = "19";

        //账款
        public const string FLG_BILL_TYPE_ZZZZ = "20";
        public const string FLG_BILL_TYPE_CBTJ = "21";
        public const string FLG_BILL_TYPE_YFD  = "22";


        /// <summary>
        /// These three codes sit apart from the "00" to "22" run, so a range test over the main
        /// bill types leaves them out.
        /// </summary>
        public const string FLG_BILL_TYPE_QCKC = "91";
        public const string FLG_BILL_TYPE_QCWL = "92";
        public const string FLG_BILL_TYPE_QCXJ = "93";
        //----------------------------------------------------------
        //单据记录
        //----------------------------------------------------------

        //收货记录、发货记录、现金记录
        public const string FLG_BILL_RECVLOG    = "RL";
        /// <summary>
        /// Log kinds use two-letter codes rather than digits, so none of them can collide with a
        /// bill type code.
        /// </summary>
        public const string FLG_BILL_SENDLOG    = "SL";
        public const string FLG_BILL_MONEYLOG   = "ML";
        public const string FLG_BILL_GOODSLOG   = "GL";
        public const string FLG_BILL_DEBTLOG    = "DL";

        //----------------------------------------------------------
        //单据状态(B:Bill)
        //----------------------------------------------------------

        public const string FLG_BILL_STAT_NORMAL = "正常";
        /// <summary>
        /// Bill status is given as the Chinese words for normal and cancelled rather than as a
        /// code.
        /// </summary>
        public const string FLG_BILL_STAT_CANCEL = "撤销";

        //----------------------------------------------------------
        //单位类型
        //----------------------------------------------------------

        public const string FLG_DEPT_TYPE_SUPP  = "1";
        /// <summary>
        /// Unit types are the single-digit strings "1" to "4", the same texts the price types use,
        /// so what a "1" means depends on which field it came from.
        /// </summary>
        public const string FLG_DEPT_TYPE_DEPT  = "2";
        public const string FLG_DEPT_TYPE_CUST  = "3";
        public const string FLG_DEPT_TYPE_EXPR  = "4";

        //----------------------------------------------------------
        //科目类别
        //----------------------------------------------------------

        //科目级别
        public const string FLG_SUB_ASSET = "01";
        /// <summary>
        /// Top-level subject classes are two-digit codes, and each detail code below begins with
        /// its class code; for example "0101" begins with the asset class "01".
        /// </summary>
        public const string FLG_SUB_DEBT = "02";
        public const string FLG_SUB_INCOME = "03";
        public const string FLG_SUB_EXPENSES = "04";
        public const string FLG_SUB_RIGHTS = "05";

        //科目细目
        public const string FLG_SUB_CASH = "0101";//现金
        public const string FLG_SUB_BANK = "0102";//银行
        public const string FLG_SUB_RECV = "0104";//客户往来

        public const string FLG_SUB_SEND = "0201";//外部往来

        public const string FLG_SUB_OTHERINCOME = "0302";//其它收入

        public const string FLG_SUB_COST  = "0402";//物料成本
        /// <summary>
        /// This code has a third level: "040206" extends the cost subject "0402" by two more
        /// digits, so a prefix match on "0402" also picks it up.
        /// </summary>
        public const string FLG_SUB_FREIGHT = "040206";//利润扣减

        //----------------------------------------------------------
        //价格类型
        //----------------------------------------------------------

        public const string FLG_PRICE_BUY = "1";
        public const string FLG_PRICE_SELL = "2";
        public const string FLG_PRICE_COST = "3";

        //----------------------------------------------------------
        //界面控件
        //----------------------------------------------------------

        //报表执行方式
        public const int FLG_REPORT_PRINT = 1;
        public const int FLG_REPORT_PREVIEW = 2;
        public const int FLG_REPORT_DESIGN = 3;

        //报表统计类型
        public const int FLG_DISPLAY_TABLE = 1;
        public const int FLG_DISPLAY_LINE = 2;
        public const int FLG_DISPLAY_COLUMN = 3;
        public const int FLG_DISPLAY_PIE = 4;

        /// <summary>
        /// Shared tab control reference, null until some code assigns it; any member access before
        /// that throws a NullReferenceException.
        /// </summary>
        public static XtraTabControl tc;

        //报表输出方式
        public const int FLG_EXPORT_WORD = 1;
        public const int FLG_EXPORT_EXCEL = 2;
        public const int FLG_EXPORT_HTML = 3;
        public const int FLG_EXPORT_IMAGE = 4;

        /// <summary>
        /// Shared browser reference, also null until assigned.
        /// </summary>
        public static WebBrowser wb;

        //----------------------------------------------------------
        //系统全局变量
        //----------------------------------------------------------

        //应用程序设置
        public static string sAppcation = "";
        /// <summary>
        /// These start as empty strings rather than null, so they can be compared or concatenated
        /// before anything fills them.
        /// </summary>
        public static string sAppCode = "";
        public static string sVersion = "";
        public static string sCompany = "示例开发组";

        //用户设置
        public static string sOpiCode = "";
        /// <summary>
        /// Operator settings are process-wide statics with empty defaults, so a single value serves
        /// every form at once.
        /// </summary>
        public static string sOpiPass = "";
        public static string sOpiName = "";
        public static string sOpiRole = "";

        public static string sBkiName = "";

        //界面设置
        public static RibbonPageCollection Pages1;
        /// <summary>
        /// Two ribbon page collections and a dock manager are kept as shared references and stay
        /// null until assigned.
        /// </summary>
        public static RibbonPageCollection Pages2;
        public static DockManager dkm;
        public static string sSkinName = "The Asphalt World";

        public static bool bRegister = false;

        /// <summary>
        /// Created once from RGB 255, 255, 192, a pale yellow, and shared by every reader.
        /// </summary>
        public static Color cReadOly = Color.FromArgb(255, 255, 192);

        /// <summary>
        /// General-purpose shared string, empty by default; because it is a single static slot, a
        /// second writer overwrites the first.
        /// </summary>
        public static string sValue = "";
    }
}
