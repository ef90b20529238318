CREATE OR REPLACE TRIGGER {Name}
  AFTER UPDATE ON {Table}
  REFERENCING OLD AS oldrow NEW AS newrow
  FOR EACH ROW
DECLARE
  ts NUMBER;
BEGIN
  SELECT {GetNewTimestamp} INTO ts FROM dual;
  UPDATE {TrackingTable}
     SET local_update_peer_key = 0, local_update_peer_timestamp = ts,
         update_scope_local_id = NULL, restore_timestamp = NULL, last_change_datetime = SYSDATE{TriggerFilterUpdateColumns}
   WHERE {TriggerUpdateDeleteCondition};
END;
