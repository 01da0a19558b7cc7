/*
 * Wraps one shared SQL Server connection held in static fields. Open builds the connection string,
 * replaces any earlier connection, and creates the command and adapter that every other method
 * reuses, so Open has to run before any query does. The query, value, existence and exec methods
 * each reopen a closed connection, point the shared command at their text, and log the statement
 * and its rows through Utils.WriteLog. They turn exceptions into a false Result, an empty string
 * or false rather than throwing. SQLProc runs a stored procedure built from ProcParam items and
 * reads back a return code and an @errmsg output. Each call rewrites the shared command's text and
 * parameters, so two calls must not run at the same time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LORLENO.Public.Common;
namespace LORLENO.Public.Data
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    public class SQL
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        public static SqlConnection conn = null;
        /// <summary>
        /// SQL命令
        /// </summary>
        public static SqlCommand cmd = null;
        /// <summary>
        /// 数据适配器
        /// </summary>
        public static SqlDataAdapter adp = null;

        /// <summary>
        /// 数据源
        /// </summary>
        public static string DataSource = "";
        /// <summary>
        /// 验证方式
        /// </summary>
        public static string Authentication = "Windows";
        /// <summary>
        /// 用户ID
        /// </summary>
        public static string UserID = "";
        /// <summary>
        /// 密码
        /// </summary>
        public static string Password = "";
        /// <summary>
        /// 数据库
        /// </summary>
        public static string CataLog = "";
        /// <summary>
        /// 连接串
        /// </summary>
        public static string sConnect;

        private Result ret = new Result();

        /// <summary>
        /// The constructor sets nothing, because all working state lives in the static fields.
        /// </summary>
        public SQL()
        { }

        /// <summary>
        /// 异常信息：服务器的每条错误只出现一次（Mono 的 SqlException.Message 把每条错误重复一遍）
        /// </summary>
        private static string GetMessage(Exception ex)
        {
            // A non-SQL exception, or a SqlException with an empty error list, falls back to
            // ex.Message. Otherwise each server error's own message becomes one line; for example,
            // two errors give two lines joined by Environment.NewLine.
            SqlException se = ex as SqlException;
            if (se == null || se.Errors.Count == 0)
                return ex.Message;
            string[] msg = new string[se.Errors.Count];
            for (int i = 0; i < msg.Length; i++)
                msg[i] = se.Errors[i].Message;
            return string.Join(Environment.NewLine, msg);
        }

        /// <summary>
        /// 数据库初始化方法
        /// </summary>
        /// <param name="cata">数据库</param>
        /// <returns>初始化状态</returns>
        public static bool Open(string cata)
        {
            // When Authentication is exactly "Windows" (a case-sensitive match), the string uses
            // integrated security; any other value uses UserID and Password. For example,
            // DataSource "srv" and cata "shop" give "Data Source=srv;Initial
            // Catalog=shop;Integrated Security=True". The cata argument picks the database.
            try
            {
                //创建连接通道
                if (Authentication == "Windows")
                {
                    sConnect = "Data Source=" + DataSource + ";Initial Catalog=" + cata + ";Integrated Security=True";
                }
                else
                {
                    sConnect = "Data Source=" + DataSource + ";Initial Catalog=" + cata + ";User ID=" + UserID + ";Password=" + Password;
                }
                //释放上一次打开的连接
                if (conn != null)
                    conn.Dispose();
                // The new connection is stored before it is opened. So even when opening fails,
                // conn is not null, and the later query methods will try to open it again on their
                // own.
                conn = new SqlConnection(sConnect);
                //创建SQL命令
                cmd = new SqlCommand();
                //创建数据适配器
                adp = new SqlDataAdapter();
                cmd.Connection = conn;
                //打开连接
                conn.Open();
                if (conn.State == ConnectionState.Closed)
                {
                    System.Windows.Forms.MessageBox.Show("连接数据库失败", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Both failure paths show a modal warning box, and this one adds the server
                // messages from GetMessage. The caller still only gets false and no error text.
                System.Windows.Forms.MessageBox.Show("连接数据库失败，" + GetMessage(ex), "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// 关闭当前数据库连接
        /// </summary>     
        public static bool Close()
        {
            // Closes the connection without disposing it, so a later query can reopen it. If Open
            // has never run, conn is null, the State access throws, and the catch returns false.
            try
            {
                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 查询数据集
        /// </summary>
        /// <param name="sSQL">SQL语句</param>
        /// <param name="ds">数据集</param>
        public static Result SQLQuery(string sSQL, ref DataSet ds)
        {
            try
            {
                // Every statement is logged before it runs, so a failing statement appears in the
                // log just before its [FAILURE] line.
                Utils.WriteLog("SQQ:: SQL = " + sSQL);
                // A connection found Closed is reopened here, so a Close between calls does no
                // harm. A connection in any other state, such as Broken, is used as it is.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;

                //将此命令赋给适配器
                adp.SelectCommand = cmd;

                // 120 seconds replaces SqlCommand's 30-second default. Because cmd is shared, the
                // value stays on the command for later calls until Open creates a new one.
                adp.SelectCommand.CommandTimeout = 120;
                //创建新的数据集
                ds = new DataSet("DS");

                //调用适配器的Fill方法
                adp.Fill(ds);

                Utils.WriteLog("SQQ:: [SUCCESS]");
                // Any DataSet passed in is replaced, so on success ds is a set named DS. Fill
                // names its tables Table, Table1 and so on when a batch returns several results.
                return new Result(true);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQQ:: [FAILURE] " + GetMessage(ex));
                // On failure ds may already point to the new, possibly partly filled set, so
                // callers should check the Result before reading it.
                return new Result(false, GetMessage(ex));
            }
        }

        /// <summary>
        /// 查询数据集
        /// </summary>
        /// <param name="sSQL">SQL语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="add">是否建立新数据集</param>
        public static Result SQLQuery(string sSQL, ref DataSet ds, bool add)
        {
            try
            {
                Utils.WriteLog("SQQ:: SQL = " + sSQL);

                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                // Unlike the other two SQLQuery overloads, this one sets no timeout, so it uses
                // whatever the shared command already carries.
                cmd.CommandText = sSQL;

                //将此命令赋给适配器
                adp.SelectCommand = cmd;

                //创建新的数据集
                if (ds == null)
                {
                    // A null ds gets a new set named DS. A non-null ds with add false is replaced
                    // by an unnamed set. With add true, the existing set is kept and the new table
                    // is appended to it.
                    ds = new DataSet("DS");
                }
                //建立新数据集
                else if (add == false)
                {
                    ds = new DataSet();
                }

                //创建新表
                DataTable dt = new DataTable("TB" + ds.Tables.Count);
                //调用适配器的Fill方法
                adp.Fill(dt);

                //加入新数据表
                ds.Tables.Add(dt);

                // The new table is named TB plus the table count before it was added: TB0 in a
                // fresh set, or TB2 when two tables were already present.
                Utils.WriteLog("SQQ:: [SUCCESS]");
                return new Result(true);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQQ:: [FAILURE] " + GetMessage(ex));
                // The table is added only after Fill succeeds, so a failed query never appends to
                // an existing set. A null ds, or one passed with add false, may already have been
                // replaced.
                return new Result(false, GetMessage(ex));
            }
        }

        /// <summary>
        /// 根据SQL语句返回一个数据表
        /// </summary>
        public static Result SQLQuery(string sSQL, ref DataTable dt)
        {
            try
            {
                Utils.WriteLog("SQQ:: SQL = " + sSQL);
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;
                //将此命令赋给适配器
                adp.SelectCommand = cmd;
                adp.SelectCommand.CommandTimeout = 120;

                //创建新的数据集
                dt = new DataTable("Table");
                //调用适配器的Fill方法
                adp.Fill(dt);

                Utils.WriteLog("SQQ:: [SUCCESS]");
                // dt is always replaced by a new table named Table. On failure it may hold that
                // new, partly filled table.
                return new Result(true);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQQ:: [FAILURE] " + GetMessage(ex));
                return new Result(false, GetMessage(ex));
            }
        }

        /// <summary>
        /// 根据SQL语句返回结果的第一个值
        /// </summary>
        /// <param name="sSQL">SQL语句</param>
        public static string SQLValue(string sSQL)
        {
            try
            {
                Utils.WriteLog("SQV:: SQL = " + sSQL);

                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;
                //将此命令赋给适配器
                adp.SelectCommand = cmd;

                //创建一个临时的数据集用于返回结果值
                DataTable dt = new DataTable();
                //调用适配器的Fill方法，获得SQL语句的查询结果
                adp.Fill(dt);
                // Every row and column of the result is logged, not just the value returned, so a
                // large result is written out in full.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        Utils.WriteLog("SQV:: " + dt.Columns[j].ColumnName + " = " + dt.Rows[i][j]);
                    }
                }

                Utils.WriteLog("SQV:: [SUCCESS]");
                //判断获取的结果是否存在
                if (dt.Rows.Count > 0)
                {
                    // Only the first column of the first row is returned, trimmed. A DBNull cell
                    // gives "", the same as no rows or a failure, so callers cannot tell those
                    // cases apart.
                    return dt.Rows[0][0].ToString().Trim();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)      //捕获获取数据失败的异常信息 
            {
                Utils.WriteLog("SQV:: [FAILURE]" + GetMessage(ex));
                return "";
            }
        }

        /// <summary>
        /// 根据SQL语句返回结果记录第一行的两个值
        /// </summary>
        /// <param name="sSQL">SQL语句</param>
        /// <param name="value1">第一个返回值</param>
        /// <param name="value2">第二个返回值</param>
        public static Result SQLValue(string sSQL, ref string value1, ref string value2)
        {
            try
            {
                Utils.WriteLog("SQV:: SQL = " + sSQL);
                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;
                //将此命令赋给适配器
                adp.SelectCommand = cmd;

                //创建一个临时的数据集用于返回结果值
                DataTable dt = new DataTable();
                //调用适配器的Fill方法，获得SQL语句的查询结果
                adp.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        Utils.WriteLog("SQV:: " + dt.Columns[j].ColumnName + " = " + dt.Rows[i][j]);
                    }
                }
                Utils.WriteLog("SQV:: [SUCCESS]");

                //判断获取的结果是否存在
                if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
                {
                    // This needs at least one row and two columns; with a single column, both
                    // values become "" even when a row exists. Unlike the one-value overload,
                    // these values are not trimmed.
                    value1 = dt.Rows[0][0].ToString();
                    value2 = dt.Rows[0][1].ToString();
                }
                else
                {
                    value1 = "";
                    value2 = "";
                }
                // Success is reported even when no row came back; the caller can only tell that
                // case apart by the empty values.
                return new Result(true);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQV:: [FAILURE]" + GetMessage(ex));
                // When the query fails, value1 and value2 keep whatever the caller passed in.
                return new Result(false, GetMessage(ex));
            }
        }

        /// <summary>
        /// 检查是否存在符合要求的记录
        /// </summary>
        public static bool SQLExist(string sSQL)
        {
            try
            {
                Utils.WriteLog("SQE:: SQL = " + sSQL);
                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;
                //将此命令赋给适配器
                adp.SelectCommand = cmd;

                //创建一个临时的数据集用于返回结果值
                DataTable dt = new DataTable();
                //调用适配器的Fill方法，获得SQL语句的查询结果
                adp.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        Utils.WriteLog("SQE:: " + dt.Columns[j].ColumnName + " = " + dt.Rows[i][j]);
                    }
                }
                Utils.WriteLog("SQE:: [SUCCESS]");

                //判断获取的结果是否存在
                if (dt.Rows.Count > 0)
                {
                    // True means the statement produced at least one row, whatever it contains.
                    // For example, a count query that returns 0 still yields one row and so gives
                    // true.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQE:: [FAILURE]" + GetMessage(ex));
                // A failed query also returns false, the same result as a query with no rows.
                return false;
            }
        }

        /// <summary>
        /// 通用SQL执行语句
        /// </summary>
        /// <param name="sSQL">SQL语句</param>
        public static Result SQLExec(string sSQL)
        {
            try
            {
                Utils.WriteLog("SQC:: SQL =" + sSQL);

                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                // Clears parameters left on the shared command so that the plain text statement
                // runs without stale arguments.
                cmd.Parameters.Clear();
                //设置cmd命令的属性
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sSQL;
                
                //执行SQL命令
                cmd.ExecuteNonQuery();

                Utils.WriteLog("SQC:: [SUCCESS]");
                // The affected-row count from ExecuteNonQuery is discarded, so a statement that
                // touches zero rows still counts as success.
                return new Result(true);
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQC:: [FAILURE]" + GetMessage(ex));
                return new Result(false, GetMessage(ex));
            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="sText">日志内容</param>
        /// <param name="sResult">操作结果</param>
        /// <param name="sOper">操作员</param>
        public static Result WorkLog(string sText, string sResult, string sOper)
        {
            // The insert has no column list, so the worklog table must have exactly these five
            // columns in this order: text, result, operator, date, time.
            string sSQL;
            //创建SQL添加语句
            sSQL = "insert into worklog values('"
                + Quote(sText) + "','" + Quote(sResult) + "','" + Quote(sOper) + "','" + Utils.GetDate() + "','" + Utils.GetTime() + "')";
            // This runs through SQLExec, so it needs the connection from Open and reports failure
            // only through the Result.
            return SQLExec(sSQL);
        }

        private static string Quote(string s)
        {
            // Doubles each single quote so that a value such as it's becomes it''s inside the
            // literal; null becomes an empty literal.
            return s == null ? "" : s.Replace("'", "''");
        }

        /// <summary>
        /// 执行存储过程（带参数）
        /// </summary>
        /// <param name="sProcName">存储过程名称</param>
        /// <param name="pProcParams">存储过程参数</param>
        public static Result SQLProc(string sProcName, params ProcParam[] pProcParams)
        {
            try
            {
                // Logs the procedure name and each argument's value, except the argument named
                // @opipass.
                Utils.WriteLog("SQP:: ProcName = " + sProcName);
                for (int i = 0; i < pProcParams.Length; i++)
                {
                    if(pProcParams[i].ParamName != "@opipass")
                        Utils.WriteLog("SQP:: " + pProcParams[i].ParamName + " = " + pProcParams[i].ParamValue);
                }

                //判断是否处于打开的状态
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                //以存储过程方式打开
                cmd.CommandType = CommandType.StoredProcedure;
                //设置存储过程的名称
                cmd.CommandText = sProcName;

                //清空存储过程参数集合
                cmd.Parameters.Clear();

                //向存储过程参数集合中添加输入参数
                SqlParameter sqlParam;
                // Output parameters get a fixed size of 255, which bounds variable-length output
                // such as strings. Input parameters have no size set here.
                for (int i = 0; i < pProcParams.Length; i++)
                {
                    //判断参数类型
                    if (pProcParams[i].ParamDirect == ParameterDirection.Output)
                    {
                        //添加输出参数
                        sqlParam = cmd.Parameters.Add(pProcParams[i].ParamName, pProcParams[i].ParamType, 255);
                    }
                    else
                    {
                        //添加输入参数
                        sqlParam = cmd.Parameters.Add(pProcParams[i].ParamName, pProcParams[i].ParamType);
                    }
                    //设置参数方向
                    sqlParam.Direction = pProcParams[i].ParamDirect;
                    //设置参数值
                    sqlParam.Value = pProcParams[i].ParamValue;
                }
                //加入返回值参数
                sqlParam = cmd.Parameters.Add("@return_value", SqlDbType.Int);
                // The return code and @errmsg are appended after the caller's arguments, so the
                // procedure has to declare an @errmsg output parameter. Its size of 80 caps the
                // message that can be read back.
                sqlParam.Direction = ParameterDirection.ReturnValue;
                //加入错误信息
                sqlParam = cmd.Parameters.Add("@errmsg", SqlDbType.NVarChar, 80);
                sqlParam.Direction = ParameterDirection.Output;
                //执行存储过程
                cmd.ExecuteNonQuery();

                //过去存储过程执行的结果
                int ret = 0;
                string ErrMsg = "";
                object objValue = "";
                // Scans every parameter after execution. InputOutput parameters match neither
                // direction tested here, so their returned values are not read back.
                for (int i = 0; i < cmd.Parameters.Count; i++)
                {
                    //提取参数输出值
                    if (cmd.Parameters[i].Direction == ParameterDirection.Output || cmd.Parameters[i].Direction == ParameterDirection.ReturnValue)
                    {
                        if (cmd.Parameters[i].ParameterName == "@return_value")
                        {
                            // The return code comes from the procedure's RETURN statement; for
                            // example, RETURN -1 leads to a failed Result that carries the @errmsg
                            // text.
                            ret = (int)cmd.Parameters[i].Value;
                        }
                        else if (cmd.Parameters[i].ParameterName == "@errmsg")
                        {
                            // A procedure that leaves @errmsg unset gives DBNull, which reads as "".
                            ErrMsg = cmd.Parameters[i].Value.ToString();
                        }
                        else
                        {
                            // Every output parameter other than the two built-in ones writes here,
                            // so when there are several, the last one in the collection wins; the
                            // value keeps its database type (DBNull when it was not set).
                            objValue = cmd.Parameters[i].Value;
                        }
                    }
                }
                //清除所有参数 
                cmd.Parameters.Clear();

                // Every call logs its return code and message, whether it succeeded or not.
                Utils.WriteLog("SQP:: RET = " + ret + " ERRMSG = " + ErrMsg);

                // Only a negative return code counts as failure; zero and positive codes succeed
                // and carry the user output value back.
                if (ret < 0)
                {
                    return new Result(false, ErrMsg);
                }
                else
                {
                    // Success carries no message, plus the last output value from a non-built-in
                    // parameter, or "" when there is none.
                    return new Result(true, null, objValue);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog("SQP:: [FAILURE]" + GetMessage(ex));
                // Exceptions from opening, binding or executing end up here, and the Result
                // carries the server messages from GetMessage.
                return new Result(false, GetMessage(ex));
            }
        }
    }
}
