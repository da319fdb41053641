-- Stand-in: the main database runs on SQL Server, which can't be had here. These are the tables
-- (with just the columns) that AuthBizManager's SQL reads, for MariaDB.
CREATE TABLE IF NOT EXISTS tb_sto_store (
    id   BIGINT       NOT NULL PRIMARY KEY,
    name VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS tb_sys_user (
    id         BIGINT      NOT NULL PRIMARY KEY,
    store_id   BIGINT      NOT NULL,
    mp_open_id VARCHAR(64) NULL
);

CREATE TABLE IF NOT EXISTS tb_sys_user_role (
    sysuser_id BIGINT NOT NULL,
    role_id    BIGINT NOT NULL
);

CREATE TABLE IF NOT EXISTS tb_sys_role_menu_rel (
    role_id BIGINT NOT NULL,
    menu_id BIGINT NOT NULL
);

CREATE TABLE IF NOT EXISTS tb_sys_model_menu (
    id        BIGINT      NOT NULL PRIMARY KEY,
    model     INT         NOT NULL,
    serial_no VARCHAR(64) NOT NULL
);
