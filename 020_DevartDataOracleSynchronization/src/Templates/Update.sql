CREATE OR REPLACE PROCEDURE {Name} (
  {ParametersDefinition},
  sync_min_timestamp IN NUMBER,
  sync_force_write IN NUMBER,
  sync_row_count OUT NUMBER)
IS
BEGIN
  sync_row_count := 0;
  UPDATE {Table} base SET {TableUpdateColumns}
   WHERE {TablePrimaryKeyCondition}
     AND (sync_force_write = 1 OR EXISTS (SELECT 1 FROM {TrackingTable} side
          WHERE {TrackingTablePrimaryKeyCondition} AND side.local_update_peer_timestamp <= sync_min_timestamp));
  sync_row_count := SQL%ROWCOUNT;
END;
