/*
 * Event data carrying one Rectangle in the public Region field.
 */
namespace VelneNo.Editor
{
using System;
using System.Drawing;
internal class RegionEventArgs : EventArgs
{
    public Rectangle Region;

    public RegionEventArgs(Rectangle A_0)
    {
        this.Region = A_0;
    }
}
}
