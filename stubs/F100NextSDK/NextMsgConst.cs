// Stand-in for the Next web service SDK (F100NextSDK): the messages that head a refused upload.
namespace F100NextSDK
{
    /// <summary>
    /// The head of the message logged when Next refuses a post; the service's reason follows it.
    /// </summary>
    public static class NextMsgConst
    {
        public const string Msg001 = "Next店铺档案同步失败:";
        public const string Msg002 = "Next营业员档案同步失败:";
        public const string Msg003 = "Next商品档案同步失败:";
        public const string Msg009 = "Next数据同步失败:";
        public const string Msg0010 = "Next库存同步失败:";
        public const string Msg0011 = "Next颜色同步失败:";
        public const string Msg0012 = "Next尺码同步失败:";
        public const string Msg0013 = "Next尺码组同步失败:";
        public const string Msg0015 = "Next单据同步失败:";
    }
}
