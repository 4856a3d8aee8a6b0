// Stand-in for the V+ web service SDK (VSetSDK): the entities the methods carry, with the
// members the project sets; [Required] marks what the service refuses to take blank.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace VSetSDK
{
    /// <summary>Goods to show or hide in BI: goodsnos is a comma list of style codes.</summary>
    public class en_bi_style
    {
        public int showflag { get; set; }
        [Required] public string goodsnos { get; set; }
    }

    /// <summary>One goods (style).</summary>
    public class en_style
    {
        [Required] public string code { get; set; }
        public string goodstypeid { get; set; }
        public string goodssubtypeid { get; set; }
        [Required] public string goodname { get; set; }
        public string initialprice { get; set; }
        public string price { get; set; }
        public string postage { get; set; }
        public string nouseticket { get; set; }
        public string nodiscount { get; set; }
        public string paybypoint { get; set; }
        public string integral { get; set; }
        public string nousepoint { get; set; }
        public string inputstoreflag { get; set; }
        public string onsell { get; set; }
        public string imgpath { get; set; }
    }

    /// <summary>One department (depot).</summary>
    public class en_depot
    {
        [Required] public string code { get; set; }
        [Required] public string department { get; set; }
        public string depttype { get; set; }
        public string districtid { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string addr { get; set; }
        public string contact { get; set; }
        public string tel { get; set; }
        public string location_x { get; set; }
        public string location_y { get; set; }
        public bool stopflag { get; set; }
    }

    /// <summary>One employee.</summary>
    public class en_employee
    {
        [Required] public string code { get; set; }
        [Required] public string name { get; set; }
        public string mobilphone { get; set; }
        [Required] public string departmentid { get; set; }
        public string zw { get; set; }
        public bool stopflag { get; set; }
    }

    /// <summary>An order sent: its number, carrier, warehouse and lines.</summary>
    public class en_v_order
    {
        [Required] public string orderno { get; set; }
        public string postname { get; set; }
        public string postno { get; set; }
        public string sendwarehouse { get; set; }
        public string sendemployee { get; set; }
        [Required] public List<en_v_orderdtl> orderdtl { get; set; }
    }

    /// <summary>One line of an order sent.</summary>
    public class en_v_orderdtl
    {
        [Required] public string goodsno { get; set; }
        public string colorno { get; set; }
        public string sizeno { get; set; }
        public int qty { get; set; }
    }

    /// <summary>An order received.</summary>
    public class en_v_receiveorder
    {
        [Required] public string orderno { get; set; }
    }

    /// <summary>An order whose sending is cancelled.</summary>
    public class en_v_cancelorder
    {
        [Required] public string orderno { get; set; }
    }
}
