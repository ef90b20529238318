CREATE OR REPLACE PROCEDURE {Name} (
  {ParametersDefinition},
  sync_row_count OUT NUMBER)
IS
BEGIN
  sync_row_count := 0;
  INSERT INTO {Table} ({TableInsertColumns})
  SELECT {TableInsertParameters} FROM dual
   WHERE NOT EXISTS (SELECT 1 FROM {TrackingTable} side WHERE {TrackingTablePrimaryKeyCondition} AND side.sync_row_is_tombstone = 0);
  sync_row_count := SQL%ROWCOUNT;
END;
