// Stand-in for the V+ web service SDK (VSetSDK): its client VSetModel together with the service
// it posts to. No network: each call checks its request as the service would (address and key
// given, Data parses as the entities the method takes, required members filled), keeps what
// would be posted in the response's postValues, and answers code "0" or the reason it refuses.
using StubServices;

namespace VSetSDK
{
    /// <summary>
    /// The V+ client for one service address and key.
    /// </summary>
    public class VSetModel
    {
        private readonly string url;
        private readonly string key;

        public VSetModel(string url, string key)
        {
            this.url = url;
            this.key = key;
        }

        /// <summary>Flags the listed goods shown or hidden in V+ BI (one en_bi_style).</summary>
        public changegoodnosflagResponse changegoodnosflag(changegoodnosflagRequest req) { return Post<en_bi_style, changegoodnosflagResponse>("changegoodnosflag", req, false); }

        /// <summary>Uploads goods (a list of en_style).</summary>
        public uploadgoodsResponse uploadgoods(uploadgoodsReques req) { return Post<en_style, uploadgoodsResponse>("uploadgoods", req, true); }

        /// <summary>Uploads departments (a list of en_depot).</summary>
        public uploaddepartmentResponse uploaddepartment(uploaddepartmentRequest req) { return Post<en_depot, uploaddepartmentResponse>("uploaddepartment", req, true); }

        /// <summary>Uploads employees (a list of en_employee).</summary>
        public uploademployeeResponse uploademployee(uploademployeeRequest req) { return Post<en_employee, uploademployeeResponse>("uploademployee", req, true); }

        /// <summary>Reports an order sent (one en_v_order).</summary>
        public sendorderf100Respone sendorderf100(sendorderf100Request req) { return Post<en_v_order, sendorderf100Respone>("sendorderf100", req, false); }

        /// <summary>Reports an order received (one en_v_receiveorder).</summary>
        public receiveorderf100Respone receiveorderf100(receiveorderf100Request req) { return Post<en_v_receiveorder, receiveorderf100Respone>("receiveorderf100", req, false); }

        /// <summary>Reports an order's sending cancelled (one en_v_cancelorder).</summary>
        public cancelorderf100Respone cancelorderf100(cancelorderf100Request req) { return Post<en_v_cancelorder, cancelorderf100Respone>("cancelorderf100", req, false); }

        private R Post<T, R>(string method, VSetRequest req, bool list) where R : VSetResponse, new()
        {
            string reason = ServiceCheck.Url(url);
            if (reason == "" && string.IsNullOrWhiteSpace(key)) reason = "key不能为空";
            if (reason == "") reason = ServiceCheck.Data<T>(req.Data, list);
            return new R
            {
                code = reason == "" ? "0" : "1",
                msg = reason == "" ? "成功" : reason,
                postValues = ServiceCheck.PostValues(url, method, req.Data)
            };
        }
    }
}
