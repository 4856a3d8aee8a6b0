-- The tables (and within them the columns) the jobs read or write, for every bill type they
-- handle. A view the SQL names is a view of its base table where its rows are that table's, else
-- a plain table of that name. Plain statements that SQL Server and SQLite both take.

-- System parameters (self.SystemParams): one row a code, such as P1137.
CREATE TABLE sys_params (
    code VARCHAR(20) NOT NULL PRIMARY KEY,
    value VARCHAR(500) NULL
);

-- The platform's menu register: every screen's menu id and name.
CREATE TABLE plat_menu (
    id INT NOT NULL PRIMARY KEY,
    name VARCHAR(100) NULL
);

-- Log database: the user operation log and the API invoke log.
CREATE TABLE log_user_operate (
    id INTEGER NOT NULL PRIMARY KEY,
    op_type INT NULL,
    op_date DATETIME NULL,
    op_menuid INT NULL,
    op_id VARCHAR(50) NULL,
    op_code VARCHAR(50) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE log_api_invoke (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    invoke_date DATETIME NULL,
    invoke_sign VARCHAR(100) NULL,
    invoke_params VARCHAR(4000) NULL,
    invoke_result VARCHAR(4000) NULL,
    invoke_success INT NULL,
    invoke_message VARCHAR(4000) NULL,
    run_time INT NULL,
    cr_date DATETIME NULL
);

-- Payment methods, the system's own ones, and those a depot has picked.
CREATE TABLE view_skfs (
    id INT NOT NULL PRIMARY KEY,
    lookid VARCHAR(50) NULL,
    code VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    bysys BIT NULL,
    value_bit BIT NULL,
    by_set3 BIT NULL,
    by_shortcut VARCHAR(20) NULL,
    states INT NULL,
    by_not_vsb BIT NULL,
    showorder INT NULL
);

CREATE TABLE view_skfs_sys (
    code VARCHAR(50) NOT NULL PRIMARY KEY,
    bynotedit BIT NULL
);

CREATE TABLE b_depotskfs (
    depot_id VARCHAR(50) NOT NULL,
    skfs_id INT NOT NULL,
    selection BIT NULL
);

-- Data rights (SqlBuilderEntity): a user's data-rights profiles (plat_userdata) and their grants
-- (s_datahtysub: d_type 1 brand, 2 merchant, 3 sending depot, 4 receiving depot, 5 supplier,
-- 6 depot, 7 out depot; by1 = 1 granted), the brands selected for a user, and the rows they name.
CREATE TABLE plat_userdata (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    user_id VARCHAR(50) NULL,
    datahty_id VARCHAR(50) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE s_datahtysub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    data_id VARCHAR(50) NULL,
    d_type INT NULL,
    by1 BIT NULL,
    by2 BIT NULL,
    by3 BIT NULL,
    by4 BIT NULL,
    by5 BIT NULL,
    by6 BIT NULL,
    by7 BIT NULL,
    by8 BIT NULL,
    by9 BIT NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE plat_user_brand (
    user_id VARCHAR(50) NOT NULL,
    brand_id VARCHAR(50) NOT NULL,
    selection BIT NULL
);

CREATE TABLE b_depot (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    merchant_id VARCHAR(50) NULL,
    depotid VARCHAR(50) NULL,
    helpid VARCHAR(50) NULL,
    s_name VARCHAR(100) NULL,
    d_type INT NULL,
    st_take VARCHAR(50) NULL,
    st_level VARCHAR(50) NULL,
    st_area VARCHAR(50) NULL,
    st_province VARCHAR(50) NULL,
    st_city VARCHAR(50) NULL,
    st_district VARCHAR(50) NULL,
    st_add VARCHAR(200) NULL,
    st_lx_name VARCHAR(50) NULL,
    st_phone VARCHAR(50) NULL,
    st_tel VARCHAR(50) NULL,
    st_longitude VARCHAR(50) NULL,
    st_latitude VARCHAR(50) NULL,
    st_sup_area VARCHAR(50) NULL,
    states INT NULL,
    ec_vs_set INT NULL,
    ec_next_set INT NULL,
    ec_next_stock INT NULL,
    no_retail_next INT NULL,
    lockzm_date DATETIME NULL,
    STOCK_SHARE_FLAG INT NULL,
    parentid VARCHAR(50) NULL,
    paramjson VARCHAR(4000) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE b_merchant (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    parentid VARCHAR(50) NULL,
    merchantid VARCHAR(50) NULL,
    s_name VARCHAR(100) NULL,
    m_type INT NULL,
    p_xysums DECIMAL(18,2) NULL,
    p_dh_backrate DECIMAL(18,2) NULL,
    p_bh_backrate DECIMAL(18,2) NULL,
    p_ph_backrate DECIMAL(18,2) NULL,
    p_dx_backrate DECIMAL(18,2) NULL,
    p_md_backrate DECIMAL(18,2) NULL,
    p_th_day INT NULL,
    p_htenddate DATETIME NULL,
    dj_sums DECIMAL(18,2) NULL,
    ye_sums DECIMAL(18,2) NULL
);

CREATE TABLE b_supplier (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    supplierid VARCHAR(50) NULL,
    s_name VARCHAR(100) NULL,
    states INT NULL,
    helpid VARCHAR(50) NULL,
    st_area VARCHAR(50) NULL,
    st_lx_name VARCHAR(50) NULL,
    st_phone VARCHAR(50) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE b_style (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    brand_id VARCHAR(50) NULL,
    styleid VARCHAR(50) NULL,
    s_name VARCHAR(100) NULL,
    st_dl VARCHAR(50) NULL,
    st_xl VARCHAR(50) NULL,
    st_cloth VARCHAR(50) NULL,
    st_year VARCHAR(20) NULL,
    st_month VARCHAR(20) NULL,
    rptsizegrp_id VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    image_url VARCHAR(200) NULL,
    states INT NULL,
    st_ec2 INT NULL,
    st_wl INT NULL,
    by_notbi_sync INT NULL,
    ec_next_set INT NULL,
    helpid VARCHAR(50) NULL,
    st_xz VARCHAR(50) NULL,
    st_type VARCHAR(50) NULL,
    st_sex VARCHAR(50) NULL,
    st_pitch VARCHAR(50) NULL,
    st_patern VARCHAR(50) NULL,
    st_bd VARCHAR(50) NULL,
    st_selltype VARCHAR(50) NULL,
    st_form VARCHAR(50) NULL,
    st_stylist VARCHAR(50) NULL,
    st_price VARCHAR(50) NULL,
    unit VARCHAR(20) NULL,
    comment VARCHAR(500) NULL,
    px_price DECIMAL(18,2) NULL,
    pj_price DECIMAL(18,2) NULL,
    h_cost DECIMAL(18,2) NULL,
    STOCK_SHARE_FLAG INT NULL,
    supplier_id VARCHAR(50) NULL,
    st_sup_stycode VARCHAR(50) NULL,
    st_sup_stycard VARCHAR(50) NULL,
    st_weight DECIMAL(18,2) NULL
);

-- Data sync (V+ / Next)
-- Log database: one row per call and per batch posted to V+ or Next (status 1 sent, 0 nothing
-- to send, -1 refused or failed).
CREATE TABLE API_LogMsg (
    Typename VARCHAR(100) NULL,
    Status INT NULL,
    ApiId VARCHAR(50) NULL,
    ApiCode VARCHAR(50) NULL,
    ApiParam VARCHAR(8000) NULL,
    ApiResult VARCHAR(8000) NULL
);

-- The platform's style attributes: the b_style column (filed) holding each, and the b_looksub
-- code of its values.
CREATE TABLE sys_style_attribute (
    name VARCHAR(50) NOT NULL PRIMARY KEY,
    filed VARCHAR(50) NULL,
    code VARCHAR(20) NULL
);

-- The platform's bill numbering: the last number given a day, per table or bill type.
CREATE TABLE sys_billno (
    form VARCHAR(50) NOT NULL,
    no_date VARCHAR(8) NOT NULL,
    last_no INT NULL
);

CREATE TABLE b_looksub (
    id VARCHAR(50) NULL,
    code VARCHAR(20) NULL,
    lookid VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    value_int INT NULL
);

CREATE TABLE b_color (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    colorid VARCHAR(50) NULL,
    colorname VARCHAR(50) NULL,
    states INT NULL
);

CREATE TABLE b_size (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    sizeid VARCHAR(50) NULL,
    sizename VARCHAR(50) NULL,
    showorder INT NULL,
    states INT NULL
);

CREATE TABLE b_sizegroup (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    states INT NULL,
    showorder INT NULL
);

CREATE TABLE b_sizegroups (
    code VARCHAR(50) NULL,
    size_id VARCHAR(50) NULL,
    rptsize_id VARCHAR(50) NULL
);

CREATE TABLE b_clothing (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    clothingid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    color_id VARCHAR(50) NULL,
    size_id VARCHAR(50) NULL,
    styleid VARCHAR(50) NULL,
    colorid VARCHAR(50) NULL,
    sizeid VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL
);

CREATE TABLE b_clothingsub (
    code VARCHAR(50) NULL,
    tmid VARCHAR(50) NULL,
    clothingid VARCHAR(50) NULL
);

CREATE TABLE view_dptype (
    d_type INT NOT NULL PRIMARY KEY,
    typename VARCHAR(50) NULL
);

CREATE TABLE b_depot_params (
    depot_id VARCHAR(50) NOT NULL PRIMARY KEY
);

CREATE TABLE b_employe (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    st_phone VARCHAR(50) NULL,
    st_dut VARCHAR(50) NULL,
    sex INT NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    ec_vs_set INT NULL,
    ec_next_set INT NULL
);

CREATE TABLE b_stock (
    depot_id VARCHAR(50) NOT NULL,
    clothing_id VARCHAR(50) NOT NULL,
    k_num DECIMAL(18,2) NULL,
    p_num DECIMAL(18,2) NULL,
    zt_num DECIMAL(18,2) NULL,
    id VARCHAR(50) NULL,
    ec_znum DECIMAL(18,2) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE b_stock_share (
    clothing_id VARCHAR(50) NOT NULL,
    p_num DECIMAL(18,2) NULL
);

CREATE TABLE vip_type (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    states INT NULL,
    param_way_scale VARCHAR(50) NULL
);

CREATE TABLE vip_user (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    depot_id VARCHAR(50) NULL,
    mobtel VARCHAR(50) NULL,
    vipcode VARCHAR(50) NULL,
    code VARCHAR(50) NULL,
    name VARCHAR(50) NULL,
    viptype_id VARCHAR(50) NULL,
    vipcard_id VARCHAR(50) NULL,
    expvip_id VARCHAR(50) NULL,
    employe_id VARCHAR(50) NULL,
    cr_depot_id VARCHAR(50) NULL,
    cr_emp_id VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    lastbuydate DATETIME NULL,
    st_birthday DATETIME NULL,
    st_province VARCHAR(50) NULL,
    st_city VARCHAR(50) NULL,
    st_sex VARCHAR(50) NULL,
    sms_phone VARCHAR(50) NULL,
    states INT NULL
);

CREATE TABLE vip_ticktype (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    name VARCHAR(50) NULL,
    dtype INT NULL
);

CREATE TABLE vip_ticket (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    comment VARCHAR(200) NULL
);

CREATE TABLE vip_ticketsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    ticktype_id VARCHAR(50) NULL,
    ticket_code VARCHAR(50) NULL,
    value DECIMAL(18,2) NULL,
    sure INT NULL,
    use_date DATETIME NULL,
    use_depot_id VARCHAR(50) NULL,
    use_retail_id VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    begdate DATETIME NULL,
    enddate DATETIME NULL,
    ec_next INT NULL,
    vipuser_id VARCHAR(50) NULL,
    states INT NULL
);

CREATE TABLE u_retail (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    d_type INT NULL,
    sure INT NULL,
    sure_date DATETIME NULL,
    vipuser_id VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    fcalcsums DECIMAL(18,2) NULL,
    yhsums DECIMAL(18,2) NULL,
    dk_centum DECIMAL(18,2) NULL,
    back INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_name VARCHAR(50) NULL,
    update_name VARCHAR(50) NULL,
    update_date DATETIME NULL
);

CREATE TABLE c_next_uploadretail_history (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    bdate VARCHAR(20) NULL,
    edate VARCHAR(20) NULL,
    cr_date DATETIME NULL,
    cr_name VARCHAR(50) NULL
);

CREATE TABLE u_sell (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    bill VARCHAR(50) NULL,
    d_type INT NULL,
    setdepot_id VARCHAR(50) NULL,
    sure_name VARCHAR(50) NULL,
    getstates INT NULL,
    depot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    setmerchant_id VARCHAR(50) NULL,
    wms_states INT NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_sellsub (
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums DECIMAL(18,2) NULL,
    id VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_logistics (
    code VARCHAR(50) NULL,
    exp_name VARCHAR(50) NULL,
    exp_number VARCHAR(50) NULL,
    get_id VARCHAR(50) NULL,
    get_name VARCHAR(50) NULL,
    get_mobile VARCHAR(50) NULL,
    get_address VARCHAR(200) NULL
);

CREATE TABLE u_order (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    depot_id VARCHAR(50) NULL,
    vipuser_id VARCHAR(50) NULL,
    cr_name VARCHAR(50) NULL
);

CREATE TABLE u_ordersub (
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    s_price DECIMAL(18,2) NULL,
    fcalcsums DECIMAL(18,2) NULL,
    by_stock_out INT NULL
);

CREATE TABLE u_orderoutstock (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    order_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    dt_ttsell_date DATETIME NULL,
    cr_name VARCHAR(50) NULL
);

CREATE TABLE u_orderoutstocksub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    s_price DECIMAL(18,2) NULL,
    fcalcsums DECIMAL(18,2) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE u_inventory (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    ttype INT NULL,
    order_id VARCHAR(50) NULL,
    memo VARCHAR(200) NULL,
    bill_type INT NULL,
    audit_state INT NULL,
    audit_flag INT NULL,
    depot_id VARCHAR(50) NULL,
    merchant_id VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    cr_name VARCHAR(50) NULL,
    sell_date DATETIME NULL,
    chksure_flag INT NULL,
    chksure_date DATETIME NULL,
    sure INT NULL,
    sure_date DATETIME NULL,
    sure_name VARCHAR(50) NULL,
    znums DECIMAL(18,2) NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    d_type INT NULL,
    cyref INT NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_inventorystyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums DECIMAL(18,2) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_inventorysub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums DECIMAL(18,2) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    s_price DECIMAL(18,2) NULL,
    k_nums INT NULL,
    k_num INT NULL,
    dnums INT NULL,
    comment VARCHAR(500) NULL,
    get_nums INT NULL
);

-- Bill lines: bill lines by barcode, serial barcodes, viewing lines, adding and deleting by
-- style. A user's rights on a menu (GetMenuPower); the label database's serial barcode records;
-- the presell range of a depot; the indent bill (head, style rows, size lines); a return bill's
-- lines and the scans taken against a bill. (Columns these jobs read are also added above to
-- b_style and u_inventory*.)
CREATE TABLE plat_menupower (
    user_id VARCHAR(50) NOT NULL,
    menu_id INT NOT NULL,
    by_viewprice BIT NULL,
    by_viewcost BIT NULL
);

CREATE TABLE tm_formlist (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    menuid INT NULL,
    code VARCHAR(50) NULL,
    tmid VARCHAR(100) NULL,
    clothingid VARCHAR(100) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    dtype INT NULL,
    box_id VARCHAR(50) NULL,
    select_priceset INT NULL,
    user_name VARCHAR(50) NULL,
    create_date DATETIME NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE s_preselldpt (
    depot_id VARCHAR(50) NULL,
    s_style_type INT NULL,
    cz_id VARCHAR(50) NULL
);

CREATE TABLE u_presellsub (
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL
);

CREATE TABLE u_indent (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    merchant_id VARCHAR(50) NULL,
    ds_type INT NULL,
    money DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_indentstyle (
    id VARCHAR(50) NULL,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    s_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_indentsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    s_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,4) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_outdepotsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    x_price DECIMAL(18,2) NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_tmtake (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    d_nums INT NULL,
    cz_nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL
);

-- Copy bill: the copy's table types, the bills it copies between, their boxes.
-- The table types the copy's table-valued parameters name: plain tables of that name, whose
-- columns type the parameter's rows (the source lines merged, then the target's priced lines).
CREATE TABLE type_data_copybillsub_nums (
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    x_price DECIMAL(18,2) NULL,
    s_price DECIMAL(18,2) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE type_data_copybillsub (
    id VARCHAR(50) NULL,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

-- Goods plan bill (menu 1020106): head, style rows, size lines.
CREATE TABLE u_plan (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_date DATETIME NULL,
    money DECIMAL(18,2) NULL,
    sure INT NULL
);

CREATE TABLE u_planstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_plansub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

-- Inbound bill (menu 1020109): head, style rows, size lines.
CREATE TABLE u_indepot (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_date DATETIME NULL,
    sure INT NULL,
    d_type INT NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure_name VARCHAR(50) NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    source VARCHAR(50) NULL,
    remark VARCHAR(200) NULL,
    money DECIMAL(18,2) NULL
);

CREATE TABLE u_indepotstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_indepotsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

-- Boxes of a bill (cz_id), their lines, and the bill's pick summary.
CREATE TABLE u_tmbox (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    sure INT NULL,
    code VARCHAR(50) NULL,
    bill VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sellbox INT NULL,
    boxtype INT NULL,
    depot_id VARCHAR(50) NULL,
    znums INT NULL,
    zcounts INT NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL
);

CREATE TABLE u_tmboxsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL
);

CREATE TABLE u_sellpick (
    code VARCHAR(50) NOT NULL PRIMARY KEY,
    states INT NULL,
    prn_count INT NULL,
    box_nums INT NULL,
    box_count INT NULL,
    tz_name VARCHAR(50) NULL,
    tz_date DATETIME NULL
);

-- Queries: sizes of style groups, a style's colours and sizes, stock-in bills, demand and
-- allocation lines, bill print counts, merchant accounts and the merchant return-control views.
CREATE TABLE b_stylesubc (
    style_id VARCHAR(50) NOT NULL,
    color_id VARCHAR(50) NOT NULL,
    stylecolor INT NULL,
    image_url VARCHAR(500) NULL
);

CREATE TABLE b_stylesubs (
    style_id VARCHAR(50) NOT NULL,
    size_id VARCHAR(50) NOT NULL,
    states INT NULL
);

CREATE TABLE u_retailsub (
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    s_price DECIMAL(18,2) NULL,
    id VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    fcalcprice DECIMAL(18,2) NULL,
    fcalcsums DECIMAL(18,2) NULL,
    vipcentum DECIMAL(18,2) NULL,
    states INT NULL,
    emp_id VARCHAR(50) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_quota (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    code VARCHAR(50) NULL,
    states INT NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    byref INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_quotasub (
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE sys_form_printinfo (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    prn_count INT NULL,
    prn_name VARCHAR(50) NULL,
    prn_date DATETIME NULL
);

CREATE TABLE s_merchant_account (
    merchant_id VARCHAR(50) NOT NULL PRIMARY KEY,
    yfsums DECIMAL(18,2) NULL,
    yssums DECIMAL(18,2) NULL,
    tzsums DECIMAL(18,2) NULL,
    fcsums DECIMAL(18,2) NULL,
    phwf_sums DECIMAL(18,2) NULL,
    phfc_sums DECIMAL(18,2) NULL,
    cr_date DATETIME NULL,
    cr_name VARCHAR(50) NULL
);

CREATE TABLE view_merchant_outindent_control_sums (
    merchant_id VARCHAR(50) NULL,
    fc_sums DECIMAL(18,2) NULL,
    kt_sums DECIMAL(18,2) NULL,
    thtz_sums DECIMAL(18,2) NULL,
    spzy_sums DECIMAL(18,2) NULL,
    thws_sums DECIMAL(18,2) NULL,
    th_sums DECIMAL(18,2) NULL,
    thzy_sums DECIMAL(18,2) NULL,
    yxkt_sums1 DECIMAL(18,2) NULL,
    yxkt_sums2 DECIMAL(18,2) NULL
);

CREATE TABLE view_merchant_account_records_ovsure (
    merchant_id VARCHAR(50) NULL,
    phwf_sums DECIMAL(18,2) NULL,
    phfc_sums DECIMAL(18,2) NULL
);

-- Views whose rows are one base table's, under its own names: sizes, colours, styles, SKUs.
CREATE VIEW view_b_size AS SELECT * FROM b_size;
CREATE VIEW view_b_color AS SELECT * FROM b_color;
CREATE VIEW view_b_style AS SELECT * FROM b_style;
CREATE VIEW view_b_clothing AS SELECT * FROM b_clothing;

-- Bill check: the bill check before approval (system.form.check.get) and the lines holding a depot's
-- allocatable stock (system.query.kpstock.occupy.item.get). b_depot.states 1 = in use,
-- lockzm_date = books locked up to that day; b_merchant dj_sums / ye_sums = deposit and account
-- balances; b_stock k_num on hand, p_num allocatable; stock_depot_data m_nums = a depot's maximum.
CREATE TABLE stock_depot_data (
    depot_id VARCHAR(50) NOT NULL,
    clothing_id VARCHAR(50) NOT NULL,
    m_nums INT NULL
);

CREATE TABLE u_merchantcert (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    merchant_id VARCHAR(50) NULL,
    sums DECIMAL(18,2) NULL
);

-- The size ratios an order's combined items expand into when P1002034 is set: b_quotadp the
-- combined items (sure > 0 confirmed), b_quotadpsub dp_nums of dp_clothing_id per clothing_id.
CREATE TABLE b_quotadp (
    clothing_id VARCHAR(50) NULL,
    sure INT NULL
);

CREATE TABLE b_quotadpsub (
    clothing_id VARCHAR(50) NULL,
    dp_clothing_id VARCHAR(50) NULL,
    dp_nums INT NULL,
    sure INT NULL
);

-- The bills the check reads: a head (cz_id = the bill it refers to when byref > 0; sure > 0
-- approved; ov_sure closed) and its size lines (code = the head's id).
CREATE TABLE u_indepotplan (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    states INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_indepotplansub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outdepot (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    states INT NULL
);

CREATE TABLE u_selljh (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL
);

CREATE TABLE u_selljhsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_moveplan (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    get_money DECIMAL(18,2) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    getxpsums DECIMAL(18,2) NULL,
    getspsums DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_moveplansub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_move (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_movesub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_msell (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    get_money DECIMAL(18,2) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    getselltype VARCHAR(50) NULL,
    get_sure INT NULL,
    states INT NULL,
    getxpsums DECIMAL(18,2) NULL,
    getspsums DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_msellsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentsq (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    setmerchant_id VARCHAR(50) NULL
);

CREATE TABLE u_outindentsqsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentchk (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_outindentchksub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_outindentset (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    d_type INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    date DATETIME NULL,
    cz_id VARCHAR(50) NULL,
    byref INT NULL,
    sure INT NULL,
    sure_name VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    ov_sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_outindentsetsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    style_code VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

-- Scans: the scanned quantity of a SKU against a bill (u_tmtake, above: cz_nums added); the
-- cartons packed for a bill (u_tmbox.cz_id = the bill, u_tmboxsub) are with the copy's tables above.
-- Bills the corrections cut back: a head (u_<bill>), its style rows (u_<bill>style) and its size
-- lines (u_<bill>sub: code = the head, style_code = the style row). The pick-up sale (u_selljh)
-- has no style rows. (u_sell, u_sellsub, u_outdepotsub, u_indepot* and u_quota* are above.)
CREATE TABLE u_outdepotstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_quotastyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_sellstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_moveplanstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_movestyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_msellstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentsetstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_indepotplanstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentsqstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindent (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    chk_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    selltype VARCHAR(50) NULL,
    states INT NULL,
    sure_date DATETIME NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL
);

CREATE TABLE u_outindentstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

-- Bills of the other menus: internal account (u_make, 1020115), style-colour plan (u_plansked,
-- 1020107) and outbound plan (u_outdepotplan, 1020110), each a head, style rows and size lines;
-- and the style rows of shipment adjustments (u_outindentchk) and retail sales (u_retail).
CREATE TABLE u_make (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_date DATETIME NULL
);

CREATE TABLE u_makestyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL,
    get_date DATETIME NULL,
    st_diamond VARCHAR(50) NULL,
    st_plating VARCHAR(50) NULL
);

CREATE TABLE u_makesub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_plansked (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    sure INT NULL,
    cz_id VARCHAR(50) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_date DATETIME NULL
);

CREATE TABLE u_planskedstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_planskedsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_outdepotplan (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    supplier_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    states INT NULL,
    sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL,
    bill VARCHAR(50) NULL,
    comment VARCHAR(500) NULL,
    cr_name VARCHAR(50) NULL,
    cr_date DATETIME NULL,
    chk_date DATETIME NULL,
    sure_date DATETIME NULL
);

CREATE TABLE u_outdepotplanstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_outdepotplansub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    style_code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_outindentchkstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE u_retailstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    boxid VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL,
    comment VARCHAR(500) NULL
);

-- admin
-- Report tools: the reports (their SQL: sql_fields fills the column tables, sql_query the rows),
-- their query parameters (code: the report's id) and the reports a role may open
-- (plat_role_sule, role_type 6 the report tool).
CREATE TABLE s_report (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    states INT NULL,
    code VARCHAR(50) NULL,
    name VARCHAR(100) NULL,
    comment VARCHAR(500) NULL,
    sel_supp BIT NULL,
    sel_jms BIT NULL,
    sel_sty BIT NULL,
    sel_setdpt BIT NULL,
    sel_getdpt BIT NULL,
    sel_dpt BIT NULL,
    sel_cstmer BIT NULL,
    gtext VARCHAR(100) NULL,
    userid VARCHAR(50) NULL,
    time DATETIME NULL,
    report_text VARCHAR(4000) NULL,
    sql_fields VARCHAR(4000) NULL,
    sql_query VARCHAR(4000) NULL,
    edt_userid VARCHAR(50) NULL,
    edt_date DATETIME NULL
);

CREATE TABLE s_report_params (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    p_xuhao INT NULL,
    p_name VARCHAR(50) NULL,
    p_text VARCHAR(100) NULL,
    p_type INT NULL,
    p_default VARCHAR(200) NULL,
    p_listdata VARCHAR(4000) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE plat_role_sule (
    role_type INT NOT NULL,
    role_id VARCHAR(50) NOT NULL,
    data_id VARCHAR(50) NOT NULL
);

-- Public accounts, and the depots and brands linked to each.
CREATE TABLE plat_accounts (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    parent_id VARCHAR(50) NULL,
    states INT NULL DEFAULT 0,
    code VARCHAR(50) NULL,
    name VARCHAR(100) NULL,
    wxpub_appid VARCHAR(100) NULL,
    appub_appid VARCHAR(100) NULL,
    vip_tag VARCHAR(100) NULL,
    comment VARCHAR(500) NULL,
    paramjson VARCHAR(4000) NULL,
    modifydate DATETIME NULL,
    modifyuser VARCHAR(50) NULL
);

CREATE TABLE plat_accounts_dpt (
    webchat_id VARCHAR(50) NOT NULL,
    depot_id VARCHAR(50) NOT NULL
);

CREATE TABLE plat_accounts_brand (
    webchat_id VARCHAR(50) NOT NULL,
    brand_id VARCHAR(50) NOT NULL
);

-- Scheduled API calls (states 0 waiting, -1 cancelled).
CREATE TABLE plat_api_schedule (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    states INT NULL,
    menuid INT NULL,
    sch_id INT NULL,
    set_date DATETIME NULL,
    set_text VARCHAR(500) NULL,
    type_name VARCHAR(50) NULL,
    api_code VARCHAR(100) NULL,
    api_params VARCHAR(4000) NULL,
    user_name VARCHAR(50) NULL,
    user_id VARCHAR(50) NULL,
    create_date DATETIME NULL,
    comment VARCHAR(500) NULL,
    exec_nums INT NULL
);

-- The reference figures each menu of the two-dimensional bill editor shows.
CREATE TABLE s_formedit_info (
    menuid INT NOT NULL,
    info_id VARCHAR(20) NOT NULL,
    selection BIT NULL
);

CREATE TABLE view_formedit_menu (
    menuid INT NOT NULL PRIMARY KEY
);

-- Stock recalculation: the movements b_stock (above; k current, zt in transit, p allocatable) is
-- rebuilt from, and the records the merchant balances (s_merchant_account, above) are re-totalled from.
CREATE TABLE b_stock_total (
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    io_type INT NULL,
    nums INT NULL
);

CREATE TABLE view_stock_transport (
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    get_sure BIT NULL
);

CREATE TABLE view_stock_formquota (
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    ov_sure BIT NULL,
    ph_nums INT NULL,
    fh_nums INT NULL
);

CREATE TABLE view_merchant_account_records (
    merchant_id VARCHAR(50) NULL,
    fc_sums DECIMAL(18,2) NULL,
    yf_sums DECIMAL(18,2) NULL,
    kq_sums DECIMAL(18,2) NULL,
    th_sums DECIMAL(18,2) NULL,
    ys_sums DECIMAL(18,2) NULL
);

-- Period close: the stock movements up to a date are carried into stock_jxc_records, and the
-- close date kept in b_jxc_stockset.
CREATE TABLE view_stock_records (
    id VARCHAR(50) NULL,
    formtype INT NULL,
    form_name VARCHAR(50) NULL,
    io_type INT NULL,
    bill_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    sure_date2 DATETIME NULL,
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,2) NULL,
    s_price DECIMAL(18,2) NULL,
    get_sure BIT NULL,
    getsure_date DATETIME NULL
);

CREATE TABLE stock_jxc_records (
    id VARCHAR(50) NULL,
    formtype INT NULL,
    form_name VARCHAR(50) NULL,
    io_type INT NULL,
    bill_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    sure_date2 DATETIME NULL,
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL,
    discount DECIMAL(18,2) NULL,
    s_price DECIMAL(18,2) NULL,
    get_sure BIT NULL,
    getsure_date DATETIME NULL,
    getsure_date2 DATETIME NULL
);

CREATE TABLE b_jxc_stockset (
    keycode VARCHAR(50) NOT NULL PRIMARY KEY,
    jzdate DATETIME NULL,
    opername VARCHAR(50) NULL,
    opertime DATETIME NULL
);

-- Queries: the look-up lists (code 1004: the style subclasses the HQ chart ranks).
CREATE VIEW view_looksub AS SELECT * FROM b_looksub;

-- Queries: the bills sent to a depot and not yet received (sale, transfer, cross-area, return).
CREATE TABLE view_sell_move_msell_outindent_noget (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    setdepot_id VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    sure_date DATETIME NULL
);

-- Queries: the send and return records carried over from earlier years (formtype 4 sent,
-- 11 returned, 8 and 9 cross-area sent and received).
CREATE TABLE u_stock_getrecords (
    formtype INT NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    sure_date DATETIME NULL,
    selltype VARCHAR(50) NULL,
    getselltype VARCHAR(50) NULL,
    nums INT NULL,
    discount DECIMAL(18,6) NULL,
    s_price DECIMAL(18,2) NULL
);

-- Copy bill: the warehouse states a sale is listed with (menu 3001031).
CREATE TABLE view_wms_states (
    wms_states INT NULL,
    wms_name VARCHAR(50) NULL
);

-- Members: cards, accounts, wishes, top-ups (the query scripts read vip_balance*) and the
-- members view the HQ chart counts.
CREATE TABLE vip_cardvip (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    viptype_id VARCHAR(50) NULL,
    states INT NULL,
    up_date DATETIME NULL
);

CREATE TABLE vip_account (
    vipuser_id VARCHAR(50) NULL,
    spsums DECIMAL(18,2) NULL,
    sssums DECIMAL(18,2) NULL,
    centum DECIMAL(18,2) NULL,
    balance DECIMAL(18,2) NULL,
    waysums DECIMAL(18,2) NULL
);

CREATE TABLE vip_user_ext (
    vipuser_id VARCHAR(50) NULL,
    st_hope_gift VARCHAR(1000) NULL,
    st_hope_service VARCHAR(1000) NULL
);

CREATE TABLE vip_balance (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    selltype VARCHAR(50) NULL,
    d_type INT NULL,
    set_date DATETIME NULL,
    depot_id VARCHAR(50) NULL,
    sure INT NULL,
    cz_id VARCHAR(50) NULL,
    comment VARCHAR(500) NULL
);

CREATE TABLE vip_balancesub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    vipuser_id VARCHAR(50) NULL,
    balance DECIMAL(18,2) NULL,
    waysums DECIMAL(18,2) NULL
);

CREATE VIEW view_vip_user AS SELECT * FROM vip_user;

-- Retail: a sale's sales staff, payments and promotions, the tickets it took, and the
-- views of the sales, their lines and staff that the charts total (u_retailsub.emp_id: the
-- line's sales staff).
CREATE TABLE u_retailemp (
    code VARCHAR(50) NULL,
    emp_id VARCHAR(50) NULL,
    sums DECIMAL(18,2) NULL
);

CREATE TABLE u_retailskfs (
    code VARCHAR(50) NULL,
    skfs_id VARCHAR(50) NULL,
    sums DECIMAL(18,2) NULL,
    byfcalc INT NULL
);

CREATE TABLE u_retailsalespro (
    code VARCHAR(50) NULL,
    salespro_id VARCHAR(50) NULL
);

CREATE TABLE u_salespro (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    sales_name VARCHAR(100) NULL
);

CREATE VIEW view_u_retail AS SELECT * FROM u_retail;

CREATE VIEW view_u_retailsub AS SELECT * FROM u_retailsub;

CREATE VIEW view_u_retailemp AS SELECT * FROM u_retailemp;

CREATE TABLE view_u_retailticket (
    code VARCHAR(50) NULL,
    ticket_id VARCHAR(50) NULL
);

CREATE VIEW view_vip_ticketsub AS SELECT * FROM vip_ticketsub;

CREATE VIEW view_vip_ticktype AS SELECT * FROM vip_ticktype;

-- Data sync: the stock places (seats) of a style, or of a style and colour, in a depot: a
-- default (defseat_id) and the places listed under it.
CREATE TABLE b_seat (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    seatid VARCHAR(50) NULL
);

CREATE TABLE b_seatstyle (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    depot_id VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    defseat_id VARCHAR(50) NULL
);

CREATE TABLE b_seatstylesub (
    code VARCHAR(50) NULL,
    seat_id VARCHAR(50) NULL
);

CREATE TABLE b_seatstylec (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    depot_id VARCHAR(50) NULL,
    style_id VARCHAR(50) NULL,
    color_id VARCHAR(50) NULL,
    defseat_id VARCHAR(50) NULL
);

CREATE TABLE b_seatstylecsub (
    code VARCHAR(50) NULL,
    seat_id VARCHAR(50) NULL
);
