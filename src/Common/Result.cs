namespace LORLENO.Public.Common
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 操作结果
        /// </summary>
        public bool Ret = true;

        /// <summary>
        /// 消息
        /// </summary>
        public string Message;


        /// <summary>
        /// 值  注意：使用值的时候，是否要做数据库中的类型转换
        /// </summary>
        public object Value;

        /// <summary>
        /// Defaults to success with no message or value.
        /// </summary>
        public Result()
        {
        }

        /// <summary>
        /// 只给出结果
        /// </summary>
        public Result(bool ret)
        {
            this.Ret = ret;
        }

        /// <summary>
        /// 给出结果和消息
        /// </summary>
        public Result(bool ret, string msg)
        {
            // Value stays null when only a flag and message are given.
            this.Ret = ret;
            this.Message = msg;
        }

        /// <summary>
        /// 给出消息、结果、值
        /// </summary>
        public Result(bool ret, string msg, object val)
        {
            // Value is kept as an object; callers cast it and may need a database type conversion
            // first.
            this.Ret = ret;
            this.Message = msg;
            this.Value = val;
        }
    }
}
