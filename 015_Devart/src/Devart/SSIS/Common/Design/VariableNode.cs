/*
 * A variable entry for the browser tree: the constructor copies the name, type code, system flag
 * and description into the base node's properties, and Type reports NodeKind.Variable.
 */
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
    internal class VariableNode : BrowserNode
    {
        public VariableNode(string name, TypeCode datatype, bool system, string description)
        {
            Name = name;
            DataType = datatype;
            SystemVariable = system;
            Description = description;
        }

        public override NodeKind Type => NodeKind.Variable;
    }
}
