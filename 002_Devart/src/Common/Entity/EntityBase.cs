/*
 * Root of the entity classes, carrying one label string that stays null until set and is never
 * validated.
 */
namespace Devart.Common.Entity
{
    internal class EntityBase
    {
        public EntityBase()
        {
        }
        
        #region Properties
        
        private string label;

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }
        #endregion
    }
}
