namespace VELNONIA.OzVisual
{
    /// <summary>
    /// 导出文件类型
    /// </summary>
    public enum ExportFileType
    {
        /// <summary>
        /// EXCEL_CSV格式
        /// </summary>
        ExcelCSV,

        /// <summary>
        /// 二进制格式
        /// </summary>
        BIN,
    }
}
