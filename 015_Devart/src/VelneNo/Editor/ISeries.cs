using System.Drawing;

namespace VelneNo.Editor
{
    /// <summary>
    /// A named, levelled colour entry (line style, bookmark or marker kind).
    /// </summary>
    internal interface ISeries
    {
        void ClearOutline();

        void ResetBackground();

        void ResetForeground();

        void ResetLevel();

        void SetInverseFlag();

        Color Background { get; set; }

        MarkFlags Flags { get; }

        Color Foreground { get; set; }

        int Level { get; }

        string Name { get; }

        Color Outline { get; set; }
    }
}
