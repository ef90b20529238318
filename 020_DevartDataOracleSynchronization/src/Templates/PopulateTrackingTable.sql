INSERT INTO {Name} ({PrimaryKeyColumns},
  create_scope_local_id, local_create_peer_key, local_create_peer_timestamp,
  update_scope_local_id, local_update_peer_key, local_update_peer_timestamp,
  sync_row_is_tombstone, last_change_datetime)
SELECT {TablePrimaryKeyColumnsList},
  NULL, 0, {GetNewTimestamp},
  NULL, 0, {GetNewTimestamp},
  0, SYSDATE
  FROM {Table} base
 WHERE NOT EXISTS (SELECT 1 FROM {Name} side WHERE {JoinCondition})
