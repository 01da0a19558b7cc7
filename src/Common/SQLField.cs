namespace LORLENO.Public.Common
{
    /// <summary>
    /// Sql中属性的对象
    /// </summary>
    public class SQLField
    {
        /// <summary>
        /// 属性名称
        /// </summary>
        public string Field;
        /// <summary>
        /// 运算符
        /// </summary>
        public string Symbol;
        /// <summary>
        /// 属性值
        /// </summary>
        public string Value;


        /// <summary>
        /// Sql中属性的对象构造函数
        /// </summary>
        public SQLField(string sField, string sSymbol, string sValue)
        {
            // All three parts are stored as given, with no check for null, empty or a known
            // operator.
            Field = sField;
            Symbol = sSymbol;
            Value = sValue;
        }
    }
}
