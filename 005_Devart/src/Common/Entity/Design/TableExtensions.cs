/*
 * Extension methods that get and set a TableModel's SchemaName. The base factory reads the name
 * back to build "schema.name" lookup keys.
 */
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace Devart.Common.Entity.Design
{
    internal static class TableExtensions
    {
        public static void SetSchemaName(this TableModel table, string value)
        {
            table.SchemaName = value;
        }

        public static string GetSchemaName(this TableModel table)
        {
            return table.SchemaName;
        }
    }
}
