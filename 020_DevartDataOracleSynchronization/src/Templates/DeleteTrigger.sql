CREATE OR REPLACE TRIGGER {Name}
  AFTER DELETE ON {Table}
  REFERENCING OLD AS oldrow
  FOR EACH ROW
DECLARE
  ts NUMBER;
BEGIN
  SELECT {GetNewTimestamp} INTO ts FROM dual;
  UPDATE {TrackingTable}
     SET sync_row_is_tombstone = 1, local_update_peer_key = 0, local_update_peer_timestamp = ts,
         update_scope_local_id = NULL, restore_timestamp = NULL, last_change_datetime = SYSDATE
   WHERE {TriggerUpdateDeleteCondition};
END;
