/*
 * Holds a temporary LOB that is created as soon as the object is built. For NClob it sets charset
 * form 2 and id 1000; for any non-BLOB type, the Unicode setting or ForceUnicode also sets id
 * 1000. An NClob is created by binding the locator into a PL/SQL dbms_lob.createtemporary call,
 * and other types through OCILobCreateTemporary. isEmpty stays true until a write, read or
 * CompleteWrite call. While it is true, Truncate is skipped, IsAtEnd reports true and the buffered
 * length is 0.
 */
using System;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal sealed partial class TemporaryLobAccessor : LobLocator
  {
    #region Constructors

    public TemporaryLobAccessor(ConnectionContext context, BindFlags lobType, bool cache)
      : base(context)
    {
      SetBufferSize(50);
      if (lobType == BindFlags.NClob)
      {
        charsetForm = 2;
        charsetId = 1000;
      }
      if (context.ValueConverter().UseUnicode() || NameUtil.ForceUnicode)
      {
        if (lobType != BindFlags.Blob)
          charsetId = 1000;
      }
      if (lobType == BindFlags.NClob)
      {
        using (StringValue statement = new CharValue(context, false))
        {
          statement.SetCommandText("begin sys.dbms_lob.createtemporary(:1, false); end;");
          BindParameterInfo[] parameters = new BindParameterInfo[]
            {
              new BindParameterInfo()
              {
                Name = "1",
                DataType = 112,
                Direction = 2,
                IndicatorOffset = 0,
                ValueOffset = 2,
                ValueLength = IntPtr.Size
              }
            };
          // Two bytes sit in front of the handle, which matches ValueOffset 2. With an 8-byte
          // IntPtr the buffer is 10 bytes long.
          byte[] buffer = new byte[2 + IntPtr.Size];
          // The locator handle is written into the bind buffer so the PL/SQL block creates the
          // temporary LOB in that locator.
          BufferHelper.WriteHandle(buffer, parameters[0].ValueOffset, locator);
          statement.FillRows(parameters, buffer, null);
          statement.TryReadRow(1, BindModes.Default);
        }
      }
      else
      {
        // The charset id and form chosen above go into the call, and CheckError checks its status.
        CheckError(OciClient.OCILobCreateTemporary(serviceContext, errorHandle, locator, charsetId, charsetForm, (byte) lobType, cache, 10));
      }
      isEmpty = true;
    }

    #endregion

    #region Overrides

    public override void CompleteWrite(LobStream lob)
    {
      isEmpty = false;
      base.CompleteWrite(lob);
    }

    public override int WriteBuffer(int offset,
      byte[] buffer,
      int bufferOffset,
      int count)
    {
      isEmpty = false;
      return base.WriteBuffer(offset, buffer, bufferOffset, count);
    }

    public override long WriteLob(LobStream lob,
      int offset,
      int lobOffset,
      int count)
    {
      isEmpty = false;
      return base.WriteLob(lob, offset, lobOffset, count);
    }

    public override long ReadLob(LobStream lob,
      int offset,
      int lobOffset,
      int count)
    {
      // Reading also clears isEmpty, just as the write paths do.
      isEmpty = false;
      return base.ReadLob(lob, offset, lobOffset, count);
    }

    public override void Truncate(int length)
    {
      // A LOB that has never been touched is left as it is and is not truncated.
      if (!isEmpty)
        base.Truncate(length);
    }

    public override int ReadBuffer(int offset,
      int count)
    {
      return base.ReadBuffer(offset, count);
    }

        public override bool IsSeekable()
    {
      return true;
    }

        public override bool IsAtEnd()
    {
      if (isEmpty)
      {
        return true;
      }
      return base.IsAtEnd();
    }

    public override int GetBufferedLength()
    {
      if (isEmpty)
      {
        return 0;
      }
      return base.GetBufferedLength();
    }

    #endregion
  }
}
