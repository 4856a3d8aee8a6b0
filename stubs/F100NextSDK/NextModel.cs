// Stand-in for the Next web service SDK (F100NextSDK): its client NextModel together with the
// service it posts to. No network: each call checks its request as the service would (address
// given, data parses as the entities the method takes, required members filled), keeps what
// would be posted in the response's postValues, and answers Success or the reason it refuses.
// Next's VIPs, which the VIP lookup answers from, are a JSON file named by CALDATIX_NEXT_VIPS.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StubServices;

namespace F100NextSDK
{
    /// <summary>
    /// The Next client for one service address (and key, which the project passes blank).
    /// </summary>
    public class NextModel
    {
        private readonly string url;

        /// <summary>The key is taken as the SDK takes it; the Next service asks for none.</summary>
        public NextModel(string url, string key)
        {
            this.url = url;
        }

        /// <summary>Uploads goods (a list of next_en_style).</summary>
        public NextUploadgoodsResponse NextUploadgoods(NextUploadgoodsReques req) { return Post<next_en_style, NextUploadgoodsResponse>("uploadgoods", req, true); }

        /// <summary>Uploads departments (a list of next_en_depot).</summary>
        public NextUploaddepartmentResponse NextUploaddepartment(NextUploaddepartmentRequest req) { return Post<next_en_depot, NextUploaddepartmentResponse>("uploaddepartment", req, true); }

        /// <summary>Uploads shop guides (a list of next_en_employee).</summary>
        public NextUploademployeeResponse NextUploademployee(NextUploademployeeRequest req) { return Post<next_en_employee, NextUploademployeeResponse>("uploademployee", req, true); }

        /// <summary>Uploads VIP types (a list of next_en_viptype).</summary>
        public NextViptypeResponse NextViptype(NextViptypeRequest req) { return Post<next_en_viptype, NextViptypeResponse>("viptype", req, true); }

        /// <summary>Uploads colours (a list of next_en_color).</summary>
        public NextColorResponse NextColor(NextColorRequest req) { return Post<next_en_color, NextColorResponse>("color", req, true); }

        /// <summary>Uploads sizes (a list of next_en_size).</summary>
        public NextSizeResponse NextSize(NextSizeRequest req) { return Post<next_en_size, NextSizeResponse>("size", req, true); }

        /// <summary>Uploads size groups (a list of next_en_sizegroup).</summary>
        public NextSizeGroupResponse NextSizeGroup(NextSizeGroupRequest req) { return Post<next_en_sizegroup, NextSizeGroupResponse>("sizegroup", req, true); }

        /// <summary>Uploads stock (a list of next_en_store).</summary>
        public NextStoreResponse NextStore(NextStoreRequest req) { return Post<next_en_store, NextStoreResponse>("store", req, true); }

        /// <summary>Uploads VIPs (a list of next_en_vip).</summary>
        public NextVipResponse NextVip(NextVipRequest req) { return Post<next_en_vip, NextVipResponse>("vip", req, true); }

        /// <summary>Uploads the use of VIP tickets (a list of next_en_vipticket).</summary>
        public NextVipTicketsResponse NextVipTickettype(NextVipTicketsRequest req) { return Post<next_en_vipticket, NextVipTicketsResponse>("viptickets", req, true); }

        /// <summary>Uploads retail bills (a list of next_en_retail).</summary>
        public NextRetailResponse RetailToNext(NextRetailRequest req) { return Post<next_en_retail, NextRetailResponse>("retail", req, true); }

        /// <summary>Uploads wholesale order states (a list of next_en_customerorder).</summary>
        public NextCustomerOrderResponse CustomerOrderToNext(NextCustomerOrderRequest req) { return Post<next_en_customerorder, NextCustomerOrderResponse>("customerorder", req, true); }

        /// <summary>Uploads the seats of barcodes (a list of next_en_seat).</summary>
        public NextSeatResponse SeatToNext(NextSeatRequest req) { return Post<next_en_seat, NextSeatResponse>("seat", req, true); }

        /// <summary>Uploads out-of-stock orders (a list of next_en_outstockorder).</summary>
        public NextOutStockOrderResponse OutStockOrderToNext(NextOutStockOrderRequest req) { return Post<next_en_outstockorder, NextOutStockOrderResponse>("outstockorder", req, true); }

        /// <summary>Uploads changes to out-of-stock orders' sending (a list of next_en_editorder).</summary>
        public NextEditOrderResponse EditOrderToNext(NextEditOrderRequest req) { return Post<next_en_editorder, NextEditOrderResponse>("editorder", req, true); }

        /// <summary>
        /// Asks for a VIP's information (one next_en_vipinfo). Next's VIPs are the JSON list in the
        /// file named by CALDATIX_NEXT_VIPS ({"mobile", "adresslist": [...]} each); a request that
        /// passes the check is answered with the VIP of its mobile, or no data when there is none.
        /// </summary>
        public NextVipInfoResponse GetVipInfoFromNext(NextVipInfoRequest req)
        {
            NextVipInfoResponse res = Post<next_en_vipinfo, NextVipInfoResponse>("vipinfo", req, false);
            string file = Environment.GetEnvironmentVariable("CALDATIX_NEXT_VIPS");
            if (res.Success && !string.IsNullOrEmpty(file))
            {
                string mobile = JsonConvert.DeserializeObject<next_en_vipinfo>(req.data).mobile;
                JToken vip = JArray.Parse(File.ReadAllText(file)).FirstOrDefault(v => (string)v["mobile"] == mobile);
                if (vip != null) res.data = vip.ToString(Formatting.None);
            }
            return res;
        }

        private R Post<T, R>(string method, NextRequest req, bool list) where R : NextResponse, new()
        {
            string reason = ServiceCheck.Url(url);
            if (reason == "") reason = ServiceCheck.Data<T>(req.data, list);
            return new R
            {
                Success = reason == "",
                code = reason == "" ? "0" : "1",
                msg = reason == "" ? "成功" : reason,
                postValues = ServiceCheck.PostValues(url, method, req.data)
            };
        }
    }
}
