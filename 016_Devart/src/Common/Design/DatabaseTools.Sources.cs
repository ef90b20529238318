using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.DbForge;
using Devart.Data.Design;

namespace Devart.Common.Design
{
  /// <summary>Where a design connection comes from: the tools' explorer, a component on the designer, or a wizard of its own.</summary>
  public enum SourceType
  {
    DesignTime,
    Component,
    Internal
  }

  /// <summary>A connection the design dialogs offer: its string and names, and the component it stands for where there is one.</summary>
  public class DesignConnection
  {
    public DesignConnection(string connectionString, string name, string displayName, SourceType source, DbConnection connection, object tag)
    {
      ConnectionString = connectionString;
      Name = name;
      DisplayName = displayName;
      Source = source;
      Connection = connection;
      Tag = tag;
    }

    public string ConnectionString { get; set; }
    public string Name { get; private set; }
    public string DisplayName { get; private set; }
    public SourceType Source { get; private set; }
    public DbConnection Connection { get; private set; }
    public object Tag { get; private set; }

    public override string ToString()
    {
      return DisplayName;
    }
  }

  public partial class DatabaseTools
  {
    private partial class DbForgeServiceHandle
    {
      /// <summary>A command's text and parameters as a SQL source; edits go back into the command.</summary>
      private class _SqlSourceForCommand : SqlSourceBase
      {
        protected readonly IDbCommand Command;

        protected _SqlSourceForCommand(IDbCommand command, DataAccessAdapter designerHelper)
          : base((IComponent)command, designerHelper)
        {
          Command = command;
        }

        public static SqlSourceBase FromCommand(IDbCommand command, DataAccessAdapter designerHelper)
        {
          SqlSourceBase source = _FindSource(command);
          if (source == null)
          {
            source = new _SqlSourceForCommand(command, designerHelper);
            _AddSource(command, source);
          }
          return source;
        }

        public override string ConnectionString
        {
          get { return Command.Connection == null ? null : Command.Connection.ConnectionString; }
        }

        public override string Sql
        {
          get { return Command.CommandText; }
          set
          {
            Command.CommandText = value;
            _CallComponentChanged();
          }
        }

        public override int ParameterCount
        {
          get { return Command.Parameters.Count; }
          set
          {
            while (Command.Parameters.Count > value)
              Command.Parameters.RemoveAt(Command.Parameters.Count - 1);
            while (Command.Parameters.Count < value)
              Command.Parameters.Add(Command.CreateParameter());
            _CallComponentChanged();
          }
        }

        public override void GetParameter(int index, out CommandParameterInfo info)
        {
          IDataParameter parameter = (IDataParameter)Command.Parameters[index];
          info.Name = parameter.ParameterName;
          info.DbType = parameter.DbType;
          info.Direction = parameter.Direction;
          info.Value = parameter.Value;
        }

        public override void SetParameter(int index, CommandParameterInfo info)
        {
          IDataParameter parameter = (IDataParameter)Command.Parameters[index];
          parameter.ParameterName = info.Name;
          parameter.DbType = info.DbType;
          parameter.Direction = info.Direction;
          parameter.Value = info.Value;
          _CallComponentChanged();
        }
      }

      /// <summary>A stored procedure call; the text is the routine name, changed only where the source was opened for editing.</summary>
      private class _SqlSourceForProcedure : _SqlSourceForCommand
      {
        private readonly bool editable;

        private _SqlSourceForProcedure(IDbCommand command, DataAccessAdapter designerHelper, bool editable)
          : base(command, designerHelper)
        {
          this.editable = editable;
        }

        public static SqlSourceBase FromProcedureCommand(IDbCommand command, DataAccessAdapter designerHelper, bool editable)
        {
          _SqlSourceForProcedure source = _FindSource(command) as _SqlSourceForProcedure;
          if (source == null || source.editable != editable)
          {
            if (source != null)
              source.Close();
            source = new _SqlSourceForProcedure(command, designerHelper, editable);
            _AddSource(command, source);
          }
          return source;
        }

        public override string Sql
        {
          get { return Command.CommandText; }
          set
          {
            if (!editable)
              throw new InvalidOperationException("The procedure call was opened to show its data, not to be edited.");
            base.Sql = value;
          }
        }
      }

      /// <summary>A TableDirect command as the query of all its table's rows; new SQL makes it a text command.</summary>
      private class _SqlSourceForTable : _SqlSourceForCommand
      {
        private _SqlSourceForTable(IDbCommand command, DataAccessAdapter designerHelper)
          : base(command, designerHelper)
        {
        }

        public static new SqlSourceBase FromCommand(IDbCommand command, DataAccessAdapter designerHelper)
        {
          SqlSourceBase source = _FindSource(command) as _SqlSourceForTable;
          if (source == null)
          {
            source = new _SqlSourceForTable(command, designerHelper);
            _AddSource(command, source);
          }
          return source;
        }

        public override string Sql
        {
          get { return Command.CommandType == CommandType.TableDirect ? "SELECT * FROM " + DesignerHelper.DbToolsProvider.QuoteName(Command.CommandText) : Command.CommandText; }
          set
          {
            Command.CommandType = CommandType.Text;
            base.Sql = value;
          }
        }
      }

      /// <summary>A script component's text; a script has no parameters.</summary>
      private class _SqlSourceFromScript : SqlSourceBase
      {
        private readonly DbScript script;

        private _SqlSourceFromScript(DbScript script, DataAccessAdapter designerHelper)
          : base(script, designerHelper)
        {
          this.script = script;
        }

        public static SqlSourceBase FromScript(DbScript script, DataAccessAdapter designerHelper)
        {
          SqlSourceBase source = _FindSource(script);
          if (source == null)
          {
            source = new _SqlSourceFromScript(script, designerHelper);
            _AddSource(script, source);
          }
          return source;
        }

        public override string ConnectionString
        {
          get { return script.Connection == null ? null : script.Connection.ConnectionString; }
        }

        public override string Sql
        {
          get { return script.ScriptText; }
          set
          {
            script.ScriptText = value;
            _CallComponentChanged();
          }
        }

        public override int ParameterCount
        {
          get { return 0; }
          set
          {
            if (value != 0)
              throw new NotSupportedException("A script has no parameters.");
          }
        }

        public override void GetParameter(int index, out CommandParameterInfo info)
        {
          throw new ArgumentOutOfRangeException("index");
        }

        public override void SetParameter(int index, CommandParameterInfo info)
        {
          throw new ArgumentOutOfRangeException("index");
        }
      }

      /// <summary>A dump component's text and connection, read through its DumpText and Connection properties.</summary>
      private class _SqlSourceFromDump : SqlSourceBase
      {
        private readonly PropertyDescriptor text;
        private readonly PropertyDescriptor connection;

        private _SqlSourceFromDump(Component dump, DataAccessAdapter designerHelper)
          : base(dump, designerHelper)
        {
          PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(dump);
          text = properties["DumpText"];
          connection = properties["Connection"];
          if (text == null)
            throw new ArgumentException("The component has no dump text.", "dump");
        }

        public static SqlSourceBase FromDump(Component dump, DataAccessAdapter designerHelper)
        {
          SqlSourceBase source = _FindSource(dump);
          if (source == null)
          {
            source = new _SqlSourceFromDump(dump, designerHelper);
            _AddSource(dump, source);
          }
          return source;
        }

        public override string ConnectionString
        {
          get
          {
            IDbConnection value = connection == null ? null : connection.GetValue(Component) as IDbConnection;
            return value == null ? null : value.ConnectionString;
          }
        }

        public override string Sql
        {
          get { return (string)text.GetValue(Component); }
          set
          {
            text.SetValue(Component, value);
            _CallComponentChanged();
          }
        }

        public override int ParameterCount
        {
          get { return 0; }
          set
          {
            if (value != 0)
              throw new NotSupportedException("A dump has no parameters.");
          }
        }

        public override void GetParameter(int index, out CommandParameterInfo info)
        {
          throw new ArgumentOutOfRangeException("index");
        }

        public override void SetParameter(int index, CommandParameterInfo info)
        {
          throw new ArgumentOutOfRangeException("index");
        }
      }
    }
  }
}
