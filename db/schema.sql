-- The tables (and within them the columns) the jobs read or write. Views the SQL names are
-- plain tables of that name. Plain CREATE TABLE statements that SQL Server and SQLite both take.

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
    merchant_id VARCHAR(50) NULL
);

CREATE TABLE b_merchant (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    parentid VARCHAR(50) NULL
);

CREATE TABLE b_supplier (
    id VARCHAR(50) NOT NULL PRIMARY KEY
);

CREATE TABLE b_style (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    brand_id VARCHAR(50) NULL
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

-- Stock by depot and size line (k current, zt in transit, p allocatable), the stock movements
-- it is recalculated from, and the merchant balances with the records they are re-totalled from.
CREATE TABLE b_clothing (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    style_id VARCHAR(50) NULL
);

CREATE TABLE b_stock (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    depot_id VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    k_num INT NULL,
    p_num INT NULL,
    zt_num INT NULL,
    ec_znum INT NULL,
    cr_date DATETIME NULL
);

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

CREATE TABLE s_merchant_account (
    merchant_id VARCHAR(50) NOT NULL PRIMARY KEY,
    yfsums DECIMAL(18,2) NULL,
    yssums DECIMAL(18,2) NULL,
    phwf_sums DECIMAL(18,2) NULL,
    phfc_sums DECIMAL(18,2) NULL,
    cr_date DATETIME NULL,
    cr_name VARCHAR(50) NULL
);

CREATE TABLE view_merchant_account_records (
    merchant_id VARCHAR(50) NULL,
    fc_sums DECIMAL(18,2) NULL,
    yf_sums DECIMAL(18,2) NULL,
    kq_sums DECIMAL(18,2) NULL,
    th_sums DECIMAL(18,2) NULL,
    ys_sums DECIMAL(18,2) NULL
);

CREATE TABLE view_merchant_account_records_ovsure (
    merchant_id VARCHAR(50) NULL,
    phwf_sums DECIMAL(18,2) NULL,
    phfc_sums DECIMAL(18,2) NULL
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
