/*
 * Exercises the style query jobs and the barcode lookups through TestDb, and holds the Request
 * helper that QueryStockTests reuses. The constructor seeds style S1 (code ST001, brand BR1) with
 * two colours and three sizes, of which L is inactive. It also adds two size groups and two
 * clothing barcodes, and grants brand BR1 to user u1. Each test calls a job by name and decodes
 * its Data, and Object wraps calls whose Data is a single JSON object. Several tests call twice
 * with a database change in between, so an unchanged answer shows that it came from the cache
 * rather than the tables.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The style query jobs (colours, sizes, size groups, images, sell-through) and the barcode
    /// lookups, with their Redis cache.
    /// </summary>
    public class QueryStyleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh database with the
        /// seed rows.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public QueryStyleTests()
        {
            // C2 is inserted before C1 but has stylecolor 2, and Z2 comes before Z1, so results in
            // style-colour or showorder order differ from insert order; Z3 (states 0) is the
            // inactive size, and 6900001 and 6900002 are the barcodes of K1 and K2.
            db.Exec(@"INSERT INTO b_style(id,styleid,s_name,brand_id,image_url,rptsizegrp_id,x_price) VALUES('S1','ST001','Shirt','BR1','st.jpg','G1',99);
                INSERT INTO b_color(id,colorid,colorname) VALUES('C1','01','Red'),('C2','02','Blue');
                INSERT INTO b_size(id,sizeid,sizename,showorder) VALUES('Z1','S','Small',1),('Z2','M','Medium',2),('Z3','L','Large',3);
                INSERT INTO b_stylesubc(style_id,color_id,stylecolor,image_url) VALUES('S1','C2',2,NULL),('S1','C1',1,'st-01.jpg');
                INSERT INTO b_stylesubs(style_id,size_id,states) VALUES('S1','Z2',1),('S1','Z1',1),('S1','Z3',0);
                INSERT INTO b_sizegroup(id,code,name,showorder) VALUES('G1','G1','Tops',1),('G2','G2','Bottoms',2);
                INSERT INTO b_sizegroups(code,size_id,rptsize_id) VALUES('G1','Z1','R1'),('G1','Z2','R2'),('G2','Z3','R3');
                INSERT INTO b_clothing(id,clothingid,style_id,color_id,size_id,styleid,colorid,sizeid) VALUES
                    ('K1','ST00101S','S1','C1','Z1','ST001','01','S'),('K2','ST00101M','S1','C1','Z2','ST001','01','M');
                INSERT INTO b_clothingsub(code,tmid,clothingid) VALUES('K1','6900001','ST00101S'),('K2','6900002','ST00101M');
                INSERT INTO plat_user_brand(user_id,brand_id,selection) VALUES('u1','BR1',1)");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Builds the envelope: user of the given id and type, named Ann, at depot D01 and merchant
        /// M1, menu_id 0, then params and, only when data is given, a data member; both are spliced
        /// in as raw JSON text, so they must already be valid JSON.
        /// </summary>
        internal static string Request(string paramsJson, string data = null, int type = 1, string user = "u1")
        {
            return @"{""user"":{""id"":""" + user + @""",""name"":""Ann"",""type"":" + type + @",""depotid"":""D01"",""merchant_id"":""M1""},""menu_id"":0,""params"":"
                + paramsJson + (data == null ? "" : @",""data"":" + data) + "}";
        }

        private DbObject Object(string api, string paramsJson, string data = null)
        {
            return JsonHelper.JsonToDbObject(db.Call(api, Request(paramsJson, data)).Data);
        }

        [Fact]
        public void StyleColours_ByStyleCode_InStyleColourOrder()
        {
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.stylesubc.att.get", Request(@"{""style_id"":""ST001""}")).Data);
            // Colours are found by the style code ST001 and ordered by stylecolor, so Red (1)
            // comes before Blue (2) although Blue was inserted first; Red brings its own image.
            Assert.Equal(new[] { "Red", "Blue" }, rows.Select(r => r.GetString("color_name")));
            Assert.Equal("st-01.jpg", rows[0].GetString("image_url"));
        }

        [Fact]
        public void StyleAttr_ReturnsTheStylesRow()
        {
            var style = Object("system.query.style.attr.get", @"{""style_id"":""ST001""}");
            Assert.Equal("S1", style.GetString("id"));
            Assert.Equal(99m, style.GetDecimal("x_price"));
        }

        [Fact]
        public void ColorSize_GivesTheColoursAndTheActiveSizesInOrder()
        {
            // This job takes the style's id, S1, not its code.
            var dbo = Object("system.query.style.colorsize.get", @"{""id"":""S1""}");
            Assert.Equal(2, JsonHelper.JsonToDbArray(dbo.GetString("style_color")).Count);
            var sizes = JsonHelper.JsonToDbArray(dbo.GetString("style_size"));
            // L is left out because its states is 0, and the order numbers 1 and 2 come from
            // b_size.showorder.
            Assert.Equal(new[] { "S", "M" }, sizes.Select(r => r.GetString("sizeid")));
            Assert.Equal(new[] { 1, 2 }, sizes.Select(r => r.GetInt32("size_order")));
        }

        [Fact]
        public void SizeGroupSel_LaysTheStylesGroupOutByRowAndColumn()
        {
            // No parameters are passed; the two sizes of group G1 fill one row of two columns,
            // under keys R1C1 and R1C2.
            var dbo = Object("system.query.style.sizegrp.sel", "{}");
            Assert.Equal(2, dbo.GetInt32("size_col_max"));
            Assert.Equal(1, dbo.GetInt32("size_row_max"));
            Assert.Equal(@"{""R1C1"":""S"",""R1C2"":""M""}", dbo.GetString("size_data"));
        }

        [Fact]
        public void SizeGroupList_GivesEachCellsSizeAndReportSize()
        {
            // Passing both groups gives two rows: R1C2 is G1's second size M, and S2B1 holds R3,
            // the report size mapped to G2's only size.
            var dbo = Object("system.query.style.sizegrplist.get", "{}", @"[{""sys_rptsizegrp_id"":""G1""},{""sys_rptsizegrp_id"":""G2""}]");
            Assert.Equal(2, dbo.GetInt32("size_row_max"));
            var cells = JsonHelper.JsonToDbObject(dbo.GetString("size_data"));
            Assert.Equal("M", cells.GetString("R1C2"));
            Assert.Equal("R3", cells.GetString("S2B1"));
        }

        [Theory]
        [InlineData(@"{""style_id"":""S1""}")]
        [InlineData(@"{""style_id"":"" "",""styleid"":""ST001""}")]
        public void StyleSize_ByIdOrFallingBackToStyleid(string param)
        {
            // A style_id of a single space counts as blank, so the job falls back to the code in
            // styleid; either way the inactive L is left out.
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.style.size.get", Request(param)).Data);
            Assert.Equal(new[] { "Small", "Medium" }, rows.Select(r => r.GetString("size_name")));
        }

        [Fact]
        public void ImageUrl_StyleImageIsCached_ColourImageFallsBackToTheStyles()
        {
            Assert.Equal("st.jpg", db.Call("system.query.style.imageurl.get", Request(@"{""style_field_name"":""ST001""}")).Data);
            db.Exec("UPDATE b_style SET image_url = 'new.jpg'");
            // After the update the style-only request still gives st.jpg, so it is served from the
            // cache.
            Assert.Equal("st.jpg", db.Call("system.query.style.imageurl.get", Request(@"{""style_field_name"":""ST001""}")).Data);
            Assert.Equal("st-01.jpg", db.Call("system.query.style.imageurl.get", Request(@"{""style_field_name"":""ST001"",""color_field_name"":""01""}")).Data);
            // Colour 02's image is NULL, so the style's image is used, and here it is read fresh
            // as new.jpg.
            Assert.Equal("new.jpg", db.Call("system.query.style.imageurl.get", Request(@"{""style_field_name"":""ST001"",""color_field_name"":""02""}")).Data);
            // A blank style code gives an empty string rather than an error.
            Assert.Equal("", db.Call("system.query.style.imageurl.get", Request(@"{""style_field_name"":""""}")).Data);
        }

        [Fact]
        public void ProduceSale_GivesStockedInSoldAndTheirRatio()
        {
            // Only confirmed receipt I1 counts, 10 + 6 = 16 stocked in, while unconfirmed I2's 50
            // is left out; 4 are sold, so the ratio is 4 / 16 = 25.
            db.Exec(@"INSERT INTO u_indepot(id,sure) VALUES('I1',1),('I2',0);
                INSERT INTO u_indepotsub(id,code,clothing_id,nums) VALUES('L1','I1','K1',10),('L2','I1','K2',6),('L3','I2','K1',50);
                INSERT INTO u_retail(id,depot_id,sure,sure_date) VALUES('R1','D01',1,'2026-01-02');
                INSERT INTO u_retailsub(code,clothing_id,nums) VALUES('R1','K1',4)");
            var dbo = Object("system.query.styproducesale.get", @"{""style_id"":""ST001""}");
            Assert.Equal(16m, dbo.GetDecimal("produce_nums"));
            Assert.Equal(4m, dbo.GetDecimal("sell_nums"));
            Assert.Equal(25m, dbo.GetDecimal("sale_rate"));
        }

        [Theory]
        [InlineData("system.query.stylesubc.att.get", "", "款式编码不能为空！")]
        [InlineData("system.query.style.attr.get", "ST 001;", "款式编号格式不正确！")]
        [InlineData("system.query.styproducesale.get", "ST'01", "款式编码格式不正确！")]
        public void StyleCode_BlankOrBadlyFormed_IsRefusedBeforeAnyDatabaseWork(string api, string code, string message)
        {
            // b_style is dropped first, so a job that touched the database before checking the
            // code would fail with another error and the message would not match.
            db.Exec("DROP TABLE b_style");
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(@"{""style_id"":""" + code + @"""}")));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void Barcode_SecondCallIsServedFromTheCache_AnUnknownOneTagsMinusOne()
        {
            var first = db.Call("system.query.clothing.tminput.get", Request(@"{""clothing"":""6900001""}"));
            Assert.Equal("ST00101S", JsonHelper.JsonToDbObject(first.Data).GetString("clothingid"));
            // With the barcode rows gone, an unchanged second answer can only come from the cache.
            db.Exec("DELETE FROM b_clothingsub");
            Assert.Equal(first.Data, db.Call("system.query.clothing.tminput.get", Request(@"{""clothing"":""6900001""}")).Data);
            // 6900002 was never asked for before, so it misses the cache; with its row gone, the
            // call comes back with Tag -1.
            Assert.Equal(-1, db.Call("system.query.clothing.tminput.get", Request(@"{""clothing"":""6900002""}")).Tag);
        }

        [Fact]
        public void ScannedBarcode_GivesClothingCodeAndStyle_ThenFromTheCache()
        {
            var r = db.Call("system.query.clothing.tmid.get", Request(@"{""tmid"":""6900002""}"));
            // Data carries the clothing code, MessageInfo the clothing id, and Value the style
            // code.
            Assert.Equal(("ST00101M", "K2", "ST001"), (r.Data, r.MessageInfo, (string)r.Value));
            db.Exec("DELETE FROM b_clothingsub");
            Assert.Equal("ST00101M", db.Call("system.query.clothing.tmid.get", Request(@"{""tmid"":""6900002""}")).Data);
        }

        [Fact]
        public void ScannedBarcode_OfABrandNotTheUsers_GivesNothing()
        {
            // u2 has no plat_user_brand row, so the barcode of a BR1 style gives an empty string.
            Assert.Equal("", db.Call("system.query.clothing.tmid.get", Request(@"{""tmid"":""6900001""}", user: "u2")).Data);
        }
    }
}
