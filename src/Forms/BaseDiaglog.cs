namespace LORLENO.Public.Forms
{
    /// <summary>
    /// 对话框基类，调用方的新增、修改窗体由此派生
    /// </summary>
    public class BaseDiaglog : DevExpress.XtraEditors.XtraForm
    {
    }
}
