/*
 * Builds a request that sends a list of cursor handles to the server. After the base header it
 * writes a true flag, then the number of handles, then each handle's Id as a 32-bit integer in
 * list order.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class ColumnIndexRequest : OracleMessage
    {
        private List<CursorHandle> items;
        public ColumnIndexRequest(List<CursorHandle> items, OracleNetSession session) : base(session)
        {
            this.cwg = 17;
            this.SetFunctionCode(105);
            this.items = items;
        }

        public override void Write()
        {
            base.Write();
            OutputWriter.WriteTrue();
            OutputWriter.WriteInt32(this.items.Count);
            for (int i = 0; i < this.items.Count; i++)
            {
                OutputWriter.WriteInt32((int) this.items[i].Id);
            }
        }
    }
}
