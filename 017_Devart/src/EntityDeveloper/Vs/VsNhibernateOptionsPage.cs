/*
 * An empty VsDialogPageEx subclass whose only content is its COM Guid and the NHibernateOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("D8E0220D-48B2-4F3F-B58C-58A5289A4772")]
  [FormattingGroup("NHibernateOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsNhibernateOptionsPage : VsDialogPageEx
  {
  }
}
