// Stand-in for the Next web service SDK (F100NextSDK): the entities the methods carry, with the
// members the project sets; [Required] marks what the service refuses to take blank. Members
// named subs, tmids, areacodes, sosaledtl and so_saleguide hold JSON lists as text.
using System.ComponentModel.DataAnnotations;

namespace F100NextSDK
{
    /// <summary>One goods (style).</summary>
    public class next_en_style
    {
        [Required] public string code { get; set; }
        [Required] public string goodname { get; set; }
        public string goodstypecode { get; set; }
        public string goodstype { get; set; }
        public string subgoodstypecode { get; set; }
        public string subgoodstype { get; set; }
        public string xlgoodstypecode { get; set; }
        public string xlgoodstype { get; set; }
        public string goodsyear { get; set; }
        public string goodsseason { get; set; }
        public string goodsseasonno { get; set; }
        public int showyear { get; set; }
        public int showseason { get; set; }
        public int showcolor { get; set; }
        public int showsize { get; set; }
        public int showpattern { get; set; }
        public string initialprice { get; set; }
        public string price { get; set; }
        public string purchaseprice { get; set; }
        public string brand_code { get; set; }
        public string brand_name { get; set; }
        public string groupsizeno { get; set; }
        public string imgpath { get; set; }
        public string subs { get; set; }
        public string tmids { get; set; }
    }

    /// <summary>One department (depot).</summary>
    public class next_en_depot
    {
        [Required] public string code { get; set; }
        [Required] public string department { get; set; }
        public string depttypeid { get; set; }
        public string departmenttype { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string addr { get; set; }
        public string district { get; set; }
        public string contact { get; set; }
        public string tel { get; set; }
        public string location_x { get; set; }
        public string location_y { get; set; }
        public bool stopflag { get; set; }
        public int depot_level { get; set; }
        public string mayor { get; set; }
    }

    /// <summary>One shop guide; code is the department's.</summary>
    public class next_en_employee
    {
        [Required] public string empcode { get; set; }
        [Required] public string empname { get; set; }
        public string mobilphone { get; set; }
        [Required] public string code { get; set; }
        public string zw { get; set; }
        public bool stopflag { get; set; }
        public int sex { get; set; }
    }

    /// <summary>One VIP type.</summary>
    public class next_en_viptype
    {
        [Required] public string code { get; set; }
        [Required] public string name { get; set; }
        public int validterm { get; set; }
    }

    /// <summary>One colour.</summary>
    public class next_en_color
    {
        public int states { get; set; }
        [Required] public string colorid { get; set; }
        public string colorname { get; set; }
    }

    /// <summary>One size.</summary>
    public class next_en_size
    {
        public int states { get; set; }
        [Required] public string sizeid { get; set; }
        public string sizename { get; set; }
    }

    /// <summary>One size group and its sizes.</summary>
    public class next_en_sizegroup
    {
        public int states { get; set; }
        [Required] public string groupsizeno { get; set; }
        public string groupsizename { get; set; }
        public string subs { get; set; }
    }

    /// <summary>The stock of one barcode in one department.</summary>
    public class next_en_store
    {
        [Required] public string departmentno { get; set; }
        public string goodsno { get; set; }
        public string colorno { get; set; }
        public string sizeno { get; set; }
        public decimal price { get; set; }
        public decimal quantity { get; set; }
        public decimal sendableqty { get; set; }
        public decimal onlineqty { get; set; }
        [Required] public string barcode { get; set; }
        public int total_quantity { get; set; }
    }

    /// <summary>One VIP and its tickets.</summary>
    public class next_en_vip
    {
        [Required] public string code { get; set; }
        public string name { get; set; }
        public string viptypecode { get; set; }
        public string birthday { get; set; }
        public string cr_date { get; set; }
        public string lastbuy_date { get; set; }
        public string lastbuy_depot { get; set; }
        public int retail_cnt { get; set; }
        public decimal retail_spsums { get; set; }
        public decimal retail_fcalcsums { get; set; }
        [Required] public string mobile { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string cr_departmentno { get; set; }
        public string cr_guideno { get; set; }
        public string departmentno { get; set; }
        public string guideno { get; set; }
        public string registtime { get; set; }
        public decimal point { get; set; }
        public decimal depositamount { get; set; }
        public decimal realamount { get; set; }
        public decimal presentamount { get; set; }
        public int sex { get; set; }
        public string subs { get; set; }
    }

    /// <summary>The use of one VIP ticket.</summary>
    public class next_en_vipticket
    {
        [Required] public string ticket_code { get; set; }
        public int useflag { get; set; }
        public string use_date { get; set; }
        public string begdate { get; set; }
        public string enddate { get; set; }
    }

    /// <summary>One retail bill with its lines and guides.</summary>
    public class next_en_retail
    {
        [Required] public string billno { get; set; }
        public string saledate { get; set; }
        public int kind { get; set; }
        public string vipcode { get; set; }
        [Required] public string deptcode { get; set; }
        public int quantity { get; set; }
        public decimal baseamount { get; set; }
        public decimal purchaseamount { get; set; }
        public decimal totalamount { get; set; }
        public decimal salediscount { get; set; }
        public decimal totaldiscount { get; set; }
        public decimal discount { get; set; }
        public decimal deposit { get; set; }
        public decimal credit { get; set; }
        public decimal present { get; set; }
        public decimal pointmoney { get; set; }
        public decimal ticketmoney { get; set; }
        public decimal account { get; set; }
        public int point { get; set; }
        public string username { get; set; }
        public string source { get; set; }
        public string memo { get; set; }
        public string createtime { get; set; }
        public string creator { get; set; }
        public string modifytime { get; set; }
        public string modifier { get; set; }
        public int useflag { get; set; }
        public int minuspoint { get; set; }
        public int exchangepoint { get; set; }
        public int pointrate { get; set; }
        public decimal totalsaleamount { get; set; }
        public string promotions { get; set; }
        public int guidemanner { get; set; }
        public int paystatus { get; set; }
        public int paytype { get; set; }
        public decimal paymoney { get; set; }
        public string submitname { get; set; }
        public string submittime { get; set; }
        public int submitflag { get; set; }
        public decimal cashpay { get; set; }
        public string sosaledtl { get; set; }
        public string so_saleguide { get; set; }
    }

    /// <summary>The state of one wholesale order.</summary>
    public class next_en_customerorder
    {
        [Required] public string bill { get; set; }
        public int states { get; set; }
    }

    /// <summary>The seats (areacodes) of one barcode in one department.</summary>
    public class next_en_seat
    {
        [Required] public string deptcode { get; set; }
        [Required] public string barcode { get; set; }
        public string areacodes { get; set; }
    }

    /// <summary>One out-of-stock order with its receiver and lines.</summary>
    public class next_en_outstockorder
    {
        [Required] public string deptcode { get; set; }
        [Required] public string order_id { get; set; }
        public string address_id { get; set; }
        public string outstockorder_id { get; set; }
        public string address { get; set; }
        public string get_mobile { get; set; }
        public string get_name { get; set; }
        public string subs { get; set; }
    }

    /// <summary>A change to an out-of-stock order's sending: 1 new carrier, -1 cancelled.</summary>
    public class next_en_editorder
    {
        public int edit_flag { get; set; }
        [Required] public string next_sell_code { get; set; }
        public string set_date { get; set; }
        public string exp_name { get; set; }
        public string exp_number { get; set; }
        public string comment { get; set; }
    }

    /// <summary>The VIP asked for, by mobile.</summary>
    public class next_en_vipinfo
    {
        [Required] public string mobile { get; set; }
    }
}
