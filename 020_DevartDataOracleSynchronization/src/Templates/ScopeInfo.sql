CREATE TABLE {Name} (
  scope_local_id NUMBER(10) NULL,
  scope_id RAW(16) NOT NULL,
  sync_scope_name NVARCHAR2(100) NOT NULL PRIMARY KEY,
  scope_sync_knowledge BLOB NULL,
  tombstone_cleanup_knowledge BLOB NULL,
  scope_timestamp NUMBER(20) NULL,
  scope_config_id RAW(16) NULL,
  scope_restore_count NUMBER(10) DEFAULT 0 NOT NULL,
  scope_user_comment NCLOB NULL)
