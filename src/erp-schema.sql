-- The ERP database's tables, as the entities map them (MariaDB).
CREATE TABLE IF NOT EXISTS erp_auth_biz_log (
    id               BIGINT       NOT NULL AUTO_INCREMENT PRIMARY KEY,
    store_id         BIGINT       NOT NULL,
    module           INT          NULL,
    biz_type         INT          NOT NULL,
    biz_no           VARCHAR(64)  NULL,
    biz_content      TEXT         NULL,
    auth_status      INT          NOT NULL,
    reason           VARCHAR(500) NULL,
    create_user_id   BIGINT       NOT NULL,
    create_user_name VARCHAR(64)  NOT NULL,
    create_ip        VARCHAR(64)  NOT NULL,
    auth_user_id     BIGINT       NULL,
    auth_user_name   VARCHAR(64)  NULL,
    auth_time        DATETIME     NULL,
    auth_ip          VARCHAR(64)  NULL,
    create_time      DATETIME     NOT NULL,
    update_time      DATETIME     NOT NULL
);

CREATE TABLE IF NOT EXISTS erp_operate_log (
    id               BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    action_url       VARCHAR(2000) NOT NULL,
    source_biz_type  INT           NOT NULL,
    source_biz_name  VARCHAR(64)   NULL,
    module_type      INT           NOT NULL,
    store_id         BIGINT        NOT NULL,
    emp_id           BIGINT        NOT NULL,
    emp_name         VARCHAR(64)   NULL,
    source_ip        VARCHAR(64)   NULL,
    request_content  TEXT          NULL,
    response_content TEXT          NULL,
    create_time      DATETIME      NOT NULL,
    complete_time    DATETIME      NULL
);
