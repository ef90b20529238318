namespace Devart.Security
{
  /// <summary>
  /// Where an SSH key named by a key URL is kept: a file (file:// or a plain path), an embedded
  /// resource (resource://), the Windows key storage (storage://), the key text itself (binary://)
  /// or a named in-memory entry (memory://).
  /// </summary>
  internal enum StorageType
  {
    File,
    Resource,
    WinStorage,
    Binary,
    Memory,
  }
}
