CREATE OR REPLACE TRIGGER {Name}
  AFTER INSERT ON {Table}
  REFERENCING NEW AS newrow
  FOR EACH ROW
DECLARE
  ts NUMBER;
BEGIN
  SELECT {GetNewTimestamp} INTO ts FROM dual;
  UPDATE {TrackingTable}
     SET sync_row_is_tombstone = 0, local_update_peer_key = 0, local_update_peer_timestamp = ts,
         update_scope_local_id = NULL, restore_timestamp = NULL, last_change_datetime = SYSDATE{TriggerFilterUpdateColumns}
   WHERE {TriggerInsertCheckCondition};
  IF SQL%ROWCOUNT = 0 THEN
    INSERT INTO {TrackingTable} (
          {TriggerInsertColumnsList},
          create_scope_local_id, local_create_peer_key, local_create_peer_timestamp,
          update_scope_local_id, local_update_peer_key, local_update_peer_timestamp,
          sync_row_is_tombstone, last_change_datetime)
    VALUES (
          {TriggerInsertValuesList},
          NULL, 0, ts,
          NULL, 0, ts,
          0, SYSDATE);
  END IF;
END;
