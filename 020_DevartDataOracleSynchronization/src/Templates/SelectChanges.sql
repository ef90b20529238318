CREATE OR REPLACE FUNCTION {Name} (
  sync_min_timestamp IN NUMBER,
  sync_scope_local_id IN NUMBER,
  sync_scope_restore_count IN NUMBER,
  sync_update_peer_key IN NUMBER,
  sync_metadata_only IN NUMBER,
  sync_initialize IN NUMBER{FilterParametersDefinition})
RETURN SYS_REFCURSOR IS
  changes SYS_REFCURSOR;
BEGIN
  OPEN changes FOR
    SELECT {TrackingTablePkColumnsList}{TableNonPkColumnsList},
           side.sync_row_is_tombstone,
           side.local_update_peer_timestamp AS sync_row_timestamp,
           CASE WHEN side.update_scope_local_id IS NULL OR side.update_scope_local_id <> sync_scope_local_id
                THEN side.local_update_peer_timestamp ELSE side.scope_update_peer_timestamp END AS sync_update_peer_timestamp,
           CASE WHEN side.update_scope_local_id IS NULL OR side.update_scope_local_id <> sync_scope_local_id
                THEN side.local_update_peer_key ELSE side.scope_update_peer_key END AS sync_update_peer_key,
           CASE WHEN side.create_scope_local_id IS NULL OR side.create_scope_local_id <> sync_scope_local_id
                THEN side.local_create_peer_timestamp ELSE side.scope_create_peer_timestamp END AS sync_create_peer_timestamp,
           CASE WHEN side.create_scope_local_id IS NULL OR side.create_scope_local_id <> sync_scope_local_id
                THEN side.local_create_peer_key ELSE side.scope_create_peer_key END AS sync_create_peer_key
      FROM {Table} base RIGHT JOIN {TrackingTable} side ON {JoinCondition}
     WHERE ({FilterCondition} OR side.sync_row_is_tombstone = 1)
       AND (side.update_scope_local_id IS NULL OR side.update_scope_local_id <> sync_scope_local_id
            OR side.restore_timestamp > sync_min_timestamp)
       AND side.local_update_peer_timestamp > sync_min_timestamp;
  RETURN changes;
END;
