CREATE OR REPLACE FUNCTION {Name} (
  {PrimaryKeyParametersDefinition},
  sync_scope_local_id IN NUMBER)
RETURN SYS_REFCURSOR IS
  row_cursor SYS_REFCURSOR;
BEGIN
  OPEN row_cursor FOR
    SELECT {TrackingTablePkColumnsList}{TableNonPkColumnsList},
           side.sync_row_is_tombstone,
           side.local_update_peer_timestamp AS sync_row_timestamp,
           side.local_create_peer_key AS sync_create_peer_key,
           side.local_create_peer_timestamp AS sync_create_peer_timestamp
      FROM {Table} base RIGHT JOIN {TrackingTable} side ON {JoinCondition}
     WHERE {TrackingTablePrimaryKeyCondition};
  RETURN row_cursor;
END;
