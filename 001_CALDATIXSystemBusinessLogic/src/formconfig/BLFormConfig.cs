/*
 * Maps a menu id from the request to the names of backend API codes that a form should call, and
 * returns them as a JSON object in the Data of a CloudDataEntity. Both methods read the same
 * "menuid" parameter through base.self and look it up in hard-coded tables. They add string or
 * integer entries to a DbObject, which JsonHelper.ModelToJson then serializes. GetTwodmEditApi
 * returns a "query" code, plus a "delete" code for two quota menus, and picks one of two tables
 * depending on whether the request carries "filter_viewref". GetTmboxApicode returns copy and
 * add-reference codes and an integer dtype. Neither method keeps state between calls.
 */
using Cloud.Public.Entity;
using Cloud.Public;

namespace CALDATIX.System.BusinessLogic.formconfig
{
    [ApiAttr("系统管理-业务单据配置-业务")]
    public class BLFormConfig : BaseBusiness
    {

        /// <summary>
        /// Builds the query (and sometimes delete) API code for a two-dimensional editing form from
        /// the menu id. Unknown ids are not rejected: the result is an object with no entries,
        /// still serialized into Data.
        /// </summary>
        [ApiAttr("system.formconfig.twodmedit.getapi", "获取二维单据编辑接口名称")]
        public CloudDataEntity GetTwodmEditApi()
        {
            DbObject result = new DbObject();
            CloudDataEntity result2 = new CloudDataEntity();
            // Every branch below compares this integer against literal menu ids, so it must
            // convert to the exact id the caller uses.
            int menuid = base.self.Get("menuid").ToInt32();

            // The switches below compare against this copy, which holds the same value as menuid.
            int depotin = menuid;

            // The presence of "filter_viewref" selects a separate, smaller table, and the same id
            // can map to a different code here. For example, 1020107 gives
            // business.produce.sub.makefields.get in this branch, while the else branch gives
            // business.produce.sub.planskedfields.get. Likewise 1020115 gives planfields here and
            // makefields there.
            if (base.self.Params.CheckParameter("filter_viewref"))
            {
                // Each case adds exactly one "query" entry. Ids that match no case leave the
                // object empty.
                switch (depotin)
                {
                    case 1020115:
                        result.Add("query", "business.produce.sub.planfields.get");
                        break;
                    case 1020107:
                        result.Add("query", "business.produce.sub.makefields.get");
                        break;
                    case 1020108:
                        result.Add("query", "business.produce.sub.makefields.get");
                        break;
                    case 1020109:
                        result.Add("query", "business.produce.sub.indepotplanfields.get");
                        break;
                    case 1020110:
                        result.Add("query", "business.produce.sub.makefields.get");
                        break;
                    case 1020111:
                        result.Add("query", "business.produce.sub.outdepotplanfields.get");
                        break;
                    // Here 1021001 gets only the cross-fields query. In the else branch the same
                    // id also gets a "delete" code.
                    case 1021001:
                        result.Add("query", "business.Indent.sub.indentfields.get");
                        break;
                    case 1021002:
                        result.Add("query", "business.quota.sub.crossfields.get");
                        break;
                    // These three ids share the move-plan query in this branch. In the else
                    // branch, 1022003 maps to movefields, and 1022005 and 3001036 map to
                    // msellfields.
                    case 1022003:
                    case 1022005:
                    case 3001036:
                        result.Add("query", "business.move.sub.moveplanfields.get");
                        break;
                    case 1023003:
                        result.Add("query", "business.outindent.sub.outindentsqfields.get");
                        break;
                    case 1023004:
                        result.Add("query", "business.outindent.sub.outindentchkfields.get");
                        break;
                    default:
                        break;
                }
                // Serialization is done inside each branch, so the DbObject is fully built before
                // it is turned into JSON.
                result2.Data = JsonHelper.ModelToJson(result);
            }
            else
            {

                // The else branch runs five switches in a row, grouped by business area: quota,
                // produce, move, outindent and depot. Each listed id appears in only one of them,
                // so at most one "query" entry is added for any id. A new id placed in a second
                // switch would add a second "query" key to the same DbObject.
                switch (depotin)
                {
                    // Ids 1021001 and 3001008 are the only ids in this method that also receive a
                    // "delete" code. Every other id gets a query code alone.
                    case 1021001:
                    case 3001008:
                        result.Add("query", "business.quota.sub.crossfields.get");
                        result.Add("delete", "business.quota.dimen.del");
                        break;
                    // Ids 1021002, 1021003 and 1021010 and their listed counterparts all resolve
                    // to the same sell-fields query. They are split across cases but share one
                    // outcome.
                    case 1021002:
                    case 3001009:
                        result.Add("query", "business.quota.sub.sellfields.get");
                        break;
                    case 1021003:
                    case 2001010:
                    case 3001010:
                        result.Add("query", "business.quota.sub.sellfields.get");
                        break;
                    case 1021010:
                    case 3001031:
                    case 3001011:
                        result.Add("query", "business.quota.sub.sellfields.get");
                        break;
                    // Ids 1021012 and 3001043 use the jhsub sell-fields query, not the sub one
                    // used by the other quota ids.
                    case 1021012:
                        result.Add("query", "business.quota.jhsub.sellfields.get");
                        break;
                    case 3001043:
                        result.Add("query", "business.quota.jhsub.sellfields.get");
                        break;
                    default:
                        break;
                }

                // Produce-area table. Ids 1020101 to 1020105 and the 2001xxx and 3001xxx ids
                // listed with them share the indent-fields query. The other produce ids each get
                // their own code.
                switch (depotin)
                {
                    case 1020101:
                    case 1020102:
                    case 1020103:
                    case 1020104:
                    case 1020105:
                    case 2001004:
                    case 2001005:
                    case 3001001:
                    case 3001002:
                    case 3001005:
                    case 3001006:
                    case 3001007:
                        result.Add("query", "business.Indent.sub.indentfields.get");
                        break;
                    case 1020106:
                        result.Add("query", "business.produce.sub.planfields.get");
                        break;
                    case 1020115:
                        result.Add("query", "business.produce.sub.makefields.get");
                        break;
                    // Compared with the filter_viewref branch, ids 1020107 to 1020111 each map to
                    // a different produce code here. For example, 1020109 gives indepotfields here
                    // and indepotplanfields there.
                    case 1020107:
                        result.Add("query", "business.produce.sub.planskedfields.get");
                        break;
                    case 1020108:
                        result.Add("query", "business.produce.sub.indepotplanfields.get");
                        break;
                    case 1020109:
                        result.Add("query", "business.produce.sub.indepotfields.get");
                        break;
                    case 1020110:
                        result.Add("query", "business.produce.sub.outdepotplanfields.get");
                        break;
                    case 1020111:
                        result.Add("query", "business.produce.sub.outdepotfields.get");
                        break;
                    default:
                        break;
                }

                // Move-area table. Ids are grouped into plan, move and msell field queries, and
                // each group mixes 1022xxx, 2001xxx and 3001xxx ids.
                switch (depotin)
                {
                    case 1022001:
                    case 1022002:
                    case 3001017:
                    case 3001038:
                        result.Add("query", "business.move.sub.moveplanfields.get");
                        break;
                    case 1022003:
                    case 1022004:
                    case 2001006:
                    case 2001007:
                    case 3001018:
                    case 3001019:
                        result.Add("query", "business.move.sub.movefields.get");
                        break;
                    case 1022005:
                    case 2001008:
                    case 1022006:
                    case 2001009:
                    case 3001036:
                    case 3001037:
                    case 3001039:
                    case 3001040:
                        result.Add("query", "business.move.sub.msellfields.get");
                        break;
                    default:
                        break;
                }

                // Outindent-area table. 1023001 and 1023002 share the sq-fields query, while
                // 1023003, 1023004 and 1023005 each get their own.
                switch (depotin)
                {
                    case 1023001:
                    case 1023002:
                    case 2001011:
                    case 3001003:
                    case 3001012:
                    case 3001013:
                        result.Add("query", "business.outindent.sub.outindentsqfields.get");
                        break;
                    case 1023003:
                    case 3001014:
                        result.Add("query", "business.outindent.sub.outindentchkfields.get");
                        break;
                    case 1023004:
                    case 2001012:
                    case 3001004:
                    case 3001015:
                        result.Add("query", "business.outindent.sub.outindentsetfields.get");
                        break;
                    case 1023005:
                    case 3001016:
                        result.Add("query", "business.outindent.sub.outindentfields.get");
                        break;
                    default:
                        break;
                }

                // Depot-area table. 1020113 and its group use
                // business.depot.sub.inventoryfields.get. The 1020114 and 1020117 groups both use
                // business.inventory.sub.inventoryfields.get.
                switch (depotin)
                {
                    case 1020113:
                    case 2001013:
                    case 3001024:
                        result.Add("query", "business.depot.sub.inventoryfields.get");
                        break;
                    case 1020114:
                    case 2001014:
                    case 3001022:
                        result.Add("query", "business.inventory.sub.inventoryfields.get");
                        break;
                    case 1020117:
                    case 2001017:
                    case 3001023:
                        result.Add("query", "business.inventory.sub.inventoryfields.get");
                        break;
                    case 1021008:
                    case 1021009:
                    case 3001020:
                    case 3001021:
                        result.Add("query", "business.depot.sub.retailfields.get");
                        break;
                    default:
                        break;
                }
                // Reached after all five switches. An unmatched id still produces serialized
                // output with no entries, and that is returned as a success.
                result2.Data = JsonHelper.ModelToJson(result);
            }

            return result2;
        }

        /// <summary>
        /// Returns, for one menu id, a pair of copy and add-reference API codes and an integer
        /// dtype. Each if below tests a distinct set of ids, so at most one block adds its three
        /// keys. Any other id returns an object with no entries.
        /// </summary>
        [ApiAttr("system.formconfig.tmboxstand.apicode.get", "获取标准装箱单接口配置")]
        public CloudDataEntity GetTmboxApicode()
        {
            // Read the same way as in GetTwodmEditApi, so both methods agree on which number
            // identifies a menu.
            int menuid = base.self.Get("menuid").ToInt32();
            // The names are swapped compared with GetTwodmEditApi. Here result is the returned
            // entity and result2 is the DbObject being filled.
            CloudDataEntity result = new CloudDataEntity();
            DbObject result2 = new DbObject();

            // The ifs are independent, not chained with else. That is harmless only while no id
            // appears in two conditions, because a repeated id would add the same three keys
            // twice.
            if (menuid == 1020108)
            {
                result2.Add("apicode_copy_form", "business.tmbox.indepotplan.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.indepotplan.ref.add");
                // The dtype is a plain integer copied into the JSON. The same API codes can come
                // with different dtype values, as the next two outindentsq blocks show.
                result2.Add("apicode_dtype", 1);
            }
            if (menuid == 1020109)
            {
                result2.Add("apicode_copy_form", "business.tmbox.indepot.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.indepot.ref.add");
                result2.Add("apicode_dtype", 1);
            }
            if (menuid == 1020111)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outdepot.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outdepot.ref.add");
                result2.Add("apicode_dtype", 2);
            }
            // 1023001 and 1023002 share both outindentsq API codes but differ in dtype: 9 for
            // 1023001 and 11 for 1023002.
            if (menuid == 1023001)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentsq.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentsq.ref.add");
                result2.Add("apicode_dtype", 9);
            }
            if (menuid == 1023002)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentsq.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentsq.ref.add");
                result2.Add("apicode_dtype", 11);
            }
            // 1021002, 1021010 and, in the next block, 1021003 all produce identical sell codes
            // with dtype 0.
            if (menuid == 1021002 || menuid == 1021010)
            {
                result2.Add("apicode_copy_form", "business.tmbox.sell.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.sell.ref.add");
                result2.Add("apicode_dtype", 0);
            }
            if (menuid == 1021003)
            {
                result2.Add("apicode_copy_form", "business.tmbox.sell.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.sell.ref.add");
                result2.Add("apicode_dtype", 0);
            }
            // The selljh codes with dtype 10 come back for 1021012 and 1021028, and also for
            // 2001023, 3001043, 3001041 and 3001042 further down.
            if (menuid == 1021012)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }
            if (menuid == 1023004)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentset.ref.add");
                result2.Add("apicode_dtype", 7);
            }
            if (menuid == 1022003)
            {
                result2.Add("apicode_copy_form", "business.tmbox.moveset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.moveset.ref.add");
                result2.Add("apicode_dtype", 3);
            }
            if (menuid == 1022007)
            {
                result2.Add("apicode_copy_form", "business.tmbox.moveget.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.moveget.ref.add");
                result2.Add("apicode_dtype", 4);
            }
            if (menuid == 1022005 || menuid == 1022006)
            {
                result2.Add("apicode_copy_form", "business.tmbox.msellset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.msellset.ref.add");
                result2.Add("apicode_dtype", 5);
            }
            if (menuid == 1020113)
            {
                result2.Add("apicode_copy_form", "business.tmbox.inventory.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.inventory.ref.add");
                result2.Add("apicode_dtype", 12);
            }
            if (menuid == 1021028)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }


            // The 2001xxx ids reuse the code and dtype sets already defined for the 102xxxx ids
            // above. For example, 2001011 gets exactly the output of 1023001.
            if (menuid == 2001011)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentsq.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentsq.ref.add");
                result2.Add("apicode_dtype", 9);
            }
            if (menuid == 2001010)
            {
                result2.Add("apicode_copy_form", "business.tmbox.sell.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.sell.ref.add");
                result2.Add("apicode_dtype", 0);
            }
            if (menuid == 2001023)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }
            if (menuid == 2001012)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentset.ref.add");
                result2.Add("apicode_dtype", 7);
            }
            if (menuid == 2001006)
            {
                result2.Add("apicode_copy_form", "business.tmbox.moveset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.moveset.ref.add");
                result2.Add("apicode_dtype", 3);
            }
            if (menuid == 2001008)
            {
                result2.Add("apicode_copy_form", "business.tmbox.msellset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.msellset.ref.add");
                result2.Add("apicode_dtype", 5);
            }


            // The 3001xxx ids follow the same pattern. 3001003 and 3001012 match 1023001 (dtype
            // 9), and 3001013 matches 1023002 (dtype 11).
            if (menuid == 3001003 || menuid == 3001012)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentsq.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentsq.ref.add");
                result2.Add("apicode_dtype", 9);
            }

            if (menuid == 3001013)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentsq.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentsq.ref.add");
                result2.Add("apicode_dtype", 11);
            }

            if (menuid == 3001031 || menuid == 3001009)
            {
                result2.Add("apicode_copy_form", "business.tmbox.sell.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.sell.ref.add");
                result2.Add("apicode_dtype", 0);
            }
            if (menuid == 3001010)
            {
                result2.Add("apicode_copy_form", "business.tmbox.sell.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.sell.ref.add");
                result2.Add("apicode_dtype", 0);
            }
            if (menuid == 3001043)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }
            // 3001004 and 3001015 return the outindentset codes with dtype 7, the same as 1023004
            // and 2001012.
            if (menuid == 3001004 || menuid == 3001015)
            {
                result2.Add("apicode_copy_form", "business.tmbox.outindentset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.outindentset.ref.add");
                result2.Add("apicode_dtype", 7);
            }
            if (menuid == 3001018)
            {
                result2.Add("apicode_copy_form", "business.tmbox.moveset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.moveset.ref.add");
                result2.Add("apicode_dtype", 3);
            }
            // 3001036 and 3001039 share the msellset codes with dtype 5, as 1022005, 1022006 and
            // 2001008 do above.
            if (menuid == 3001036 || menuid == 3001039)
            {
                result2.Add("apicode_copy_form", "business.tmbox.msellset.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.msellset.ref.add");
                result2.Add("apicode_dtype", 5);
            }
            if (menuid == 3001041)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }
            if (menuid == 3001042)
            {
                result2.Add("apicode_copy_form", "business.tmbox.selljh.sub.copy");
                result2.Add("apicode_add_ref", "business.tmbox.selljh.ref.add");
                result2.Add("apicode_dtype", 10);
            }
            // Serialized once, after every if has been tested, so whichever block matched has
            // already written its three keys.
            result.Data = JsonHelper.ModelToJson(result2);

            return result;
        }


    }
}
