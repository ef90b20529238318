CREATE OR REPLACE PROCEDURE {Name} (
  {PrimaryKeyParametersDefinition},
  sync_scope_local_id IN NUMBER,
  sync_row_is_tombstone IN NUMBER,
  sync_create_peer_key IN NUMBER,
  sync_create_peer_timestamp IN NUMBER,
  sync_update_peer_key IN NUMBER,
  sync_update_peer_timestamp IN NUMBER,
  sync_row_timestamp IN NUMBER,
  sync_check_concurrency IN NUMBER,
  sync_row_count OUT NUMBER)
IS
BEGIN
  UPDATE {TrackingTable} side
     SET create_scope_local_id = sync_scope_local_id, scope_create_peer_key = sync_create_peer_key,
         scope_create_peer_timestamp = sync_create_peer_timestamp,
         update_scope_local_id = sync_scope_local_id, scope_update_peer_key = sync_update_peer_key,
         scope_update_peer_timestamp = sync_update_peer_timestamp,
         sync_row_is_tombstone = sync_row_is_tombstone, restore_timestamp = NULL
   WHERE {TrackingTablePrimaryKeyCondition}
     AND (sync_check_concurrency = 0 OR side.local_update_peer_timestamp = sync_row_timestamp);
  sync_row_count := SQL%ROWCOUNT;
END;
