namespace Devart.Common.Entity
{
    /// <summary>
    /// A store function or procedure as the command builder calls it (StoredProcedure2).
    /// </summary>
    internal interface IProcedureDefinition
    {
        string GetSchema();

        string GetCommandText();

        bool GetIsReadOnly();

        string GetAlias();
    }
}
