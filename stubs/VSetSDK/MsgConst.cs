// Stand-in for the V+ web service SDK (VSetSDK): the messages that head a refused upload.
namespace VSetSDK
{
    /// <summary>
    /// The head of the message logged when V+ refuses a post; the service's reason follows it.
    /// </summary>
    public static class MsgConst
    {
        public const string Msg001 = "V+店铺档案同步失败:";
        public const string Msg002 = "V+营业员档案同步失败:";
        public const string Msg003 = "V+款式档案同步失败:";
        public const string Msg004 = "V+BI款式标记同步失败:";
        public const string Msg005 = "V+订单发货状态回传失败:";
        public const string Msg006 = "V+订单取消发货状态回传失败:";
        public const string Msg007 = "V+订单收货状态回传失败:";
    }
}
