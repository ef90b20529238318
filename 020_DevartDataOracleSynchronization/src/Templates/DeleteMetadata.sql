CREATE OR REPLACE PROCEDURE {Name} (
  {PrimaryKeyParametersDefinition},
  sync_check_concurrency IN NUMBER,
  sync_row_timestamp IN NUMBER,
  sync_row_count OUT NUMBER)
IS
BEGIN
  DELETE FROM {TrackingTable} side
   WHERE {TrackingTablePrimaryKeyCondition}
     AND (sync_check_concurrency = 0 OR side.local_update_peer_timestamp = sync_row_timestamp);
  sync_row_count := SQL%ROWCOUNT;
END;
