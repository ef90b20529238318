using System;

namespace Devart.Data.Oracle
{
  /// <summary>An Oracle VARRAY value bound to the connection that read it.</summary>
  internal class ConnectedCollectionValue
  {
    internal readonly CollectionValue value;
    internal readonly OracleConnection connection;
    internal readonly bool isReadOnly;

    internal ConnectedCollectionValue(CollectionValue value, OracleConnection connection, bool isReadOnly)
    {
      this.value = value;
      this.connection = connection;
      this.isReadOnly = isReadOnly;
    }
  }

  /// <summary>Tells of a changed value: the name of what changed and its new value.</summary>
  internal class ValueChangedEventArgs : EventArgs
  {
    internal readonly string name;
    internal readonly object value;

    internal ValueChangedEventArgs(string name, object value)
    {
      this.name = name;
      this.value = value;
    }
  }

  /// <summary>Tells of a state change of a notification or subscription.</summary>
  internal class StateChangedEventArgs : EventArgs
  {
    internal readonly int state;

    internal StateChangedEventArgs(int state)
    {
      this.state = state;
    }
  }

  /// <summary>The value handed to a callback.</summary>
  internal class CallbackValue
  {
    internal readonly object value;

    internal CallbackValue(object value)
    {
      this.value = value;
    }
  }
}
