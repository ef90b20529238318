/*
 * Holds numeric settings as plain fields: a long increment, an int position, a cycled flag and
 * optional maximum and minimum bounds, built through the Create factory. No setter checks ranges,
 * so a minimum above the maximum or a zero increment is stored as given.
 */
namespace Devart.Common.Entity
{
    internal class NumericSpec : EntityBase
    {
        protected NumericSpec()
            : base()
        {
        }
        
        #region Factory constructor
        
        [System.Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static NumericSpec Create()
        {
            return new NumericSpec();
        }

        #endregion

        #region Properties

        private long increment;

        public long GetIncrement()
        {
            return increment;
        }

        public void SetIncrement(long value)
        {
            increment = value;
        }

        private int position;

        public int GetPosition()
        {
            return position;
        }

        public void SetPosition(int value)
        {
            position = value;
        }

        private bool cycled;

        public bool GetCycled()
        {
            return cycled;
        }

        public void SetCycled(bool value)
        {
            cycled = value;
        }

        /// <summary>
        /// Nullable so an unset bound stays distinct from zero. Both bounds start null, while
        /// increment and position start at 0 and cycled starts false.
        /// </summary>
        private long? maxValue;

        public long? GetMaxValue()
        {
            return maxValue;
        }

        public void SetMaxValue(long? value)
        {
            maxValue = value;
        }

        private long? minValue;

        public long? GetMinValue()
        {
            return minValue;
        }

        public void SetMinValue(long? value)
        {
            minValue = value;
        }
        
        #endregion
    }
}
