/*
 * Tests the data-sync calls through ApiGateway.Invoke. These cover single and batch archive posts,
 * order-state reports, queued uploads and the consumers of those messages. Outcomes are checked by
 * reading rows in API_LogMsg, where each post records its Typename, Status, ApiParam and
 * ApiResult, and by reading the queue files that outgoing messages are written to. The constructor
 * points the queue at a fresh temp directory and sets the server settings and parameters the calls
 * need. It also seeds a shared set of depot, style, clothing, employee and VIP rows that every
 * test builds on. Dispose clears the queue directory and the address-file setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Cloud.Public;
using Cloud.Public.Entity;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// Data sync with V+ and Next (BLSystemDataSync): archives and order states posted to the
    /// SDK stand-ins, uploads queued on the broker stand-in, and the consumers of those messages.
    /// </summary>
    public class DataSyncTests : IDisposable
    {
        private readonly TestDb db = new TestDb();
        /// <summary>
        /// The random suffix gives each test its own queue directory, so queue files never carry
        /// over between tests.
        /// </summary>
        private readonly string mq = Path.Combine(Path.GetTempPath(), "caldatix-mq-" + Guid.NewGuid().ToString("N"));

        private const string User = @"""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depotid"":""D01""}";

        public DataSyncTests()
        {
            // Environment variables are process-wide, so these settings are read by the gateway in
            // the same process. The queue directory set here is where the <type>.jsonl files
            // appear.
            Environment.SetEnvironmentVariable("CALDATIX_MQ_DIR", mq);
            Environment.SetEnvironmentVariable("FileServerUrl", "http://files.example");
            // The three parameters supply the endpoint addresses and the key. The style-attribute
            // rows map the st_dl and st_xl fields to lookup codes 1003 and 1004, which b_looksub
            // resolves to lookids 01 and 0101. Most tests rely on D01, ST1, K1 and E1 seeded here.
            db.Exec(@"INSERT INTO sys_params(code,value) VALUES('P1001019','http://vset.example/api'),('P1001020','k1'),('P1001026','http://next.example/api');
                INSERT INTO sys_style_attribute(name,filed,code) VALUES('款式大类','st_dl','1003'),('款式小类','st_xl','1004'),('款式布种','st_cloth','1005');
                INSERT INTO b_merchant(id,merchantid,s_name) VALUES('M1','M01','Shop Co');
                INSERT INTO view_dptype(d_type,typename) VALUES(1,'直营店');
                INSERT INTO b_depot(id,depotid,s_name,merchant_id,d_type,st_city,st_phone,states,ec_vs_set,ec_next_set,ec_next_stock) VALUES('D01','D01','East Shop','M1',1,'Hangzhou','0571-1',1,1,1,1);
                INSERT INTO b_style(id,styleid,s_name,st_dl,st_xl,st_cloth,j_cost,j_price,x_price,image_url,states,st_ec2,ec_next_set,rptsizegrp_id) VALUES('ST1','S001','Shirt','上衣','衬衫','棉',60,199,159,'s001.jpg',1,1,1,'G1');
                INSERT INTO b_looksub(id,code,lookid,name) VALUES('L1','1003','01','上衣'),('L2','1004','0101','衬衫');
                INSERT INTO b_color(id,colorid,colorname,states) VALUES('C1','01','白',1);
                INSERT INTO b_size(id,sizeid,sizename,showorder,states) VALUES('Z1','M','M',1,1);
                INSERT INTO b_sizegroup(id,code,name,states) VALUES('G1','G01','上衣码',1);
                INSERT INTO b_sizegroups(code,size_id) VALUES('G1','Z1');
                INSERT INTO b_clothing(id,clothingid,style_id,color_id,size_id,styleid,colorid,sizeid) VALUES('K1','S00101M','ST1','C1','Z1','S001','01','M');
                INSERT INTO b_employe(id,code,name,depot_id,states,sex,ec_vs_set,ec_next_set) VALUES('E1','E01','Bob','D01',1,1,0,0);
                INSERT INTO vip_type(id,code,name,states) VALUES('T1','01','金卡',1);");
        }

        public void Dispose()
        {
            db.Dispose();
            // Only CALDATIX_NEXT_VIPS is reset here, because
            // VipLogistics_MapsTheAddressesNextHoldsForTheOrdersVip sets it to a file inside the
            // queue directory that is deleted next.
            Environment.SetEnvironmentVariable("CALDATIX_NEXT_VIPS", null);
            if (Directory.Exists(mq)) Directory.Delete(mq, true);
        }

        private object Call(string api, string body = "")
        {
            // The user object is always included. An empty body sends only the user, and any other
            // body is appended after a comma, so it must be JSON members without braces.
            return CALDATIX.Host.ApiGateway.Invoke(api, "{" + User + (body == "" ? "" : "," + body) + "}");
        }

        /// <summary>The log rows of one kind of call, oldest first.</summary>
        private DbArray Log(string typename)
        {
            return db.Query("SELECT * FROM API_LogMsg WHERE Typename=@typename", new { typename });
        }

        /// <summary>The log row of the first batch a call posted.</summary>
        private DbObject Posted(string typename)
        {
            // Batch calls log each post with ApiId "1", "2" and so on. First throws if no post of
            // that kind was logged.
            return Log(typename).First(r => r.GetString("ApiId") == "1");
        }

        private JObject[] Queue(string type)
        {
            string file = Path.Combine(mq, type + ".jsonl");
            // Each queued message is one JSON object per line. A queue that was never written has
            // no file, so the method returns an empty array.
            return File.Exists(file) ? File.ReadAllLines(file).Select(JObject.Parse).ToArray() : new JObject[0];
        }

        [Fact]
        public void VPlusArchives_PostTheRowsAndLogEachPost()
        {
            // A single style post maps styleid to the posted code field and logs one row with
            // Status 1.
            Call("business.system.datasync.styleitem.set", @"""data"":{""styleid"":""S001"",""s_name"":""Shirt"",""x_price"":159,""st_ec2"":1}");
            var style = Log("F100同步款式档案至V+").Single();
            Assert.Equal(1, style.GetInt32("Status"));
            Assert.Contains(@"\""code\"":\""S001\""", style.GetString("ApiParam"));

            // The all-styles call posts every marked style and reports its success and failure
            // counts in MessageInfo. One style is seeded, so the counts are 1 and 0.
            var all = (CloudDataEntity)Call("business.system.datasync.stylevsetall.set");
            Assert.True(all.Success);
            Assert.Contains("成功1次,失败0次", all.MessageInfo);

            Call("business.system.datasync.depotitem.set", @"""data"":{""id"":""D01"",""depotid"":""D01"",""s_name"":""East Shop"",""ec_vs_set"":1}");
            // The posted depttype is the typename that view_dptype gives for the depot's d_type 1.
            Assert.Contains(@"\""depttype\"":\""直营店\""", Log("F100同步店铺档案至V+").Single().GetString("ApiParam"));
            Assert.True(((CloudDataEntity)Call("business.system.datasync.depotvsetall.set")).Success);

            Call("business.system.datasync.empitem.set", @"""data"":{""code"":""E01"",""name"":""Bob"",""depot_id"":""D01"",""states"":1,""ec_vs_set"":1}");
            // The employee's depot_id is posted as departmentid.
            Assert.Contains(@"\""departmentid\"":\""D01\""", Log("F100同步营业员档案至V+").Single().GetString("ApiParam"));
            var emps = (CloudDataEntity)Call("business.system.datasync.depotempvsetall.set",
                @"""data"":[{""id"":""E1"",""code"":""E01"",""name"":""Bob"",""depotid"":""D01"",""states"":1,""ec_vs_set"":0}]");
            Assert.Contains("成功1次", emps.MessageInfo);
            // After a successful batch post, the employee's ec_vs_set is set to 1 in b_employe,
            // although the request sent 0.
            Assert.Equal(1, db.Query("SELECT ec_vs_set FROM b_employe WHERE id='E1'").Single().GetInt32("ec_vs_set"));

            // The styles kept out of BI go as one list, joined by commas.
            db.Exec(@"INSERT INTO sys_params(code,value) VALUES('P1001023','http://vset.example/bi'),('P1001024','k2');
                UPDATE b_style SET by_notbi_sync = 1;
                INSERT INTO b_style(id,styleid,s_name,states,by_notbi_sync) VALUES('ST2','S002','Skirt',1,1),('ST3','S003','Coat',1,0)");
            // After this update, S001 and S002 have by_notbi_sync = 1 and S003 has 0. Only the
            // first two are sent, together in one goodsnos string.
            Call("business.system.datasync.stymaterial.set");
            var bi = Log("F100取消参与BI统计款式同步").Single();
            Assert.Equal(1, bi.GetInt32("Status"));
            Assert.Contains(@"\""goodsnos\"":\""S001,S002\""", bi.GetString("ApiParam"));
        }

        [Fact]
        public void VPlusOrderStates_SendCancelAndReceiveAreReported()
        {
            // The sale has d_type 7 and getstates 2. The earlier checks pass under these values,
            // while OrderStates_OnlyVPlusOrders_AndOnlyReceivedOnes_AreReported shows what other
            // values log.
            db.Exec(@"INSERT INTO u_sell(id,code,bill,d_type,setdepot_id,sure_name,getstates) VALUES('SL1','XS001','V9001',7,'D01','Ann',2);
                INSERT INTO u_sellsub(code,clothing_id,nums) VALUES('SL1','K1',2);
                INSERT INTO u_logistics(code,exp_name,exp_number) VALUES('SL1','SF','SF100')");
            string items = @"""items"":[""SL1""]";
            Call("business.system.datasync.sellsendstate.back", items);
            Call("business.system.datasync.sellcancelstate.back", items);
            Call("business.system.datasync.sellreceivestate.back", items);
            var sent = Log("F100回传V+订单发货状态").Single();
            // For an order-state report, ApiId holds the sale's bill number V9001 and ApiCode
            // holds its code XS001. Status is read back from SQLite as a long.
            Assert.Equal(new object[] { 1L, "V9001", "XS001" }, new[] { sent["Status"], sent["ApiId"], sent["ApiCode"] });
            // Each order line is sent as style, color and size codes taken from the b_clothing row
            // of K1, with the quantity 2.
            Assert.Contains(@"\""orderdtl\"":[{\""goodsno\"":\""S001\"",\""colorno\"":\""01\"",\""sizeno\"":\""M\"",\""qty\"":2}]", sent.GetString("ApiParam"));
            Assert.Equal(1, Log("F100回传V+订单取消发货状态").Single().GetInt32("Status"));
            Assert.Equal(1, Log("F100回传V+订单收货状态").Single().GetInt32("Status"));
        }

        [Fact]
        public void NextArchives_PostTheMarkedRows()
        {
            Call("business.system.datasync.styleitem.next", @"""data"":{""styleid"":""S001""}");
            string posted = Log("F100同步款式档案至Next").Single().GetString("ApiParam");
            // The category codes are the lookids that b_looksub gives for the style's st_dl and
            // st_xl values, through attribute codes 1003 and 1004.
            Assert.Contains(@"\""goodstypecode\"":\""01\"",\""goodstype\"":\""上衣\"",\""subgoodstypecode\"":\""0101\""", posted);
            // The image path joins FileServerUrl, the fixed styleimage folder and the style's
            // image_url.
            Assert.Contains(@"\""imgpath\"":\""http://files.example/UploadFiles/styleimage/s001.jpg\""", posted);

            foreach (var api in new[] { "stylenextall.set", "depotnextall.set", "depotnext.set", "viptypenext.set" })
            {
                Assert.True(((CloudDataEntity)Call("business.system.datasync." + api)).Success);
            }
            // Last picks the newest log row of the batch, which is the row that carries the
            // success count in ApiResult.
            Assert.Contains("成功1次", Log("F100同步全部标记的款至Next").Last().GetString("ApiResult"));
            Assert.Contains("成功1次", Log("F100同步全部标记的店铺至Next").Last().GetString("ApiResult"));
            Assert.Contains(@"\""name\"":\""金卡\""", Posted("F100同步店铺会员类型至Next").GetString("ApiParam"));

            Call("business.system.datasync.depotempnextall.set", @"""data"":[{""id"":""E1"",""code"":""E01"",""name"":""Bob"",""depotid"":""D01"",""states"":1,""sex"":1,""ec_next_set"":0}]");
            Assert.Contains(@"\""empcode\"":\""E01\""", Posted("F100同步全部标记的营业员档案至Next").GetString("ApiParam"));
            // As with V+, a successful batch marks the employee with ec_next_set = 1.
            Assert.Equal(1, db.Query("SELECT ec_next_set FROM b_employe WHERE id='E1'").Single().GetInt32("ec_next_set"));
        }

        [Fact]
        public void QueueUploads_SendMessagesAndRecordTheHistoryRun()
        {
            db.Exec(@"INSERT INTO vip_user(id,depot_id,mobtel) VALUES('V1','D01','13900000001'),('V2','D01','13900000002');
                INSERT INTO u_retail(id,code,depot_id,d_type,sure,sure_date) VALUES('R1','LS1','D01',1,1,'2024-05-02 10:00:00')");
            Call("business.system.datasync.vipusernext.set", @"""params"":{""depot_id"":""D01""}");
            // One message carries the ids of all VIPs of depot D01, here V1 and V2.
            Assert.Equal(new[] { "V1", "V2" }, Queue("RETAILTONEXT").Single()["items"].Values<string>());

            Call("business.system.datasync.colorsize.post");
            // A single colorsize.post call queues exactly one message each for colors, sizes and
            // size groups.
            Assert.All(new[] { "COLOR", "SIZE", "SIZEGROUP" }, t => Assert.Single(Queue(t)));

            Call("business.rabbitMQ.retail.tonext.history", @"""params"":{""begdate"":""2024-05-01"",""enddate"":""2024-05-31""}");
            // The history run finishes in the background, so the test polls for up to 100 × 100
            // ms, about ten seconds, for the queue file to appear.
            for (int i = 0; i < 100 && Queue("RETAILHISTORY").Length == 0; i++) Thread.Sleep(100);
            Assert.Equal(new[] { "R1" }, Queue("RETAILHISTORY").Single()["items"].Values<string>());
            // historyget returns the last run's range, which shows that the run was recorded with
            // the begin date it was given.
            var last = JObject.Parse(((CloudDataEntity)Call("business.rabbitMQ.retail.tonext.historyget")).Data);
            Assert.Equal("2024-05-01", (string)last["bdate"]);
            // A second run within the hour is refused with an exception.
            var again = Assert.Throws<Exception>(() => Call("business.rabbitMQ.retail.tonext.history", @"""params"":{""begdate"":""2024-05-01"",""enddate"":""2024-05-31""}"));
            Assert.Contains("间隔不能小于1小时", again.Message);
        }

        [Theory]
        [InlineData("business.rabbitMQ.color.tonext.do", "", "F100同步RabbitMQ颜色至Next", @"\""colorid\"":\""01\""")]
        [InlineData("business.rabbitMQ.size.tonext.do", "", "F100同步RabbitMQ尺码至Next", @"\""sizeid\"":\""M\""")]
        [InlineData("business.rabbitMQ.sizegroup.tonext.do", "", "F100同步RabbitMQ尺码组至Next", @"\""groupsizeno\"":\""G01\""")]
        [InlineData("business.rabbitMQ.depot.tonext.do", @"""ids"":""'D01'""", "F100同步RabbitMQ店铺至Next", @"\""code\"":\""D01\""")]
        [InlineData("business.rabbitMQ.style.tonext.do", @"""ids"":""'ST1'""", "F100同步RabbitMQ款至Next", @"S00101M")]
        [InlineData("business.rabbitMQ.emp.tonext.do", @"""ids"":""'E1'""", "F100同步RabbitMQ营业员档案至Next", @"\""empcode\"":\""E01\""")]
        [InlineData("business.rabbitMQ.stock.tonext.do", @"""ids"":""'K1'"",""depot_id"":""D01""", "F100同步RabbitMQ库存至Next", @"\""quantity\"":5.0")]
        [InlineData("business.rabbitMQ.viptype.tonext.do", "", "F100同步RabbitMQ会员类型至Next", @"\""code\"":\""01\""")]
        [InlineData("business.rabbitMQ.vipticket.tonext.do", @"""ids"":""'TK1'""", "F100同步RabbitMQ会员券使用至Next", @"\""begdate\"":\""2024-01-01 00:00:00\""")]
        [InlineData("business.rabbitMQ.customerorder.tonext.do", @"""ids"":""PF001"",""states"":2", "F100同步RabbitMQ批发订单状态至Next", @"\""bill\"":\""PF001\"",\""states\"":2")]
        [InlineData("business.rabbitMQ.vipuser.tonext.do", @"""ids"":""'V1'""", "F100同步RabbitMQ会员至Next", @"\""mobile\"":\""13900000001\""")]
        [InlineData("business.rabbitMQ.seat.tonext.do", @"""ids"":""'ST1'""", "F100同步RabbitMQ仓位至Next", @"\""barcode\"":\""S00101M\""")]
        [InlineData("business.outstock.orderedit.tonext.do", @"""ids"":""NX01"",""edit_flag"":1,""set_date"":""2024-05-02 10:00:00"",""exp_name"":""SF"",""exp_number"":""SF1""", "F100同步RabbitMQ缺货订单发货单至Next", @"\""exp_number\"":\""SF1\""")]
        public void QueuedMessages_AreUploadedToNext(string api, string ids, string typename, string posted)
        {
            // These rows feed the stock, ticket, VIP and seat consumers. D01 holds 5 of K1, which
            // is posted as quantity 5.0. Most ids are passed as quoted lists such as 'D01'.
            db.Exec(@"INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num,zt_num) VALUES('D01','K1',5,4,0);
                INSERT INTO b_clothingsub(code,tmid) VALUES('K1','TM1');
                INSERT INTO vip_ticktype(id,name,dtype) VALUES('TT1','NEXT现金券',1);
                INSERT INTO vip_ticketsub(id,code,ticktype_id,ticket_code,value,sure,begdate,enddate,ec_next) VALUES('TK1','TKT1','TT1','Q001',50,0,'2024-01-01','2024-12-31',1);
                INSERT INTO vip_user(id,depot_id,mobtel,vipcode,states) VALUES('V1','D01','13900000001','VIP001',1);
                INSERT INTO b_seat(id,seatid) VALUES('SE1','A-01'); INSERT INTO b_seatstyle(id,depot_id,style_id,defseat_id) VALUES('SS1','D01','ST1','SE1')");
            // ids holds the members of the params object, and an empty string sends empty params,
            // as the color, size, size group and VIP type cases do.
            var result = (CloudDataEntity)Call(api, @"""params"":{" + ids + "}");
            Assert.True(result.Success);
            var row = Posted(typename);
            Assert.Equal(1, row.GetInt32("Status"));
            Assert.Contains(posted, row.GetString("ApiParam"));
        }

        [Fact]
        public void VipUpload_SendsEachVipsLastPurchaseDepot()
        {
            // V1 bought at D01 and then, later, at D02. V2 bought only at D01.
            db.Exec(@"INSERT INTO b_depot(id,depotid,ec_next_set) VALUES('D02','D02',1);
                INSERT INTO vip_user(id,vipcode,viptype_id,depot_id,mobtel,states) VALUES('V1','VC1','T1','D01','13800000001',1),('V2','VC2','T1','D01','13800000002',1);
                INSERT INTO u_retail(id,depot_id,sure,sure_date,vipuser_id) VALUES('R1','D01',1,'2024-04-01','V1'),('R2','D02',1,'2024-05-03','V1'),('R3','D01',1,'2024-05-01','V2')");
            Call("business.rabbitMQ.vipuser.tonext.do", @"""params"":{""ids"":""'V1','V2'""}");
            string posted = Posted("F100同步RabbitMQ会员至Next").GetString("ApiParam");
            // lastbuy_depot is the depot of the latest confirmed retail sale, and retail_cnt
            // counts all of them: for V1, D02 and 2; for V2, D01 and 1.
            Assert.Contains(@"\""lastbuy_depot\"":\""D02\"",\""retail_cnt\"":2", posted);
            Assert.Contains(@"\""lastbuy_depot\"":\""D01\"",\""retail_cnt\"":1", posted);
        }

        [Fact]
        public void RetailQueue_UploadsTheSaleWithItsPointsAndPayments()
        {
            db.Exec(@"INSERT INTO u_retail(id,code,depot_id,d_type,sure) VALUES('R1','LS1','D01',1,1);
                INSERT INTO u_retailsub(code,clothing_id,nums,fcalcprice,vipcentum) VALUES('R1','K1',2,100,20);
                INSERT INTO u_retailskfs(code,skfs_id,sums,byfcalc) VALUES('R1','2011',0.5,1),('R1','2010',20,1),('R1','2001',179.5,1)");
            Call("business.rabbitMQ.retail.tonext.do", @"""params"":{""ids"":""'R1'""}");
            string posted = Posted("F100同步RabbitMQ零售单至Next").GetString("ApiParam");
            Assert.Contains(@"\""totaldiscount\"":0.5", posted);   // the rounding paid by payment 2011
            Assert.Contains(@"\""pointmoney\"":20", posted);       // and, on the same bill, the points paid by 2010
            Assert.Contains(@"\""point\"":20", posted);
            // paymoney is 200.0. Both the line (2 × 100) and the three payments (0.5 + 20 + 179.5)
            // add up to this value.
            Assert.Contains(@"\""paymoney\"":200.0", posted);
        }

        [Fact]
        public void OutStockOrder_NeedsTheOrder_BooksTheAdjustment_AndPostsItsLinesToNext()
        {
            // An order id with no u_order row raises ResultException, and its message ends with
            // that id.
            var e = Assert.Throws<ResultException>(() => Call("business.rabbitMQ.outstock.order.tonext.do", @"""params"":{""ids"":""O9""}"));
            Assert.Equal("原订单不存在：O9", e.Message);

            db.Exec(@"INSERT INTO u_order(id,depot_id,vipuser_id,cr_name) VALUES('O1','D01','V1','web');
                INSERT INTO u_ordersub(code,clothing_id,nums,x_price,discount,s_price,fcalcsums,by_stock_out) VALUES('O1','K1',2,159,0.9,143.1,286.2,1)");
            Call("business.rabbitMQ.outstock.order.tonext.do", @"""params"":{""ids"":""O1""}");
            // The call books one row in u_orderoutstock before posting.
            Assert.Single(db.Query("SELECT id FROM u_orderoutstock"));
            var posted = Posted("F100同步RabbitMQ缺货订单至Next");
            Assert.Equal(1, posted.GetInt32("Status"));
            Assert.Contains("S00101M", posted.GetString("ApiParam"));
            // The posted line carries the clothing code and its fcalcsums, 2 × 143.1 = 286.2.
            Assert.Contains("286.2", posted.GetString("ApiParam"));
        }

        [Fact]
        public void VipLogistics_MapsTheAddressesNextHoldsForTheOrdersVip()
        {
            db.Exec(@"INSERT INTO vip_user(id,depot_id,mobtel) VALUES('V1','D01','13900000001'),('V2','D01','13800000000');
                INSERT INTO u_order(id,depot_id,vipuser_id) VALUES('O1','D01','V1'),('O2','D01','V2')");
            Directory.CreateDirectory(mq);
            string vips = Path.Combine(mq, "vips.json");
            // The file holds the addresses for one mobile, matching V1's. defaultflag 1 marks A1
            // and 0 marks A2.
            File.WriteAllText(vips, @"[{""mobile"":""13900000001"",""adresslist"":[
                {""id"":""A1"",""receiver"":""Lily"",""phone"":""139"",""province"":""浙江"",""city"":""杭州"",""county"":""西湖"",""adress"":""文三路1号"",""defaultflag"":1},
                {""id"":""A2"",""receiver"":""Tom"",""phone"":""138"",""province"":""上海"",""city"":""上海"",""county"":""徐汇"",""adress"":""漕溪路2号"",""defaultflag"":0}]}]");
            // This variable points the lookup at the JSON file instead of a live service. Dispose
            // clears it again.
            Environment.SetEnvironmentVariable("CALDATIX_NEXT_VIPS", vips);
            var rows = JsonHelper.JsonToDbArray(((CloudDataEntity)Call("business.online.order.viplogistics.get", @"""params"":{""order_id"":""O1""}")).Data);
            // states is defaultflag, get_region joins province, city and county, and get_address
            // adds the street to that region.
            Assert.Equal(new[] { "1:A1:Lily:139:浙江杭州西湖:浙江杭州西湖文三路1号", "0:A2:Tom:138:上海上海徐汇:上海上海徐汇漕溪路2号" }, rows.Select(r =>
                string.Join(":", r.GetInt32("states"), r.GetString("get_id"), r.GetString("get_name"), r.GetString("get_mobile"), r.GetString("get_region"), r.GetString("get_address"))));
            // A mobile Next doesn't hold has no address.
            Assert.Equal("[]", ((CloudDataEntity)Call("business.online.order.viplogistics.get", @"""params"":{""order_id"":""O2""}")).Data);
            // An empty order_id is rejected with ResultException before any lookup.
            var e = Assert.Throws<ResultException>(() => Call("business.online.order.viplogistics.get", @"""params"":{""order_id"":""""}"));
            Assert.Equal("订单编号不能为空！", e.Message);
        }

        [Fact]
        public void RefusedUpload_IsLoggedMinusOne_AndRaisedOrCounted()
        {
            // One post: refused, logged with status -1 and raised with the post.
            var e = Assert.Throws<ResultException>(() => Call("business.system.datasync.styleitem.set", @"""data"":{""styleid"":""S002"",""s_name"":"""",""st_ec2"":1}"));
            // A blank s_name is refused, so the post is logged with Status −1 and the refusal text
            // as ApiResult.
            var row = Log("F100同步款式档案至V+").Single();
            Assert.Equal(-1, row.GetInt32("Status"));
            Assert.Equal("V+款式档案同步失败:第1条记录goodname不能为空", row.GetString("ApiResult"));
            // The single-post exception message is ApiResult, eight spaces, then the posted
            // ApiParam.
            Assert.Equal(row.GetString("ApiResult") + "        " + row.GetString("ApiParam"), e.Message);

            // A batch: the refused post is logged -1 and counted; a consumer then reports failure.
            db.Exec("UPDATE b_color SET colorid='' WHERE id='C1'");
            // A blank colorid makes the batch post fail. The batch doesn't throw; it returns
            // Success false with counts of 0 and 1.
            var result = (CloudDataEntity)Call("business.rabbitMQ.color.tonext.do");
            Assert.False(result.Success);
            Assert.Contains("成功0次,失败1次", result.MessageInfo);
            Assert.Equal("Next颜色同步失败:第1条记录colorid不能为空", Posted("F100同步RabbitMQ颜色至Next").GetString("ApiResult"));
        }

        [Theory]
        [InlineData("P1001019", "business.system.datasync.depotvsetall.set", "请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！")]
        [InlineData("P1001020", "business.system.datasync.depotvsetall.set", "请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！")]
        [InlineData("P1001026", "business.system.datasync.depotnextall.set", "请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！")]
        [InlineData("FileServerUrl", "business.system.datasync.stylenextall.set", "请检查配置文件中FileServerUrl款式图片路径是否设置！")]
        [InlineData("款式大类", "business.system.datasync.stylenextall.set", "请检查【系统参数】【P1001027 F100商品属性对应Next商品大类】是否设置！")]
        public void MissingAddressKeyOrSetting_GivesTheCodesMessage(string missing, string api, string message)
        {
            // A case names either a parameter code or a style-attribute name. Deleting by both
            // keys removes whichever one matches.
            db.Exec("DELETE FROM sys_params WHERE code=@missing; DELETE FROM sys_style_attribute WHERE name=@missing", new { missing });
            // FileServerUrl is an environment variable rather than a table row, so it is cleared
            // here instead.
            if (missing == "FileServerUrl") Environment.SetEnvironmentVariable("FileServerUrl", null);
            var result = (CloudDataEntity)Call(api);
            Assert.False(result.Success);
            // Each missing setting gives the same prefix, two CRLFs, then that setting's own
            // message, and Success false instead of an exception.
            Assert.Equal("\r\n\r\n同步出错" + message, result.MessageInfo);
        }

        [Fact]
        public void QueuedMessage_CarriesTypeUserParamsAndKeys_AndRunsItsConsumer()
        {
            db.Exec("INSERT INTO vip_user(id,depot_id,mobtel) VALUES('V1','D01','13900000001')");
            Call("business.system.datasync.vipusernext.set", @"""menu_id"":1020101,""params"":{""depot_id"":""D01""}");
            var message = Queue("RETAILTONEXT").Single();
            Assert.Equal("RETAILTONEXT", (string)message["type"]);
            Assert.Equal("u1", (string)message["user"]["id"]);
            Assert.Equal(1020101, (int)message["menu_id"]);
            Assert.Equal("D01", (string)message["params"]["depot_id"]);
            // The queued ids are a quoted list, which is the same form the consumers accept in
            // params.ids.
            Assert.Equal("'V1'", (string)message["params"]["ids"]);

            // A line is a request the gateway takes as it is.
            Call("business.system.datasync.colorsize.post");
            // A queued line is passed to the gateway unchanged, and its consumer accepts it as a
            // full request.
            var color = CALDATIX.Host.ApiGateway.Invoke("business.rabbitMQ.color.tonext.do", Queue("COLOR").Single().ToString());
            Assert.True(((CloudDataEntity)color).Success);
        }

        [Theory]
        [InlineData(1, 2, false, "不是原V+订单,不同步!", 0)]
        [InlineData(7, 1, true, "发货单未进行收货确认!", -1)]
        public void OrderStates_OnlyVPlusOrders_AndOnlyReceivedOnes_AreReported(int d_type, int getstates, bool raises, string result, int status)
        {
            // The first case uses d_type 1 with a received state. The second uses d_type 7 with
            // getstates 1. The sale in VPlusOrderStates_SendCancelAndReceiveAreReported has d_type
            // 7 and getstates 2 and logs Status 1.
            db.Exec("INSERT INTO u_sell(id,code,bill,d_type,setdepot_id,getstates) VALUES('SL1','XS001','V9001',@d_type,'D01',@getstates)", new { d_type, getstates });
            Action call = () => Call("business.system.datasync.sellreceivestate.back", @"""items"":[""SL1""]");
            // The d_type 1 case returns normally and logs Status 0. The not-received case both
            // raises and logs Status −1.
            if (raises) Assert.Throws<ResultException>(call); else call();
            var row = Log("F100回传V+订单收货状态").Single();
            Assert.Equal(new object[] { (long)status, result }, new[] { row["Status"], row["ApiResult"] });
        }
    }
}
