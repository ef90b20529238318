CREATE OR REPLACE TRIGGER {Name}
  BEFORE UPDATE ON {OracleTableName}
  FOR EACH ROW
BEGIN
  :new.scope_timestamp := NVL(:old.scope_timestamp, 0) + 1;
END;
