/*
 * Rebuilds a scanned document's detail, style and header rows inside one transaction, exposed as
 * two API operations. UpdateScanDetail picks one of four document families from the request's
 * menuid. When that family's count check passes, it writes each row's nums back to the sub table
 * by clothing_id, deletes and regenerates the style rows, and copies the recomputed totals into
 * the header. It then calls DeleteTmcz. UpdateScanIndepot runs the receipt steps without a count
 * check and refreshes the header through BLRefreshSummary. It then copies any rows from
 * getIndepotScanCySub into a newly created receipt. Every call in a path shares one DbBase, and
 * nothing commits until the whole path has run.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.Entity.formcheck;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess.formcheckupdate;
using Cloud.DataService.BusinessLogic;


namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    [ApiAttr("条码扫描-参照单据扫描明细修正-业务处理")]
    public class BLTmczTableUpdate: BaseBusiness
    {
        [ApiAttr("business.system.scan.detail.edit", "参照单据扫描明细修正")]
        public void UpdateScanDetail()
        {
            // Both values come from the request. Each if below tests different menuid values, so
            // at most one branch runs, and an unmatched menuid commits an empty transaction.
            int menuid = self.Get("menuid").ToInt32();
            string id = self.Get("id").Value;
            
            using (DbBase lincq = self.GetDbBase())
            {
                // The transaction spans the whole branch, so the sub updates, style rebuild,
                // header update and DeleteTmcz become visible together at Commit.
                lincq.BeginTransaction();

                if (menuid == 1020109)
                {
                    DATmczTableUpdate datk = new DATmczTableUpdate();
                    // When the count check fails the branch does nothing and the document is left
                    // untouched.
                    if (datk.CheckIndepotCount(lincq, id))
                    {
                        // Each row supplies a clothing_id and nums. nums is passed as a string and
                        // applied to that clothing_id's sub row in this document.
                        DbArray rows = datk.GetIndepotSub(lincq, id);
                        foreach (var item in rows)
                        {
                            var ap = new { nums = item.GetString("nums") };
                            datk.UpdateIndepotSub(lincq, ap, item.GetString("clothing_id"), id);
                        }

                        // The old style rows are deleted before the style summary is read and
                        // re-added, so the rows inserted by AddIndepotStyle do not sit alongside
                        // the previous ones.
                        datk.DeleteIndepotSub(lincq, id);
                        datk.DeleteIndepotStyle(lincq, id);

                        DbArray drowsStyle = datk.GetIndepotStyleSummary(lincq, id);
                        foreach (var item in drowsStyle)
                        {
                            // The box id gets an L prefix and is left-padded with zeros to five
                            // characters. For example, "42" becomes "L00042", while "123456",
                            // already longer than five, becomes "L123456".
                            var ap = new { id = item.GetString("id"), code = id, boxid = "L" + item.GetString("boxid").PadLeft(5, '0'),
                                style_id = item.GetValue("style_id"),
                                nums = item.GetValue("nums"),
                                j_cost = item.GetValue("j_cost"),
                                j_price = item.GetValue("j_price"),
                                x_price = item.GetValue("x_price"),
                                discount = item.GetValue("discount"),
                                s_price = item.GetValue("s_price"),
                                comment = item.GetValue("comment")
                                };
                            datk.AddIndepotStyle(lincq, ap);
                        }

                        // Header totals are read only after the style rows are rebuilt, and all
                        // five fields are written back with UpdateIndepotSummany exactly as
                        // returned.
                        DbObject row = datk.GetIndepotSummany(lincq, id);
                        var ap2 = new { znums = row.GetValue("znums"),
                            spsums = row.GetValue("spsums"),
                            jcsums = row.GetValue("jcsums"),
                            xpsums = row.GetValue("xpsums"),
                            jpsums = row.GetValue("jpsums") };

                        datk.UpdateIndepotSummany(lincq, ap2, id);

                        // DeleteTmcz comes last, after every detail and header row of the document
                        // has been rewritten.
                        datk.DeleteTmcz(lincq, id);
                    }
                }
                
                // Same steps as the receipt branch, using the Outdepot calls.
                if (menuid == 1020111)
                {
                    DATmczTableUpdate datk = new DATmczTableUpdate();
                    if (datk.CheckOutdepotCount(lincq, id))
                    {
                        DbArray rows = datk.GetOutdepotSub(lincq, id);
                        foreach (var item in rows)
                        {
                            var ap = new { nums = item.GetString("nums") };
                            datk.UpdateOutdepotSub(lincq, ap, item.GetString("clothing_id"), id);
                        }

                        datk.DeleteOutdepotSub(lincq, id);
                        datk.DeleteOutdepotStyle(lincq, id);

                        DbArray drowsStyle = datk.GetOutdepotStyleSummary(lincq, id);
                        foreach (var item in drowsStyle)
                        {
                            var ap = new { id = item.GetString("id"), code = id, boxid = "L" + item.GetString("boxid").PadLeft(5, '0'),
                                style_id = item.GetValue("style_id"),
                                nums = item.GetValue("nums"),
                                j_cost = item.GetValue("j_cost"),
                                j_price = item.GetValue("j_price"),
                                x_price = item.GetValue("x_price"),
                                discount = item.GetValue("discount"),
                                s_price = item.GetValue("s_price"),
                                comment = item.GetValue("comment")
                                };
                            datk.AddOutdepotStyle(lincq, ap);
                        }

                        DbObject row = datk.GetOutdepotSummany(lincq, id);
                        var ap2 = new { znums = row.GetValue("znums"),
                            spsums = row.GetValue("spsums"),
                            jcsums = row.GetValue("jcsums"),
                            xpsums = row.GetValue("xpsums"),
                            jpsums = row.GetValue("jpsums") };

                        datk.UpdateOutdepotSummany(lincq, ap2, id);

                        datk.DeleteTmcz(lincq, id);
                    }
                }

                // Two menuid values lead to the same MoveSet steps.
                if (menuid == 1022003 || menuid == 2001006)
                {
                    DATmczTableUpdate datk = new DATmczTableUpdate();
                    if (datk.CheckMoveSetCount(lincq, id))
                    {
                        DbArray rows = datk.GetMoveSetSub(lincq, id);
                        foreach (var item in rows)
                        {
                            var ap = new { nums = item.GetString("nums") };
                            datk.UpdateMoveSetSub(lincq, ap, item.GetString("clothing_id"), id);
                        }

                        datk.DeleteMoveSetSub(lincq, id);
                        datk.DeleteMoveSetStyle(lincq, id);

                        DbArray drowsStyle = datk.GetMoveSetStyleSummary(lincq, id);
                        foreach (var item in drowsStyle)
                        {
                            var ap = new { id = item.GetString("id"), code = id, boxid = "L" + item.GetString("boxid").PadLeft(5, '0'),
                                style_id = item.GetValue("style_id"),
                                nums = item.GetValue("nums"),
                                j_cost = item.GetValue("j_cost"),
                                j_price = item.GetValue("j_price"),
                                x_price = item.GetValue("x_price"),
                                discount = item.GetValue("discount"),
                                s_price = item.GetValue("s_price"),
                                comment = item.GetValue("comment")
                                };
                            datk.AddMoveSetStyle(lincq, ap);
                        }

                        DbObject row = datk.GetMoveSetSummany(lincq, id);
                        var ap2 = new { znums = row.GetValue("znums"),
                            spsums = row.GetValue("spsums"),
                            jcsums = row.GetValue("jcsums"),
                            xpsums = row.GetValue("xpsums"),
                            jpsums = row.GetValue("jpsums") };

                        datk.UpdateMoveSetSummany(lincq, ap2, id);

                        datk.DeleteTmcz(lincq, id);
                    }
                }

                // Two menuid values lead to the same MSellSet steps, which also end with
                // DeleteTmcz.
                if (menuid == 1022005 || menuid == 2001008)
                {
                    DATmczTableUpdate datk = new DATmczTableUpdate();
                    if (datk.CheckMSellSetCount(lincq, id))
                    {
                        DbArray rows = datk.GetMSellSetSub(lincq, id);
                        foreach (var item in rows)
                        {
                            var ap = new { nums = item.GetString("nums") };
                            datk.UpdateMSellSetSub(lincq, ap, item.GetString("clothing_id"), id);
                        }

                        datk.DeleteMSellSetSub(lincq, id);
                        datk.DeleteMSellSetStyle(lincq, id);

                        DbArray drowsStyle = datk.GetMSellSetStyleSummary(lincq, id);
                        foreach (var item in drowsStyle)
                        {
                            var ap = new { id = item.GetString("id"), code = id, boxid = "L" + item.GetString("boxid").PadLeft(5, '0'),
                                style_id = item.GetValue("style_id"),
                                nums = item.GetValue("nums"),
                                j_cost = item.GetValue("j_cost"),
                                j_price = item.GetValue("j_price"),
                                x_price = item.GetValue("x_price"),
                                discount = item.GetValue("discount"),
                                s_price = item.GetValue("s_price"),
                                comment = item.GetValue("comment")
                                };
                            datk.AddMSellSetStyle(lincq, ap);
                        }

                        DbObject row = datk.GetMSellSetSummany(lincq, id);
                        var ap2 = new { znums = row.GetValue("znums"),
                            spsums = row.GetValue("spsums"),
                            jcsums = row.GetValue("jcsums"),
                            xpsums = row.GetValue("xpsums"),
                            jpsums = row.GetValue("jpsums") };

                        datk.UpdateMSellSetSummany(lincq, ap2, id);

                        datk.DeleteTmcz(lincq, id);
                    }
                }
                // Commit is reached only if every step of the chosen branch returned without
                // throwing.
                lincq.Commit();
            }
        }

        [ApiAttr("business.system.scan.indepot.edit", "入库单扫码明细修正")]
        public void UpdateScanIndepot()
        {
            string id = self.Get("id").Value;
            // id is checked with VarIsEmpty before the connection is opened.
            self.VarIsEmpty("单据编号", id);
            
            using (DbBase lincq = self.GetDbBase())
            {
                lincq.BeginTransaction();

                DATmczTableUpdate datk = new DATmczTableUpdate();
                // Unlike UpdateScanDetail, this path has no count check, so the sub rows are
                // updated and the style rows rebuilt on every call.
                DbArray rows = datk.GetIndepotSub(lincq, id);
                
                foreach (var item in rows)
                {
                    var ap = new { nums = item.GetString("nums") };
                    datk.UpdateIndepotSub(lincq, ap, item.GetString("clothing_id"), id);
                }

                datk.DeleteIndepotSub(lincq, id);
                datk.DeleteIndepotStyle(lincq, id);

                // Style rows are regenerated the same way as in UpdateScanDetail, including the
                // L-prefixed five-digit box id.
                DbArray drowsStyle = datk.GetIndepotStyleSummary(lincq, id);
                foreach (var item in drowsStyle)
                {
                    var ap = new { id = item.GetString("id"), code = id, boxid = "L" + item.GetString("boxid").PadLeft(5, '0'),
                        style_id = item.GetValue("style_id"),
                        nums = item.GetValue("nums"),
                        j_cost = item.GetValue("j_cost"),
                        j_price = item.GetValue("j_price"),
                        x_price = item.GetValue("x_price"),
                        discount = item.GetValue("discount"),
                        s_price = item.GetValue("s_price"),
                        comment = item.GetValue("comment")
                        };
                    datk.AddIndepotStyle(lincq, ap);
                }

                // The header is refreshed through BLRefreshSummary rather than the Get/Update
                // summary pair, and DeleteTmcz is never called on this path.
                var rs = new BLRefreshSummary();
                rs.RefreshIndepot(lincq, id);

                //处理 扫码差异入库
                DbArray drows = datk.getIndepotScanCySub(lincq, id);
                // AddForIndepot creates a new receipt from the current id and returns newid.
                // AddSubForCloth then adds one sub row per returned row, UpdateIndepot sets the
                // receipt's source to a fixed label, and RefreshIndepot recomputes its header.
                // With no rows, no receipt is created.
                if (drows.Count > 0)
                {
                    DSIndepot bbb = new DSIndepot(self.Params);
                    string newid = bbb.AddForIndepot(lincq, id);
                    foreach (var item in drows)
                    {
                        bbb.AddSubForCloth(lincq, item, newid);
                    }
                    datk.UpdateIndepot(lincq, new { source = "差异入库" },newid);

                    rs.RefreshIndepot(lincq, newid);
                }

                // deleteTmCySub runs whether or not a new receipt was made, and always after the
                // rows have been copied.
                datk.deleteTmCySub(lincq, id);

                // The rebuilt document and any new receipt commit together.
                lincq.Commit();
            }
        }
    }
}
