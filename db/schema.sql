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
    brand_id VARCHAR(50) NULL,
    styleid VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL
);

-- correct
-- Bill corrections (after a check, a scan, by discount). Stock: a depot's current (k_num) and
-- allocatable (p_num) stock, and its target stock (m_nums, stock database); the SKUs (b_clothing)
-- with their prices.
CREATE TABLE b_stock (
    depot_id VARCHAR(50) NOT NULL,
    clothing_id VARCHAR(50) NOT NULL,
    k_num INT NULL,
    p_num INT NULL
);

CREATE TABLE stock_depot_data (
    depot_id VARCHAR(50) NOT NULL,
    clothing_id VARCHAR(50) NOT NULL,
    m_nums INT NULL
);

CREATE TABLE b_clothing (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    style_id VARCHAR(50) NULL,
    color_id VARCHAR(50) NULL,
    size_id VARCHAR(50) NULL,
    clothingid VARCHAR(50) NULL,
    j_cost DECIMAL(18,2) NULL,
    j_price DECIMAL(18,2) NULL,
    x_price DECIMAL(18,2) NULL
);

-- Scans: the scanned quantity of a SKU against a bill (u_tmtake, code = the bill), and the
-- cartons packed for a bill (u_tmbox.cz_id = the bill) with their SKUs.
CREATE TABLE u_tmtake (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL,
    cz_nums INT NULL
);

CREATE TABLE u_tmbox (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    cz_id VARCHAR(50) NULL
);

CREATE TABLE u_tmboxsub (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    clothing_id VARCHAR(50) NULL,
    nums INT NULL
);

-- Bills the corrections cut back: a head (u_<bill>), its style rows (u_<bill>style) and its size
-- lines (u_<bill>sub: code = the head, style_code = the style row). The pick-up sale (u_selljh)
-- has no style rows.

CREATE TABLE u_outdepot (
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
    money DECIMAL(18,2) NULL
);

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

CREATE TABLE u_outdepotsub (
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

CREATE TABLE u_quota (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    chk_sure INT NULL,
    ov_sure INT NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_quotasub (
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

CREATE TABLE u_sell (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_sellsub (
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

CREATE TABLE u_moveplan (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    chk_sure INT NULL,
    get_money DECIMAL(18,2) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_moveplansub (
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
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_move (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_movesub (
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

CREATE TABLE u_msell (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    chk_sure INT NULL,
    get_money DECIMAL(18,2) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_msellsub (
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
    get_x_price DECIMAL(18,2) NULL,
    get_discount DECIMAL(18,6) NULL,
    get_s_price DECIMAL(18,2) NULL,
    comment VARCHAR(200) NULL
);

CREATE TABLE u_outindentset (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_outindentsetsub (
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

CREATE TABLE u_indepot (
    id VARCHAR(50) NOT NULL PRIMARY KEY,
    code VARCHAR(50) NULL,
    depot_id VARCHAR(50) NULL,
    setdepot_id VARCHAR(50) NULL,
    cz_id VARCHAR(50) NULL,
    sure INT NULL,
    chk_sure INT NULL,
    source VARCHAR(50) NULL,
    remark VARCHAR(200) NULL,
    znums INT NULL,
    spsums DECIMAL(18,2) NULL,
    jcsums DECIMAL(18,2) NULL,
    xpsums DECIMAL(18,2) NULL,
    jpsums DECIMAL(18,2) NULL,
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
    comment VARCHAR(200) NULL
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
    comment VARCHAR(200) NULL
);

CREATE TABLE u_indepotplan (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_indepotplansub (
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

CREATE TABLE u_outindentsq (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_outindentsqsub (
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
    money DECIMAL(18,2) NULL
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

CREATE TABLE u_selljh (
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
    money DECIMAL(18,2) NULL
);

CREATE TABLE u_selljhsub (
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
