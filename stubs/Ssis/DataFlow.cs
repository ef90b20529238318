// Stand-in for the SSIS data-flow task engine: holds components and paths, lays out one buffer type
// per asynchronous output (its columns plus those added by synchronous components downstream),
// and runs the components: PreExecute, PrimeOutput for sources, ProcessInput down each path, PostExecute.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public sealed class DataFlow : IDTSBufferManager100
    {
        private readonly List<ComponentMetaData> components = new List<ComponentMetaData>();
        private readonly Dictionary<int, BufferColumn[]> bufferTypes = new Dictionary<int, BufferColumn[]>();
        private readonly Dictionary<int, List<object[]>> received = new Dictionary<int, List<object[]>>();

        public DataFlow() : this(new Package()) { }
        public DataFlow(Package package) { Package = package; }

        public Package Package { get; private set; }

        /// <summary>Adds the component and calls ProvideComponentProperties, as the designer does on drop.</summary>
        public IDTSComponentMetaData100 Add(PipelineComponent component)
        {
            var metaData = new ComponentMetaData(component);
            component.ComponentMetaData = metaData;
            component.BufferManager = this;
            component.VariableDispenser = Package.Variables;
            components.Add(metaData);
            metaData.Instantiate().ProvideComponentProperties();
            return metaData;
        }

        /// <summary>Joins an output to an input (a data-flow path).</summary>
        public void Connect(IDTSOutput100 output, IDTSInput100 input)
        {
            ((Port)output).Path = (Port)input;
            ((Port)input).Path = (Port)output;
        }

        public int FindColumnByLineageID(int hBufferType, int lineageID)
        {
            BufferColumn[] columns = bufferTypes[hBufferType];
            for (int i = 0; i < columns.Length; i++)
                if (columns[i].LineageID == lineageID)
                    return i;
            throw new ArgumentException(string.Format("Lineage ID {0} is not in buffer type {1}.", lineageID, hBufferType));
        }

        /// <summary>Rows that reached an output with no path, by column name (plus ErrorCode on an error output).</summary>
        public List<Dictionary<string, object>> RowsAt(IDTSOutput100 output)
        {
            var port = (Port)output;
            var result = new List<Dictionary<string, object>>();
            List<object[]> rows;
            if (!received.TryGetValue(port.ID, out rows))
                return result;
            BufferColumn[] layout = bufferTypes[port.Buffer];
            var names = port.VisibleColumns().GroupBy(c => c.LineageID).ToDictionary(g => g.Key, g => g.First().Name);
            foreach (object[] row in rows)
            {
                var values = new Dictionary<string, object>();
                for (int i = 0; i < layout.Length; i++)
                {
                    string name;
                    if (names.TryGetValue(layout[i].LineageID, out name))
                        values[name] = row[i];
                }
                if (row.Length > layout.Length)
                    values["ErrorCode"] = row[layout.Length];
                result.Add(values);
            }
            return result;
        }

        /// <summary>Validates and runs every component; throws if one is not valid or fails.</summary>
        public void Execute()
        {
            received.Clear();
            PlanBuffers();
            foreach (ComponentMetaData c in components)
            {
                c.Component.AcquireConnections(null);
                DTSValidationStatus status = c.Component.Validate();
                if (status != DTSValidationStatus.VS_ISVALID)
                    throw new InvalidOperationException(c.IdentificationString + " failed validation: " + status + " " + string.Join("; ", c.Errors));
            }
            try
            {
                foreach (ComponentMetaData c in components)
                    c.Component.PreExecute();
                foreach (ComponentMetaData source in components.Where(c => c.InputCollection.Count == 0))
                {
                    Port[] outputs = ((OutputCollection)source.OutputCollection).Items.ToArray();
                    PipelineBuffer[] buffers = outputs.Select(o => new PipelineBuffer(bufferTypes[o.Buffer], new List<object[]>(), false)).ToArray();
                    source.Component.PrimeOutput(outputs.Length, outputs.Select(o => o.ID).ToArray(), buffers);
                    for (int i = 0; i < outputs.Length; i++)
                        Deliver(outputs[i], buffers[i].Rows);
                }
                foreach (ComponentMetaData c in components)
                    c.Component.PostExecute();
            }
            finally
            {
                foreach (ComponentMetaData c in components)
                    c.Component.ReleaseConnections();
            }
        }

        private void Deliver(Port output, List<object[]> rows)
        {
            if (output.Path == null)
            {
                received[output.ID] = rows;
                return;
            }
            Port input = output.Path;
            PipelineComponent component = input.Component.Component;
            var buffer = new PipelineBuffer(bufferTypes[input.Buffer], rows, false);
            component.ProcessInput(input.ID, buffer);
            component.ProcessInput(input.ID, new PipelineBuffer(bufferTypes[input.Buffer], new List<object[]>(), true));
            foreach (Port next in ((OutputCollection)input.Component.OutputCollection).Items.Where(o => o.SynchronousInputID == input.ID))
            {
                List<object[]> routed;
                if (next.ExclusionGroup == 0)
                    routed = rows;
                else
                    routed = buffer.Routes.Where(r => r.Value == next.ID).Select(r => next.IsErrorOut ? WithError(rows[r.Key], buffer, r.Key) : rows[r.Key]).ToList();
                Deliver(next, routed);
            }
        }

        private static object[] WithError(object[] row, PipelineBuffer buffer, int index)
        {
            int code;
            buffer.ErrorCodes.TryGetValue(index, out code);
            object[] copy = new object[row.Length + 1];
            row.CopyTo(copy, 0);
            copy[row.Length] = code;
            return copy;
        }

        /// <summary>One buffer type per asynchronous output, shared by everything synchronous downstream.</summary>
        private void PlanBuffers()
        {
            bufferTypes.Clear();
            foreach (ComponentMetaData c in components)
                foreach (Port output in ((OutputCollection)c.OutputCollection).Items.Where(o => o.SynchronousInputID == 0))
                {
                    var layout = new List<Port>();
                    Collect(output, layout);
                    BufferColumn[] columns = layout.SelectMany(p => ((OutputColumnCollection)p.OutputColumnCollection).Items)
                        .Select(col => new BufferColumn { LineageID = col.LineageID, DataType = col.DataType, CodePage = col.CodePage }).ToArray();
                    bufferTypes[output.ID] = columns;
                    foreach (Port p in layout)
                    {
                        p.Buffer = output.ID;
                        if (p.Path != null)
                            p.Path.Buffer = output.ID;
                    }
                }
        }

        private static void Collect(Port output, List<Port> layout)
        {
            layout.Add(output);
            if (output.Path == null)
                return;
            Port input = output.Path;
            foreach (Port next in ((OutputCollection)input.Component.OutputCollection).Items.Where(o => o.SynchronousInputID == input.ID))
                Collect(next, layout);
        }
    }
}
