/*
 * Carries a graphics context, scroll mode, style flags, bounds and token state with an event, plus
 * a Handled flag that handlers can set.
 */
using System;
using VelneNo.Common;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace VelneNo.Editor
{
    internal class ChangeEventArgs : EventArgs
    {
        public IGraphicsContext Document;

        public ScrollMode Scope;

        public StyleFlags Token;

        public Rectangle Bounds;

        public TokenState State;

        public bool Handled;
    }
}
