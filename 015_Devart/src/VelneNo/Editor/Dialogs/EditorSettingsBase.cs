/*
 * Persists a subclass's settings object as XML through `XmlSerializer`, using the type and object
 * the subclass supplies via `GetSerializedType`, `GetDataObject` and `SetDataObject`. `ReadText`
 * serializes to the file at `path`, and `WriteText` deserializes from it. Exceptions are logged
 * through `ErrorLog` rather than thrown.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs
{

// Базовый класс с реализацией ITextPersistence, сохраняющий и восстанавливающий данные дочернего класса через XmlSerializer
internal class EditorSettingsBase : ITextPersistence
{
  public virtual void CopyFrom(ITextPersistence source)
  {
  }
  
  public void ReadText(string path)
  {
    try
    {
      // `FileMode.Create` replaces any existing file; the writer is closed before the stream.
      Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
      try
      {
        StreamWriter writer = new StreamWriter(stream);
        try
        {
          WriteTo(writer);
        }
        finally
        {
          writer.Close();
        }
      }
      finally
      {
        stream.Close();
      }
    }
    catch(Exception e)
    {
      ErrorLog.Write(e);
    }
  }
  
  public void WriteTo(TextWriter writer)
  {
    XmlSerializer xs = new XmlSerializer(GetSerializedType());
    try
    {
      xs.Serialize(writer, GetDataObject());
    }
    catch(Exception e)
    {
      // On a serialization failure, whatever was buffered is flushed before logging.
      writer.Flush();
      ErrorLog.Write(e);
    }
  }
  
  public void WriteText(string path)
  {
    try
    {
      Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      try
      {
        StreamReader reader = new StreamReader(stream);
        try
        {
          ReadFrom(reader);
        }
        finally
        {
          reader.Close();
        }
      }
      finally
      {
        stream.Close();
      }
    }
    catch(Exception e)
    {
      ErrorLog.Write(e);
    }
  }

  public void ReadFrom(TextReader reader)
  {
    XmlSerializer xs = new XmlSerializer(GetSerializedType());
    try
    {
      // When deserialization fails, `SetDataObject` is not called and the current data stays
      // unchanged.
      SetDataObject(xs.Deserialize(reader));
    }
    catch(Exception e)
    {
      ErrorLog.Write(e);
    }
  }
  
  public virtual Type GetSerializedType()
  {
    return null;
  }

  public virtual object GetDataObject()
  {
    return null;
  }

  public virtual void SetDataObject(object value)
  {
  }
}

} // namespace VelneNo.Editor.Dialogs
