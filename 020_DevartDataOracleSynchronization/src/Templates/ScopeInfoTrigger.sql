CREATE OR REPLACE TRIGGER {Name}
  BEFORE INSERT ON {OracleTableName}
  FOR EACH ROW
BEGIN
  SELECT {SequenceName}.nextval INTO :new.scope_local_id FROM dual;
  :new.scope_timestamp := 0;
END;
