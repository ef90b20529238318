CREATE TABLE {Name} (
  sync_scope_name NVARCHAR2(100) NOT NULL PRIMARY KEY,
  parameter_data CLOB NULL)
