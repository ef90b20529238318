CREATE TABLE {Name} (
  config_id RAW(16) NOT NULL PRIMARY KEY,
  config_data CLOB NOT NULL,
  scope_status CHAR(1) NULL)
