namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// 数据类型常量
    /// </summary>
    public static class DataTypeConstants
    {
        /// <summary>
        /// 布尔类型
        /// </summary>
        public const string BOOL = "BOOL";
        
        /// <summary>
        /// 8位无符号整数类型（字节）
        /// </summary>
        public const string BYTE = "BYTE";
        
        /// <summary>
        /// 16位无符号整数类型（字）
        /// </summary>
        public const string WORD = "WORD";
        
        /// <summary>
        /// 32位无符号整数类型（双字）
        /// </summary>
        public const string DWORD = "DWORD";
        
        /// <summary>
        /// 64位无符号整数类型（长字）
        /// </summary>
        public const string LWORD = "LWORD";
        
        /// <summary>
        /// 8位无符号整数类型（小整数）
        /// </summary>
        public const string USINT = "USINT";
        
        /// <summary>
        /// 16位无符号整数类型（无符号整数）
        /// </summary>
        public const string UINT = "UINT";
        
        /// <summary>
        /// 32位无符号整数类型（无符号双整数）
        /// </summary>
        public const string UDINT = "UDINT";
        
        /// <summary>
        /// 64位无符号整数类型（无符号长整数）
        /// </summary>
        public const string ULINT = "ULINT";
        
        /// <summary>
        /// 8位有符号整数类型（小整数）
        /// </summary>
        public const string SINT = "SINT";
        
        /// <summary>
        /// 16位有符号整数类型（整数）
        /// </summary>
        public const string INT = "INT";
        
        /// <summary>
        /// 32位有符号整数类型（双整数）
        /// </summary>
        public const string DINT = "DINT";
        
        /// <summary>
        /// 64位有符号整数类型（长整数）
        /// </summary>
        public const string LINT = "LINT";
        
        /// <summary>
        /// 32位浮点数类型
        /// </summary>
        public const string REAL = "REAL";
        
        /// <summary>
        /// 64位浮点数类型
        /// </summary>
        public const string LREAL = "LREAL";
        
        /// <summary>
        /// 字符串类型
        /// </summary>
        public const string STRING = "STRING";
    }
}
