/*
 * Orders TreeView nodes by their DataSetNodeTag: column nodes come before all other nodes, columns
 * keep their DataColumn.Ordinal order, and the other nodes sort by text using string.Compare.
 */
using System.Collections;
using System.Data;
using System.Windows.Forms;

#nullable disable
namespace Devart.Common.Vs
{
  /// <summary>
  /// This class represents comparator for TreeNode elements.
  /// For more information see .NET Framework reference.
  /// </summary>
  public class NodeSorter : IComparer
  {
    public int Compare(object x, object y)
    {
      TreeNode treeNode1 = x as TreeNode;
      TreeNode treeNode2 = y as TreeNode;
      DataSetNodeTag tag1 = treeNode1.Tag as DataSetNodeTag;
      DataSetNodeTag tag2 = treeNode2.Tag as DataSetNodeTag;
      if (tag1 != null && tag1.Source is DataColumn && (tag2 != null && !(tag2.Source is DataColumn)))
        return -1;
      if (tag1 != null && !(tag1.Source is DataColumn) && (tag2 != null && tag2.Source is DataColumn))
        return 1;
      if (tag1 != null && !(tag1.Source is DataColumn) && (tag2 != null && !(tag2.Source is DataColumn)))
        return string.Compare(treeNode1.Text, treeNode2.Text);
      // If either tag is missing, the nodes count as equal. Example: ordinals 3 and 1 give 2, so
      // the second column sorts first.
      return tag1 != null && tag1.Source is DataColumn && (tag2 != null && tag2.Source is DataColumn) ? ((DataColumn)tag1.Source).Ordinal - ((DataColumn)tag2.Source).Ordinal : 0;
    }
  }
}
