/*
 * Holds a start, end and step index as three plain integers with a getter and a setter each.
 */
namespace Devart.Common.Entity
{
    internal class IndexRange
    {
        private int startIndex;
        private int endIndex;
        private int stepIndex;

        /// <summary>
        /// Every field starts at -1. No setter checks its argument, so negative or reversed values
        /// are stored as given.
        /// </summary>
        public IndexRange()
        {
            SetStartIndex(-1);
            SetEndIndex(-1);
            SetStepIndex(-1);
        }

        public int GetStartIndex()
        {
            return startIndex;
        }

        public void SetStartIndex(int value)
        {
            startIndex = value;
        }

        public int GetEndIndex()
        {
            return endIndex;
        }

        public void SetEndIndex(int value)
        {
            endIndex = value;
        }

        public int GetStepIndex()
        {
            return stepIndex;
        }

        public void SetStepIndex(int value)
        {
            stepIndex = value;
        }
    }
}
