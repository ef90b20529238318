/*
 * Adds one comment string to a schema action. The kind goes to SchemaAction unchanged, and the
 * comment stays null until SetComment is called.
 */
namespace Devart.Common.Entity
{
    internal abstract class CommentBase : SchemaAction
    {
        protected CommentBase(ActionKind kind) : base(kind)
        {
        }
        
        #region Properties
        
        private string comment;

        public string GetComment()
        {
            return comment;
        }

        public void SetComment(string value)
        {
            comment = value;
        }
        #endregion
    }
}
