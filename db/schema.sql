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
