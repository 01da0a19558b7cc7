/*
 * Holds one stored procedure argument as plain public fields (name, SQL Server type, direction and
 * value), which SQL.SQLProc turns into a command parameter; output parameters are given a size of
 * 255 there.
 */
using System;
using System.Data;
namespace LORLENO.Public.Data
{
    /// <summary>
    /// 提供存储过程所需参数
    /// </summary>
    public class ProcParam
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParamName;
        /// <summary>
        /// 参数类型
        /// </summary>
        public SqlDbType ParamType;
        /// <summary>
        /// 参数方向
        /// </summary>
        public ParameterDirection ParamDirect;
        /// <summary>
        /// 参数值
        /// </summary>
        public object ParamValue;

        /// <summary>
        /// 默认方向为In
        /// </summary>
        public ProcParam(string Name, SqlDbType Type, object Value)
        {
            ParamName = Name;
            ParamType = Type;
            ParamDirect = ParameterDirection.Input;
            ParamValue = Value;
        }

        /// <summary>
        /// Lets the caller choose any direction. Even when it is Output, SQLProc still assigns
        /// ParamValue to the parameter before the call runs.
        /// </summary>
        public ProcParam(string Name, SqlDbType Type, ParameterDirection Direct, object Value)
        {
            ParamName = Name;
            ParamType = Type;
            ParamDirect = Direct;
            ParamValue = Value;
        }
    }
}
