/*
 * A column alias that stands for a group of member columns under one name. The constructor copies
 * each given member into the ordered MemberColumns list and into a lookup keyed by member name.
 * SqlStatement.WriteSelect reads OutputColumns from such a column to reserve every member alias
 * before it renames its own columns.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class CompositeColumn : TableAlias
  {
    private List<TableAlias> groupedColumns;
    private List<TableAlias> memberColumns;
    private List<TableAlias> outputColumns;
    private bool isExpanded;
    private Dictionary<string, TableAlias> memberIndex;

    public CompositeColumn(string name, DbExpression2 source, List<TableAlias> members) : base(name, source)
    {
      this.groupedColumns = new List<TableAlias>();
      this.memberColumns = new List<TableAlias>();
      this.outputColumns = new List<TableAlias>();
      // Names are matched with the current culture and case ignored, so "Id" and "ID" share one
      // entry.
      this.memberIndex = new Dictionary<string, TableAlias>(StringComparer.CurrentCultureIgnoreCase);
      foreach (TableAlias member in members)
      {
        // With duplicate names the index keeps the last member, but MemberColumns still holds
        // both.
        this.memberIndex[member.Name] = member;
        this.MemberColumns.Add(member);
      }
    }

    internal List<TableAlias> GroupedColumns
    {
      get { return this.groupedColumns; }
      set { this.groupedColumns = value; }
    }

    internal List<TableAlias> MemberColumns
    {
      get { return this.memberColumns; }
    }

    internal List<TableAlias> OutputColumns
    {
      get { return this.outputColumns; }
      set { this.outputColumns = value; }
    }

    internal bool IsExpanded
    {
      get { return this.isExpanded; }
      set { this.isExpanded = value; }
    }

    internal Dictionary<string, TableAlias> MemberIndex
    {
      get { return this.memberIndex; }
    }
  }
}
