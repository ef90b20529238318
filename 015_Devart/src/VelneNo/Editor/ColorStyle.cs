/*
 * Holds a named color style: foreground, background and outline colors, a level and mark flags. It
 * exposes these through ISeries and asks its host ChartModel to redraw when they change. Each
 * setter stores only a differing value and then calls NotifyChanged. NotifyChanged invalidates the
 * host unless an update batch is open or there is no host. SuspendUpdate and ResumeUpdate nest a
 * counter, so CopyFrom can assign every value and cause one invalidation when the outermost batch
 * closes. ResolveForeground and ResolveBackground pick the stored colors either directly or
 * swapped, depending on the Flag2 bit.
 */
using System.Drawing;
using VelneNo.Design;
using VelneNo.Syntax;
using System.ComponentModel;

namespace VelneNo.Editor
{
    [TypeConverter(typeof(ColorStyleConverter))]
    internal class ColorStyle : ISeries
    {
        /// <summary>
        /// Depth of open update batches; while it is above zero, NotifyChanged does nothing.
        /// </summary>
        private int updateCount;

        private string name = string.Empty;

        private Color foreground = EditorDefaults.WindowTextColor;

        private Color background = EditorDefaults.EditorBackColor;

        /// <summary>
        /// Color.Empty means no outline, and it is the value ClearOutline restores.
        /// </summary>
        private Color outline = Color.Empty;

        /// <summary>
        /// -1 is also the value ResetLevel restores.
        /// </summary>
        private int level = -1;

        /// <summary>
        /// Stays null after the parameterless constructor, and nothing can set it later, so such a
        /// style never invalidates anything.
        /// </summary>
        private ChartModel host;

        /// <summary>
        /// HasColorFlags compares against this starting value, and both Resolve methods branch on
        /// its Flag2 bit.
        /// </summary>
        private MarkFlags flags = EditorDefaults.SelectionStateValue;

        public ColorStyle()
        {
        }

        public ColorStyle(ChartModel host)
        {
            this.host = host;
        }

        /// <summary>
        /// Assigns fields directly rather than through the setters, so building a style raises no
        /// invalidation.
        /// </summary>
        public ColorStyle(ChartModel host, string name, Color foreground, Color background, Color outline, int level, MarkFlags flags)
        {
            this.host = host;
            this.name = name;
            this.foreground = foreground;
            this.background = background;
            this.outline = outline;
            this.level = level;
            this.flags = flags;
        }

        /// <summary>
        /// Each call must be paired with ResumeUpdate, as CopyFrom does inside a finally block.
        /// </summary>
        protected void SuspendUpdate()
        {
            this.updateCount++;
        }

        protected void ResumeUpdate()
        {
            // When the count returns to zero, one invalidation covers the whole batch, even if no
            // value actually changed.
            this.updateCount--;
            if (this.updateCount == 0)
            {
                this.NotifyChanged();
            }
        }

        protected void NotifyChanged()
        {
            // Skipped both inside a batch and when no host is attached.
            if (this.updateCount == 0 && this.host != null)
            {
                this.host.Invalidate();
            }
        }

        public void CopyFrom(ISeries source)
        {
            // Batching turns up to five setter notifications into a single invalidation at the
            // end.
            this.SuspendUpdate();
            try
            {
                // Name has no change notification, so it is copied without any redraw request of
                // its own.
                this.Name = source.Name;
                this.Foreground = source.Foreground;
                this.Background = source.Background;
                this.Outline = source.Outline;
                this.Level = source.Level;
                this.Flags = source.Flags;
            }
            finally
            {
                // Runs in finally, so an exception while reading source still closes the batch and
                // keeps the counter balanced.
                this.ResumeUpdate();
            }
        }

        /// <summary>
        /// With Flag2 set, the stored foreground is used; with it clear, the stored background is
        /// used instead. Example: Flag2 clear, background Color.Empty, foreground Red, and
        /// ResolveForeground(Black) returns Black.
        /// </summary>
        public Color ResolveForeground(Color defaultColor)
        {
            Color fp = ((this.flags & MarkFlags.Flag2) != MarkFlags.None) ? this.foreground : this.background;
            if (fp != Color.Empty)
            {
                return fp;
            }
            return defaultColor;
        }

        /// <summary>
        /// Mirror of ResolveForeground: with Flag2 clear, the stored foreground serves as the
        /// background color.
        /// </summary>
        public Color ResolveBackground(Color defaultColor)
        {
            Color fp = ((this.flags & MarkFlags.Flag2) != MarkFlags.None) ? this.background : this.foreground;
            if (fp != Color.Empty)
            {
                return fp;
            }
            return defaultColor;
        }

        public virtual void ResetBackground()
        {
            this.Background = EditorDefaults.EditorBackColor;
        }

        /// <summary>
        /// Explicit ISeries members forward to the virtual methods, so calls through the interface
        /// still reach a subclass override.
        /// </summary>
        void ISeries.ResetBackground()
        {
            this.ResetBackground();
        }

        public virtual void ResetForeground()
        {
            this.Foreground = EditorDefaults.WindowTextColor;
        }

        void ISeries.ResetForeground()
        {
            this.ResetForeground();
        }

        public virtual void ClearOutline()
        {
            this.Outline = Color.Empty;
        }

        void ISeries.ClearOutline()
        {
            this.ClearOutline();
        }

        public virtual void SetInverseFlag()
        {
            // Replaces all flags with Flag2 alone rather than adding the bit to the existing ones.
            this.Flags = MarkFlags.Flag2;
        }

        void ISeries.SetInverseFlag()
        {
            this.SetInverseFlag();
        }

        public virtual void ResetLevel()
        {
            this.Level = -1;
        }

        void ISeries.ResetLevel()
        {
            this.ResetLevel();
        }

        public bool HasForeground()
        {
            // Compares against the value the field starts with and ResetForeground restores, so a
            // style built without colors reports false.
            return this.foreground != EditorDefaults.WindowTextColor;
        }

        public bool HasBackground()
        {
            return this.background != EditorDefaults.EditorBackColor;
        }

        public bool HasCustomBackground()
        {
            // Unlike HasBackground, this tests against Color.Empty, so a background explicitly
            // equal to the editor default still counts.
            return this.background != Color.Empty;
        }

        public bool HasColorFlags()
        {
            return this.flags != EditorDefaults.SelectionStateValue;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // No equality check and no NotifyChanged, so renaming never invalidates the host.
                this.name = value;
            }
        }

        string ISeries.Name
        {
            get
            {
                return this.Name;
            }
        }

        public Color Foreground
        {
            get
            {
                return this.foreground;
            }
            set
            {
                // The equality check keeps setting the same color again from triggering a
                // redundant invalidation.
                if (this.foreground != value)
                {
                    this.foreground = value;
                    this.NotifyChanged();
                }
            }
        }

        Color ISeries.Foreground
        {
            get
            {
                return this.Foreground;
            }
            set
            {
                this.Foreground = value;
            }
        }

        public Color Background
        {
            get
            {
                return this.background;
            }
            set
            {
                if (this.background != value)
                {
                    this.background = value;
                    this.NotifyChanged();
                }
            }
        }

        Color ISeries.Background
        {
            get
            {
                return this.Background;
            }
            set
            {
                this.Background = value;
            }
        }

        public Color Outline
        {
            get
            {
                return this.outline;
            }
            set
            {
                if (this.outline != value)
                {
                    this.outline = value;
                    this.NotifyChanged();
                }
            }
        }

        Color ISeries.Outline
        {
            get
            {
                return this.Outline;
            }
            set
            {
                this.Outline = value;
            }
        }

        /// <summary>
        /// Converts through ColorCodec and assigns through Foreground, so change notification and
        /// batching still apply.
        /// </summary>
        public string ForegroundText
        {
            get
            {
                return ColorCodec.ToText(this.Foreground);
            }
            set
            {
                this.Foreground = ColorCodec.FromText(value);
            }
        }

        public string BackgroundText
        {
            get
            {
                return ColorCodec.ToText(this.Background);
            }
            set
            {
                this.Background = ColorCodec.FromText(value);
            }
        }

        public string OutlineText
        {
            get
            {
                return ColorCodec.ToText(this.Outline);
            }
            set
            {
                this.Outline = ColorCodec.FromText(value);
            }
        }

        public int Level
        {
            get
            {
                return this.level;
            }
            set
            {
                if (this.level != value)
                {
                    this.level = value;
                    this.NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Read-only through ISeries; only the class's own Level property has a setter.
        /// </summary>
        int ISeries.Level
        {
            get
            {
                return this.Level;
            }
        }

        public MarkFlags Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                if (this.flags != value)
                {
                    this.flags = value;
                    this.NotifyChanged();
                }
            }
        }

        MarkFlags ISeries.Flags
        {
            get
            {
                return this.Flags;
            }
        }

        /// <summary>
        /// No setter, so the host is fixed when the style is constructed.
        /// </summary>
        public ChartModel Host
        {
            get
            {
                return this.host;
            }
        }
    }
}
