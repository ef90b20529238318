CREATE OR REPLACE TRIGGER {Name}
  BEFORE INSERT ON {OracleTableName}
  FOR EACH ROW
BEGIN
  SELECT {SequenceName}.nextval INTO :new.template_local_id FROM dual;
END;
