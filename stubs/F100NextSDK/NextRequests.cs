// Stand-in for the Next web service SDK (F100NextSDK): the request and response of each method.
namespace F100NextSDK
{
    /// <summary>A Next request: its data is the JSON of the entities the method takes.</summary>
    public abstract class NextRequest
    {
        public string data { get; set; }
    }

    /// <summary>A Next answer: Success (code "0") when taken, else msg says why; postValues is what was posted.</summary>
    public abstract class NextResponse
    {
        public bool Success { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
        /// <summary>The data the service answers with, if any.</summary>
        public object data { get; set; }
        public string postValues { get; set; }

        /// <summary>The reason the service gave.</summary>
        public string GetErrMsg() { return msg; }
    }

    public class NextUploadgoodsReques : NextRequest { }
    public class NextUploadgoodsResponse : NextResponse { }
    public class NextUploaddepartmentRequest : NextRequest { }
    public class NextUploaddepartmentResponse : NextResponse { }
    public class NextUploademployeeRequest : NextRequest { }
    public class NextUploademployeeResponse : NextResponse { }
    public class NextViptypeRequest : NextRequest { }
    public class NextViptypeResponse : NextResponse { }
    public class NextColorRequest : NextRequest { }
    public class NextColorResponse : NextResponse { }
    public class NextSizeRequest : NextRequest { }
    public class NextSizeResponse : NextResponse { }
    public class NextSizeGroupRequest : NextRequest { }
    public class NextSizeGroupResponse : NextResponse { }
    public class NextStoreRequest : NextRequest { }
    public class NextStoreResponse : NextResponse { }
    public class NextVipRequest : NextRequest { }
    public class NextVipResponse : NextResponse { }
    public class NextVipTicketsRequest : NextRequest { }
    public class NextVipTicketsResponse : NextResponse { }
    public class NextRetailRequest : NextRequest { }
    public class NextRetailResponse : NextResponse { }
    public class NextCustomerOrderRequest : NextRequest { }
    public class NextCustomerOrderResponse : NextResponse { }
    public class NextSeatRequest : NextRequest { }
    public class NextSeatResponse : NextResponse { }
    public class NextOutStockOrderRequest : NextRequest { }
    public class NextOutStockOrderResponse : NextResponse { }
    public class NextEditOrderRequest : NextRequest { }
    public class NextEditOrderResponse : NextResponse { }
    public class NextVipInfoRequest : NextRequest { }
    public class NextVipInfoResponse : NextResponse { }
}
