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
